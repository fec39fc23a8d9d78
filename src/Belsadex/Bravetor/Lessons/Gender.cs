namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Picks the male or female variant of the feedback voices.
	/// </summary>
	public enum Gender
	{
		Male,
		Female
	}
}
