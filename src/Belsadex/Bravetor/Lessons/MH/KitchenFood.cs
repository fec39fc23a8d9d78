namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The kitchen foods. Each name is the food's object name, its marker sprite name and its
	/// "Topics/&lt;name&gt;" voice; MH1Controller casts 0..9 to this enum.
	/// </summary>
	public enum KitchenFood
	{
		Apple,
		Banana,
		Bread,
		Carrot,
		Cheese,
		Chicken,
		Egg,
		Fish,
		Potato,
		Sausage
	}
}
