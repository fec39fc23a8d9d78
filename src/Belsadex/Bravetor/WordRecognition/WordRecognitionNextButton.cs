/*
 * Lets the next button end the letter animation once; later clicks are ignored until Start runs
 * again.
 */
using UnityEngine;

namespace Belsadex.Bravetor.WordRecognition
{
	public class WordRecognitionNextButton : MonoBehaviour
	{
		bool alreadyClick;

		public void Start()
		{
			alreadyClick = false;
		}
		public void click()
		{
			if(!alreadyClick)
			{
				alreadyClick = true;
				FindObjectOfType<WordRecognitionLauncher>().endAnimation();
			}
		}
	}
}
