namespace Belsadex.Bravetor.Core.Audio
{
	/// <summary>
	/// Voices (narration, one at a time) and sounds (effects and music, mixed freely). Each has
	/// its own volume and its own folder in Resources and in the bundles.
	/// </summary>
	public enum AudioCategory
	{
		voice,
		sound
	}
}
