/*
 * Static lookup tables from a lesson item, keyed by enum value or by name, to its objective word.
 * Indexing a table with a key it lacks throws KeyNotFoundException, so each value a lesson can ask
 * for needs an entry here.
 */
using System.Collections.Generic;
using Belsadex.Bravetor.Lessons.BP;
using Belsadex.Bravetor.Lessons.MH;
using Belsadex.Bravetor.Lessons.SI;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// The objective each lesson sends to the GameManager (StartObjective) for what it asks.
	/// </summary>
	public static class LessonObjectiveWords
	{
		/// <summary>
		/// The word is the figure name capitalised; for example, triangle gives "Triangle".
		/// </summary>
		public static readonly Dictionary<EGame2Figure, string> words_L1 = new Dictionary<EGame2Figure, string>
		{
			{ EGame2Figure.triangle, "Triangle" },
			{ EGame2Figure.square, "Square" },
			{ EGame2Figure.circle, "Circle" },
			{ EGame2Figure.heart, "Heart" }
		};

		/// <summary>
		/// Not always the enum name: teddy gives "TeddyBear" and train gives "ToyTrain".
		/// </summary>
		public static readonly Dictionary<EToys, string> words_L3 = new Dictionary<EToys, string>
		{
			{ EToys.ball, "Ball" },
			{ EToys.bike, "Bike" },
			{ EToys.doll, "Doll" },
			{ EToys.teddy, "TeddyBear" },
			{ EToys.train, "ToyTrain" }
		};

		/// <summary>
		/// One entry for each of the ten KitchenFood values, each word equal to its name.
		/// </summary>
		public static readonly Dictionary<KitchenFood, string> words_L5 = new Dictionary<KitchenFood, string>
		{
			{ KitchenFood.Apple, "Apple" },
			{ KitchenFood.Banana, "Banana" },
			{ KitchenFood.Bread, "Bread" },
			{ KitchenFood.Carrot, "Carrot" },
			{ KitchenFood.Cheese, "Cheese" },
			{ KitchenFood.Chicken, "Chicken" },
			{ KitchenFood.Egg, "Egg" },
			{ KitchenFood.Fish, "Fish" },
			{ KitchenFood.Potato, "Potato" },
			{ KitchenFood.Sausage, "Sausage" }
		};

		/// <summary>
		/// Keys are the CarScale, BubblerState and PonyState names, and each maps to itself.
		/// </summary>
		public static readonly Dictionary<string, string> words_L8 = new Dictionary<string, string>
		{
			{ "Big", "Big" },
			{ "Small", "Small" },
			{ "Full", "Full" },
			{ "Empty", "Empty" },
			{ "Clean", "Clean" },
			{ "Dirty", "Dirty" }
		};
	}
}
