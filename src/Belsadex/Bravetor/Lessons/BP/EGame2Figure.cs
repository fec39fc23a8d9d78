namespace Belsadex.Bravetor.Lessons.BP
{
	/// <summary>
	/// The piñata shapes and the sweets of the same shape; the four shapes come first (0..3), so a
	/// random value below 4 is always a shape.
	/// </summary>
	public enum EGame2Figure
	{
		triangle,
		square,
		circle,
		heart,
		nothing
	}
}
