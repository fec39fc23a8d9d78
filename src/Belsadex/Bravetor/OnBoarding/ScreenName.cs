namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// Every onboarding step, one per panel of the "Onboarding" scene.
	/// </summary>
	public enum ScreenName
	{
		None,
		Intro,
		ParentEducator,
		Educator,
		EducatorFormulary,
		Level,
		Age,
		Gender,
		Name,
		ProfileCreated,
		Signup,
		SignupPassword,
		SignupLogin,
		Login,
		EmailPassword,
		ForgotPassword,
		PostOnBoardingMethod,
		PostOnBoardingHelp,
		PostOnBoardingPlans,
		EID243PostOnboarding,
		EID243PostOnboardingHelp,
		EID243PostOnboardingPaywall
	}
}
