using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	public static class LessonCharacters
	{
		/// <summary>
		/// One of the given characters, each with the same chance.
		/// </summary>
		public static Character GetRandomCharacter(IList<Character> characters)
		{
			return characters[Random.Range(0, characters.Count)];
		}
	}
}
