using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// Data of one kitchen food, on the food's object: its objective name and the sprites and pose
	/// it takes in the pan.
	/// </summary>
	public class FoodModel : MonoBehaviour
	{
		public string Objective;
		public Sprite Fresh;
		public Sprite Cooked;
		public Sprite FreshFried;
		public Sprite Fried;
		public Vector3 FryPosition;
		public Vector3 FryAngle;
		public Vector2 FryScale = Vector2.one;
	}
}
