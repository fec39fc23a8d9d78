using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L20
{
	/// <summary>
	/// A puzzle piece on the belt: its colour, and whether it already sits in the puzzle.
	/// </summary>
	public class PiecePlacement : MonoBehaviour
	{
		public ColorName pieceColor;
		public bool placed;
	}
}
