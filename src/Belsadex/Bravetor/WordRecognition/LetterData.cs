using System;

namespace Belsadex.Bravetor.WordRecognition
{
	/// <summary>
	/// Where a letter's files sit in its bundle: dataPath/letterName/ holds animation.prefab,
	/// fullLetterName.png and points.xml.
	/// </summary>
	[Serializable]
	public class LetterData
	{
		public string dataPath;
		public string letterName;
		public string fullLetterName;
	}
}
