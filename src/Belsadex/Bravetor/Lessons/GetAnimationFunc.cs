namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Builds an animal's reaction for a hiding place of one world.
	/// </summary>
	public delegate AnimalAnimation GetAnimationFunc(int place, bool correct);
}
