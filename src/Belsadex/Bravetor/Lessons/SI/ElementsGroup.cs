namespace Belsadex.Bravetor.Lessons.SI
{
	/// <summary>
	/// What the shake-the-tablet intro shakes loose.
	/// </summary>
	public enum ElementsGroup
	{
		toys
	}
}
