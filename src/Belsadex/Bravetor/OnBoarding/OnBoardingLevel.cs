/*
 * Skill-level sub-screen: SelectLevel starts a coroutine that moves a shared selector highlight
 * onto the chosen option, stores a numeric level on the shared user, reports it, and after a
 * 0.1-second pause advances to the next sub-screen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.OnBoarding 
{
    public class OnBoardingLevel : OnBoardingSubScreen
    {
        [Header("Components")]
        public RectTransform selector;
        public RectTransform begginer;
        public RectTransform medium;
        public RectTransform advanced;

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

        public void SelectLevel(string levelName)
        {
            StartCoroutine(SelectLevelCoroutine(levelName));
        }
        
        System.Collections.IEnumerator SelectLevelCoroutine(string levelName)
        {
            selector.gameObject.SetActive (true);

            // Names are compared lowercased: beginner, medium and advanced store levels 2, 4 and
            // 6. An unknown name matches no case, so the level and the selector's parent keep
            // their previous values, yet the selector is shown, the event is sent and the screen
            // still advances.
            switch (levelName.ToLower())
            {
                case "beginner":
                    // SetParent with false keeps local coordinates, and the anchored position then
                    // puts the selector at the same offset on each option.
                    selector.SetParent(begginer, false);
                    selector.anchoredPosition = new Vector2(0, 72.9f);
                    onBoarding.user.level = 2;
                    break;

                case "medium":
                    selector.SetParent(medium, false);
                    selector.anchoredPosition = new Vector2(0, 72.9f);
                    onBoarding.user.level = 4;
                    break;

                case "advanced":
                    selector.SetParent(advanced, false);
                    selector.anchoredPosition = new Vector2(0, 72.9f);
                    onBoarding.user.level = 6;
                    break;
            }

            Analytics.Events.OnBoardingSignup.SendSignupLevel(onBoarding.user.level.ToString(), levelName);

            // The selector stays visible for 0.1 s before NextScreen runs.
            yield return new WaitForSeconds (0.1f);
            NextScreen ();
        }
    }
}
