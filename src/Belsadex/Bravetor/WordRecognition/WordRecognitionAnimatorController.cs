using System.Collections;
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.WordRecognition
{
	/// <summary>
	/// On the letter's animation prefab (root or a child): once the animation is shown it plays the
	/// letter's sound from the letter bundle, then brings up the next arrow and the hint hand.
	/// WordRecognitionLauncher gives it the bundle and disables it when the animation ends.
	/// </summary>
	public class WordRecognitionAnimatorController : MonoBehaviour
	{
		/// <summary>
		/// The letter bundle, set by WordRecognitionLauncher.StartAnimation; only the controller
		/// that received it drives the arrow and the hand.
		/// </summary>
		[HideInInspector]
		public AssetBundle _bundle;

		/// <summary>
		/// Name of the letter's sound in the bundle; none is played when empty.
		/// </summary>
		public string soundName = string.Empty;

		private Coroutine m_routine;

		void Start()
		{
			if (_bundle != null)
				m_routine = StartCoroutine(Present());
		}

		IEnumerator Present()
		{
			float wait = WordRecognitionLauncher.TIME_SHOWING_HAND;
			if (!string.IsNullOrEmpty(soundName))
			{
				AudioClip clip = _bundle.LoadAsset<AudioClip>(soundName);
				if (clip != null)
					wait = Mathf.Max(wait, AudioEngine.Sound(clip.name, "Letter").SetClip(clip).Play(false).GetLength());
			}
			yield return new WaitForSeconds(wait);

			WordRecognitionLauncher launcher = WordRecognitionLauncher.getInstance();
			if (launcher != null)
			{
				launcher.enableButtonNext();
				launcher.showHand(true);
			}
			m_routine = null;
		}

		void OnDisable()
		{
			if (m_routine != null)
			{
				StopCoroutine(m_routine);
				m_routine = null;
			}
			if (_bundle != null && WordRecognitionLauncher.getInstance() != null)
				WordRecognitionLauncher.getInstance().showHand(false);
		}
	}
}
