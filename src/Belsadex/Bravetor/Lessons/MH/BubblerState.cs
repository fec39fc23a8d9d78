namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The two bubble blowers of the Bubbler pair; the names are their object names.
	/// </summary>
	public enum BubblerState
	{
		Full,
		Empty
	}
}
