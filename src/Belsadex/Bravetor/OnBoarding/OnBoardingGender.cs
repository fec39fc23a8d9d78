/*
 * Gender sub-screen: a button passes a gender name to SelectGender, which stores the matching
 * GenderApi value on the shared user, reports it and advances at once.
 */
namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingGender : OnBoardingSubScreen
    {
        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
        }

        public override void NextScreen()
        {
            onBoarding.NextSubScreen(TransitionEffect.Fade);
        }

        public override void PreviousScreen()
        {
            onBoarding.PreviousSubScreen();
        }

        /// <summary>
        /// Matching ignores case, so "Boy" and "MALE" both map to male; any other name leaves the
        /// previous gender in place but still sends the event and advances.
        /// </summary>
        public void SelectGender(string genderName)
        {
            genderName = genderName.ToLower();
            if (genderName == "male" || genderName == "boy")
            {
                onBoarding.user.gender = Child.GenderApi.male;
            }
            else if( genderName == "female" || genderName == "girl")
            {
                onBoarding.user.gender = Child.GenderApi.female;
            }

            Analytics.Events.OnBoardingSignup.SendSignupGender(onBoarding.user.gender.ToString());
            NextScreen ();
        }
    }
}
