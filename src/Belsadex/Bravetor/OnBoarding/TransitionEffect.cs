/*
 * How a shown step appears: Fade runs the manager's alpha fade-in.
 */
namespace Belsadex.Bravetor.OnBoarding
{
	public enum TransitionEffect
	{
		None,
		Fade
	}
}
