using UnityEngine;

namespace Belsadex.Bravetor.WordRecognition
{
	/// <summary>
	/// The letter bundle's "data.asset": the LetterData that WordRecognitionLauncher reads.
	/// </summary>
	public class LetterDataObject : ScriptableObject
	{
		public LetterData letterData;
	}
}
