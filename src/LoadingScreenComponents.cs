using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen's widgets, read by LoadingScreenController.
/// </summary>
public class LoadingScreenComponents : MonoBehaviour
{
	[Header("Animation")]
	public GameObject animation;
	/// <summary>
	/// Pieces of the waiting animation, each with an Image; they pop in turn and fade out.
	/// </summary>
	public GameObject[] animationPieces;

	[Header("Activity")]
	public Image activityIcon;
	public Image background;
	public Text activityName;

	[Header("Level")]
	public Text level;
	public SVGImage levelBackground;

	[Header("Words")]
	public Transform leftGrid;
	public Transform rightGrid;
}
