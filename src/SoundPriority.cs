/// <summary>
/// Priority of a UtilSound voice. Callers also cast plain numbers to it (111, 113): a playing
/// sequence is replaced only by a sound of equal or higher value. eReduceVolume marks the short
/// effects that play over the voice, which is lowered while they sound.
/// </summary>
public enum SoundPriority
{
	eReduceVolume = 0
}
