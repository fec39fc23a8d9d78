using UnityEngine;
using DG.Tweening;

/// <summary>
/// Both cubes move by (-2, 2, 0) from their start and back, forever: -1 loops with Yoyo reverse
/// each pass.
/// </summary>
public class Basics : MonoBehaviour {

	public Transform cubeA;
	public Transform cubeB;

	// Use this for initialization
	void Start () {
		
		// Initializes DOTween for the DemoScenes (Example Only: Not needed to be used after the DemoScenes)
		DOTween.Init (false, true, LogBehaviour.ErrorsOnly);

		// Relative Position on Animation based on CubeA's Current Location by -2 and 2
		cubeA.DOMove (new Vector3(-2f, 2f, 0f), 1f).SetRelative ().SetLoops (-1, LoopType.Yoyo);

		// DOTween.To as an alternative to DOMove.  This Animates a Vector3 relatively by -2f, 2f and takes 1f to complete the animation
		DOTween.To (()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2f, 2f, 0f), 1f).SetRelative ().SetLoops (-1, LoopType.Yoyo);
		

	}
}
