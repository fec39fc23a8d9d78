/*
 * Holds the answers collected during onboarding (email, password, age, level, gender, child name)
 * and turns them into a Child. CreateChild either builds the child locally from those answers or,
 * when anonymous, takes a generic child and creates it through RalrezoAPI, whose result is relayed
 * through the static OnCreateChild event.
 */
using UnityEngine;

namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingUser : MonoBehaviour
    {
        [HideInInspector]
        public OnBoardingManager onBoarding;

        [HideInInspector]
        public string email;
        [HideInInspector]
        public string password;
        /// <summary>
        /// Starts at 2, the lowest option on the age screen, until a selection overwrites it.
        /// </summary>
        [HideInInspector]
        public int age = 2;
        [HideInInspector]
        public int level;
        [HideInInspector]
        public Child.GenderApi gender;
        [HideInInspector]
        public string childName = "Your Child";
        [HideInInspector]
        public User user;
        [HideInInspector]
        public Child child;

        public static event OnCreateChildDelegate OnCreateChild;
        public delegate void OnCreateChildDelegate(bool success, string txt, int[] errors);

        public void CreateChild(bool anonymous = false)
        {
            if (anonymous)
            {
                child = Child.getAnonymousChild();
                RalrezoAPI.getInstance().CreateChild(RalrezoManager.GetInstance().user, child, onCreateChild);
            }
            else
            {
                // This path makes no API call; the caller sends the child afterwards, as
                // ACTION_EMAIL_SIGNUP does through Email.Register.
                child = new Child();
                child.name = childName;
                child.age = age;
                child.gender = gender;
                child.level = level;
            }
        }

        void onCreateChild(bool success, string txt, int[] errors)
        {
            OnCreateChild.Invoke(success, txt, errors);
        }
    }
}
