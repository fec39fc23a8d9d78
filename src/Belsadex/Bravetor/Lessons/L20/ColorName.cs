namespace Belsadex.Bravetor.Lessons.L20
{
	/// <summary>
	/// Puzzle colours; the names are also asset, voice and objective names.
	/// </summary>
	public enum ColorName
	{
		Blue,
		Green,
		Red,
		Yellow
	}
}
