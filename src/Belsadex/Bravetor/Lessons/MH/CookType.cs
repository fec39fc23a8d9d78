namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// How the wanted food must be served: Cooked in the microwave or Fried in the pan.
	/// </summary>
	public enum CookType
	{
		Cooked,
		Fried
	}
}
