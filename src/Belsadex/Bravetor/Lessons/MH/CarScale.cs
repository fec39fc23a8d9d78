namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The two cars of the Car pair; the names are the cars' object names.
	/// </summary>
	public enum CarScale
	{
		Big,
		Small
	}
}
