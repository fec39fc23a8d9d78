namespace Belsadex.Bravetor.Lessons.Context
{
	/// <summary>
	/// The five hiding animals, in the order of HAS2Controller.animals.
	/// </summary>
	public enum EAnimalsHAS2
	{
		Billy,
		Cowy,
		Elliot,
		Lisa,
		Bobby
	}
}
