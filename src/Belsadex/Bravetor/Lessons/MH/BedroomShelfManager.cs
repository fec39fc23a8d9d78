using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The two toy shelves, left [0] and right [1]: their drop areas and the outlines that light up
	/// while the right toy is held.
	/// </summary>
	public class BedroomShelfManager : MonoBehaviour
	{
		public GameObject[] shelfOutline = new GameObject[2];
		public Collider2D[] shelves = new Collider2D[2];

		void Start()
		{
			for (int i = 0; i < shelfOutline.Length; i++)
			{
				if (shelfOutline[i] != null)
				{
					shelfOutline[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// 0 for the left shelf, 1 for the right one, -1 when the point is on neither.
		/// </summary>
		public int ShelfAt(Vector2 point)
		{
			for (int i = 0; i < shelves.Length; i++)
			{
				if (shelves[i] != null && shelves[i].OverlapPoint(point))
				{
					return i;
				}
			}
			return -1;
		}
	}
}
