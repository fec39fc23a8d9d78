/*
 * Holds the age sub-screen and the serializable data describing onboarding flows. A ScreenFlow
 * names a Flow, links to the flows before and after it, and lists its SubScreen entries in order;
 * each SubScreen carries its screen name, whether back is allowed, its transition and an analytics
 * name. OnBoardingAge works like the level screen: a selection moves the selector, stores the age
 * on the shared user, reports it and advances after 0.1 s.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.OnBoarding 
{
    public class OnBoardingAge : OnBoardingSubScreen
    {
        [Header("Components")]
        public RectTransform selector;
        public RectTransform age2;
        public RectTransform age3;
        public RectTransform age4;
        public RectTransform age5;
        public RectTransform age6;
        public RectTransform age7;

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

        public void SelectAge(int age)
        {
            StartCoroutine (SelectAgeCoroutine (age));
        }

        System.Collections.IEnumerator SelectAgeCoroutine(int age)
        {
            selector.gameObject.SetActive (true);

            RectTransform selectedAge;

            // Ages 2 to 7 each have an option; any other value, such as 9 or 0, puts the selector
            // on the age 7 option, while user.age still stores the raw value, so 9 is what gets
            // saved and reported.
            switch (age)
            {
                case 2:
                    selectedAge = age2;
                break;

                case 3:
                    selectedAge = age3;
                break;

                case 4:
                    selectedAge = age4;
                break;

                case 5:
                    selectedAge = age5;
                break;

                case 6:
                    selectedAge = age6;
                break;

                case 7:
                    selectedAge = age7;
                break;
                default:
                selectedAge = age7;
                break;
            }

            onBoarding.user.age = age;

            selector.SetParent(selectedAge, false);
            // A zero offset puts the selector at its anchor in the new parent, unlike the level
            // screen's fixed 72.9 vertical offset.
            selector.anchoredPosition = new Vector2(0, 0);

            Analytics.Events.OnBoardingSignup.SendSignupAge(onBoarding.user.age.ToString());


            yield return new WaitForSeconds (0.1f);
            NextScreen ();
        }
    }

    [System.Serializable]
    public class ScreenFlow
    {
        public Flow flow;
        public ScreenFlow flowBefore;
        public ScreenFlow flowAfter;
        public List<SubScreen> subScreens = new List<SubScreen>();
    }

    [System.Serializable]
    public class SubScreen
    {
        public ScreenName name = ScreenName.None;
        public bool backEnabled = true;
        public TransitionEffect transition = TransitionEffect.Fade;
        public string screenNameEvent;

        /// <summary>
        /// Only name and backEnabled are required; omitted arguments give an empty analytics name
        /// and a fade transition, matching the field defaults.
        /// </summary>
        public SubScreen(ScreenName name, bool backEnabled, string screenNameEvent = "", TransitionEffect transition = TransitionEffect.Fade)
        {
            this.name = name;
            this.backEnabled = backEnabled;
            this.screenNameEvent = screenNameEvent;
            this.transition = transition;
        }
    }
}
