namespace Belsadex.Bravetor.Core.Audio
{
	/// <summary>
	/// File extension of a clip inside a bundle.
	/// </summary>
	public enum AudioFormat
	{
		mp3,
		wav,
		aif
	}
}
