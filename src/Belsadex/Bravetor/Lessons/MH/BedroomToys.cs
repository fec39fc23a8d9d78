namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The toy pairs of the bedroom lesson; each name is the pair's object name.
	/// </summary>
	public enum BedroomToys
	{
		Car,
		Bubbler,
		Pony
	}
}
