using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour {
	
	public Transform target;
	
	// Use this for initialization
	void Start () {
		
		// Create a new Tween Squence
		Sequence mySequence = DOTween.Sequence ();

		// Sequence of Animations - Y Position of 2, Rotate Y 135, and then Scaled to .2f
		mySequence.Append (target.DOMoveY (2f, 1f));
		// Join runs the rotation alongside the Y move; the appended scale makes the sequence 2 s
		// long.
		mySequence.Join (target.DORotate (new Vector3 (0, 135, 0), 1f));
		// Duration() is read after this append, so the inserted X move spans all 2 s. Four Yoyo
		// loops end where it started.
		mySequence.Append (target.DOScaleY (.2f, 1f));

		// Inserts a relative X Movement at the 0 time of the Animation sequence, lasting the total Duration of the Tween Sequence.
		mySequence.Insert (0, target.DOMoveX (4f, mySequence.Duration ()).SetRelative());

		//Loops the entire Sequence 4x
		mySequence.SetLoops (4, LoopType.Yoyo);

	}

}
