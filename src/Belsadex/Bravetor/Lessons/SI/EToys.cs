namespace Belsadex.Bravetor.Lessons.SI
{
	/// <summary>
	/// The toys of the toy-drop lesson. The value is the toy's marker slot; the name is its bundle
	/// prefab.
	/// </summary>
	public enum EToys
	{
		ball,
		bike,
		doll,
		teddy,
		train
	}
}
