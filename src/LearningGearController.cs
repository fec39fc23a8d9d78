using Belsadex.Bravetor.Analytics;
using UnityEngine;

/// <summary>
/// The "learning gears" page of the parents' area (prefab "UI/UI - Learning Gears"), which tells
/// how the lessons are built. OnDestroy is raised when it closes.
/// </summary>
public class LearningGearController : MonoBehaviour
{
	public delegate void OnDestroyDelegate();
	public static event OnDestroyDelegate OnDestroy;

	public const string PREFAB_PATH = "UI/UI - Learning Gears";

	private static LearningGearController s_instance;

	public static LearningGearController Create()
	{
		if (s_instance == null)
			s_instance = Instantiate(Resources.Load<GameObject>(PREFAB_PATH)).GetComponent<LearningGearController>();
		return s_instance;
	}

	/// <summary>Closes the page, if open.</summary>
	public static void Destroy()
	{
		if (s_instance == null)
			return;

		AppController.RemoveBack(Destroy);
		Events.LearningGears.SendLearningGearsExit(string.Empty, "parents");
		Destroy(s_instance.gameObject);
		s_instance = null;

		if (OnDestroy != null)
			OnDestroy();
	}

	void Start()
	{
		AppController.AddBack(Destroy);
	}

	/// <summary>The close button.</summary>
	public void OnClickClose()
	{
		Destroy();
	}
}
