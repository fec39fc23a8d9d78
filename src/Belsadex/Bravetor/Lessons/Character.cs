namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// The lesson characters; each name is also the name of its prefab and scene object.
	/// </summary>
	public enum Character
	{
		Billy,
		Cowy,
		Elliot,
		Lisa
	}
}
