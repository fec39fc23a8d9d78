using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// The kitchen's food models, found by objective name.
	/// </summary>
	public class FoodConfig : MonoBehaviour
	{
		public List<FoodModel> foods = new List<FoodModel>();

		public FoodModel Get(string objective)
		{
			for (int i = 0; i < foods.Count; i++)
			{
				if (foods[i] != null && foods[i].Objective == objective)
				{
					return foods[i];
				}
			}
			return null;
		}
	}
}
