namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// The onboarding flows; None means the manager starts at Intro.
	/// </summary>
	public enum Flow
	{
		None,
		Intro,
		ParentEducator,
		Educator,
		Kid,
		Signup,
		SignupLogin,
		Login,
		ForgotPassword,
		PostOnBoarding,
		EID243
	}
}
