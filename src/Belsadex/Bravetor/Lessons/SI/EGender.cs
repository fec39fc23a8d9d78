/*
 * Two gender values; cast to int, male is 0 and female 1.
 */
namespace Belsadex.Bravetor.Lessons.SI
{
	public enum EGender
	{
		male,
		female
	}
}
