using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Counts the elements the child knocks down and says each new number.
	/// </summary>
	public class CountElements : MonoBehaviour
	{
		public string numbersVoicePath = "Topics/";
		public int maxCount = 10;

		public int count { get; private set; }

		public void playVoice()
		{
			if (count >= maxCount)
			{
				return;
			}
			count++;
			AudioEngine.StopVoice("Count");
			AudioEngine.Voice(numbersVoicePath + count, "Count").Play(false);
		}
	}
}
