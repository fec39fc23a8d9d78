	/*
	 * A serializable Objective subtype that adds nothing and serves as FoodController's element
	 * type.
	 */
	using Belsadex.Bravetor.Activities.Games;
	using UnityEngine;

	[System.Serializable]
	public class FoodElement : Objective {
	}
