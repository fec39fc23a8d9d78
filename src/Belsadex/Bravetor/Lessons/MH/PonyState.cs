namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The two ponies of the Pony pair; the names are their object names.
	/// </summary>
	public enum PonyState
	{
		Clean,
		Dirty
	}
}
