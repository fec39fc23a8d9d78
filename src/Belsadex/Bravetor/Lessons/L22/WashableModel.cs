/*
 * Per-item data for a laundry piece, set in the inspector: sprites for each washing stage, target
 * positions, scales and angles, a voice key and a sorting order.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	public class WashableModel : MonoBehaviour
	{
		public Vector3 CleaningScale;
		public Vector3 CleanPosition;
		public Vector3 CleanScale;
		public Vector3 CleanAngles;
		public Vector3 WashingInteriorPosition;

		public string Voice;
		public string Objective;
		public Sprite DirtySprite;
		public Sprite MarkerSprite;
		public Sprite WrinkledSprite;
		public Sprite CleanedSprite;
		public Sprite HangedSprite;
		public Sprite WashingInteriorSprite;
		public int WashingInteriorOrder;
	}
}
