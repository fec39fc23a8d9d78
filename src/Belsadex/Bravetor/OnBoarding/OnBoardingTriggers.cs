/*
 * Routes button and input-field events from the onboarding UI to the shared OnBoardingManager:
 * each handler logs an analytics event and then switches flow, forwards to a sub-screen object
 * held by the manager, or updates the manager's user data. Email and password text are copied into
 * onBoarding.user as they change, then validated on end-edit to enable or disable the submit
 * button of whichever sub-screen is current, so these actions depend on actualSubScreen naming the
 * visible screen. Submit actions recheck the credentials, disable their button to stop repeat
 * requests, and hand off to the manager's Email service or FBManager.
 */
using UnityEngine;

namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingTriggers : MonoBehaviour
    {
        /// <summary>
        /// Hidden from the inspector, so it has to be assigned from code; every handler
        /// dereferences it.
        /// </summary>
        [HideInInspector]
        public OnBoardingManager onBoarding;

        /// <summary>
        /// Logs that a referred user left, then returns to the manager's initial screen.
        /// </summary>
        public void ON_CLICK_REFERRAL()
        {
            Analytics.Events.Referral.SendReferredUserExit();
            onBoarding.GoInitialScreen();
        }

        /// <summary>
        /// Signup from the home screen starts at the parent-or-educator choice; ON_CLICK_NEW_USER
        /// reaches the same flow but tags the start as coming from login.
        /// </summary>
        public void ON_CLICK_INTRO_SIGNUP()
        {
            Analytics.Events.OnBoardingSignup.SendSignupStart("onboarding_home");
            onBoarding.GoToFlow (Flow.ParentEducator, TransitionEffect.Fade);
        }

        public void ON_CLICK_INTRO_LOGIN()
        {
            Analytics.Events.OnBoardingLogin.SendLoginStart("onboarding_home");
            onBoarding.GoToFlow (Flow.Login, TransitionEffect.Fade);
        }

        public void ON_CLICK_NEW_USER()
        {
            Analytics.Events.OnBoardingSignup.SendSignupStart("login");
            onBoarding.GoToFlow(Flow.ParentEducator, TransitionEffect.Fade);  
        }

        /// <summary>
        /// Choosing parent skips the educator path and enters the Kid flow directly.
        /// </summary>
        public void ON_CLICK_PARENT()
        {
            Analytics.Events.OnBoardingSignup.SendSignupPerson("parent");
            onBoarding.GoToFlow (Flow.Kid, TransitionEffect.Fade);
        }

        public void ON_CLICK_PARENT_LOGIN()
        {
            Analytics.Events.OnBoardingLogin.SendLoginStart("signup_person");
            onBoarding.GoToFlow (Flow.Login, TransitionEffect.Fade);
        }

        /// <summary>
        /// Delegates to the sub-screen rather than calling GoToFlow here, so the switch to the
        /// Educator flow is defined in OnBoardingParentEducator.
        /// </summary>
        public void ON_CLICK_EDUCATOR()
        {
            onBoarding.parentEducator.GoToEducator();      
        }

        /// <summary>
        /// Advances through the educator sub-screen's NextScreen, which moves one sub-screen
        /// forward with a fade.
        /// </summary>
        public void ON_CLICK_EDUCATOR_ACCOUNT()
        {
            onBoarding.educator.NextScreen();
        }

        public void ON_CLICK_EDUCATOR_LOGIN()
        {
            Analytics.Events.OnBoardingLogin.SendLoginStart("educator");
            onBoarding.GoToFlow (Flow.Login, TransitionEffect.Fade);
        }

        /// <summary>
        /// Level, age and gender buttons pass their parameter straight through; those sub-screens
        /// map it onto user data and advance by themselves.
        /// </summary>
        public void ON_CLICK_LEVEL(string levelName)
        {
            onBoarding.level.SelectLevel (levelName);
        }

        public void ON_CLICK_AGE(int age)
        {
            onBoarding.age.SelectAge (age);
        }

        public void ON_CLICK_GENDER(string genderName)
        {
            onBoarding.gender.SelectGender (genderName);
        }

        /// <summary>
        /// Ends the loading step through the profile-created screen, whose NextScreen also reports
        /// the program as created.
        /// </summary>
        public void ON_CLICK_LOADING_END()
        {
            onBoarding.profileCreated.NextScreen ();
        }

        /// <summary>
        /// Reports the send, shows the wait screen with no delay and passes the current address to
        /// Email.HaveEmail; what follows depends on that service's reply.
        /// </summary>
        public void ON_CLICK_SEND_EMAIL()
        {
            Analytics.Events.OnBoardingSignup.SendSignupSent("email", onBoarding.user.email, "signup");
            WaitScreen.Show(0f);
            onBoarding.Email.HaveEmail (onBoarding.user.email);
        }

        /// <summary>
        /// Returns one sub-screen, back to the screen before the forgot-password confirmation.
        /// </summary>
        public void ON_CLICK_FORGOT_PASSWORD_OK()
        {
            onBoarding.PreviousSubScreen();
        }

        public void ON_CLICK_POST_ONBOARDING_METHOD()
        {
            onBoarding.postOnBoardingMethod.NextScreen ();

        }

        public void ON_CLICK_POST_ONBOARDING_HELP()
        {
            onBoarding.postOnBoardingHelp.NextScreen ();
        }

        /// <summary>
        /// Writing "False" before finishing reverses the "True" that the EID243 post-onboarding
        /// screens store under ShowPostOnboarding on entry.
        /// </summary>
        public void ON_CLICK_POST_ONBOARDING_BASIC()
        {
            Analytics.Events.OnBoardingSignup.SendSignupPostOnBoardingBasic(string.Empty);

            PlayerPrefs.SetString("ShowPostOnboarding", "False");
            onBoarding.FinishOnBoarding();
        }

        /// <summary>
        /// OnBoardingForgotPassword.NextScreen registers this handler as the app's back action
        /// through AppController.AddBack.
        /// </summary>
        public void ON_CLICK_BACK()
        {
            onBoarding.PreviousSubScreen();
        }

        #region Facebook
        /// <summary>
        /// When the remote facebook feature enables parental_control_button (false when the key is
        /// absent), signup waits for the ParentalControl callback: a failed check only logs the
        /// result, while success shows the wait screen before signing up. Without the gate,
        /// FacebookSignUp runs at once and no wait screen is shown here.
        /// </summary>
        public void ACTION_FACEBOOK_SIGNUP()
        {   
            Analytics.Events.OnBoardingSignup.SignupFbClick();

            if(ConfigJSONReader.getFeature("facebook").ToBoolean("parental_control_button", false))
            {
                ParentalControl.Create((success, parameters) =>
                {
                    Analytics.Events.OnBoardingSignup.SendFacebookSignupParentalControl("signup", success);
                    if (success)
                    {
                        WaitScreen.Show(0f);
                        FacebookSignUp();
                    }
                });
            }
            else
                FacebookSignUp();
        }

        /// <summary>
        /// The onboarding user is handed to FBManager.saveImportantInfo before Connect is called.
        /// </summary>
        private void FacebookSignUp()
        {
            Analytics.Events.OnBoardingSignup.SendSignupSent("fb", "", "signup");
            FBManager.saveImportantInfo(onBoarding.user);
            FBManager.Connect();
        }

        /// <summary>
        /// The login button is disabled before any check and is re-enabled here only when the
        /// parental check fails; the success and ungated paths leave it disabled.
        /// </summary>
        public void ACTION_FACEBOOK_LOGIN()
        {
            onBoarding.logInFacebookButton.interactable = false;                   //Block button to not send more than one request
            Analytics.Events.OnBoardingLogin.LoginFbClick();

            if(ConfigJSONReader.getFeature("facebook").ToBoolean("parental_control_button", false))
            {
                ParentalControl.Create((success, parameters) =>
                {
                    Analytics.Events.OnBoardingLogin.SendFacebookLoginParentalControl("login", success);
                    if (success)
                        FacebookLogin();
                    else
                        onBoarding.logInFacebookButton.interactable = true;
                });
            }
            else
                FacebookLogin();
        }

        /// <summary>
        /// Unlike FacebookSignUp, no user data is handed to FBManager and no wait screen is shown
        /// before Connect.
        /// </summary>
        private void FacebookLogin()
        {
            Analytics.Events.OnBoardingLogin.SendLoginSent("fb", string.Empty, string.Empty, "login");
            FBManager.Connect();
        }
        #endregion

        #region Email
        /// <summary>
        /// CheckEmailAndPassword(true) gates the request. CreateChild must run before Register
        /// because Register reads onBoarding.user.child, which CreateChild builds from the
        /// collected answers; the password button is disabled once the request is sent.
        /// </summary>
        public void ACTION_EMAIL_SIGNUP()
        {
            if (onBoarding.CheckEmailAndPassword(true))
            {
                WaitScreen.Show(0f);
                Analytics.Events.OnBoardingSignup.SendSignupSent("email", onBoarding.user.email, "signup");
                onBoarding.user.CreateChild();
                onBoarding.Email.Register(onBoarding.user.email, onBoarding.user.password, onBoarding.user.child);

                onBoarding.signUpPasswordButton.interactable = false;
            }
        }

        /// <summary>
        /// Uses CheckEmailAndPassword(false), unlike the signup and password-login actions, and
        /// disables the login button only while the Login sub-screen is current.
        /// </summary>
        public void ACTION_EMAIL_LOGIN()
        {
            if (onBoarding.CheckEmailAndPassword(false))
            {
                if(onBoarding.actualSubScreen.name == ScreenName.Login)
                    onBoarding.logInButton.interactable = false;
                Analytics.Events.OnBoardingLogin.SendLoginSent("email", "idfa", onBoarding.user.email, "login");
                onBoarding.Email.Login(onBoarding.user.email, onBoarding.user.password);
            }
        }

        /// <summary>
        /// Disables whichever of the three submit buttons belongs to the current sub-screen; on any
        /// other screen no button is disabled but the login request is still sent.
        /// </summary>
        public void ACTION_EMAIL_PASSWORD_LOGIN()
        {
            if (onBoarding.CheckEmailAndPassword(true))
            {
                if(onBoarding.actualSubScreen.name == ScreenName.Login)
                    onBoarding.logInButton.interactable = false;
                else if(onBoarding.actualSubScreen.name == ScreenName.SignupLogin)
                    onBoarding.signUpLoginButton.interactable = false;
                else if(onBoarding.actualSubScreen.name == ScreenName.EmailPassword)
                    onBoarding.loginPasswordButton.interactable = false;
                
                Analytics.Events.OnBoardingLogin.SendLoginSent("email", "password", onBoarding.user.email, "login");
                onBoarding.Email.Login(onBoarding.user.email, onBoarding.user.password);
            }
        }

        /// <summary>
        /// Three outcomes: a valid address sends the recovery request, shows the forgot-password
        /// title and disables the recover button of the SignupLogin or Login screen; an empty or
        /// null address and any other invalid address each show an error for 4 seconds. Screens
        /// other than SignupLogin and Login still get the request but no button change or message.
        /// </summary>
        public void ACTION_RECOVER_PASSWORD()
        {
            if(OnBoardingData.ValidateEmail(onBoarding.user.email))
            {
                onBoarding.forgotPasswordTitle.gameObject.SetActive (true);
                onBoarding.Email.Recover(onBoarding.user.email);

                switch (onBoarding.actualSubScreen.name)
                {
                    case ScreenName.SignupLogin:
                        onBoarding.forgotPasswordSignupLoginButton.interactable = false;

                        Analytics.Events.OnBoardingSignup.SendSignupRecoverClick();
                    break;
                    case ScreenName.Login:
                        onBoarding.forgotPasswordLoginButton.interactable = false;

                        Analytics.Events.OnBoardingLogin.SendLoginRecoverClick();
                    break;
                }
            }
            else if(string.IsNullOrEmpty(onBoarding.user.email))
            {
                // An empty address shows EMAIL_NOT_VALID on SignupLogin but EMPTY_EMAIL on Login.
                switch (onBoarding.actualSubScreen.name)
                {
                    case ScreenName.SignupLogin:
                        onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.EMAIL_NOT_VALID), onBoarding.signUpLoginInfo, 4f);
                    break;
                    case ScreenName.Login:
                        onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.EMPTY_EMAIL), onBoarding.logInInfo, 4f);
                    break;
                }
            }
            else
            {
                switch (onBoarding.actualSubScreen.name)
                {
                    case ScreenName.SignupLogin:
                        onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.EMAIL_NOT_VALID), onBoarding.signUpLoginInfo, 4f);
                    break;
                    case ScreenName.Login:
                        onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.EMAIL_NOT_VALID), onBoarding.logInInfo, 4f);
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// ACTION_MORE_INFO and ACTION_SUBSCRIPTION_BUY run the same steps: the subscription
        /// analytics context is reset before its source is set to postonboarding, so no parameter
        /// from an earlier subscription visit carries over, and then the PayMain screen opens.
        /// </summary>
        public void ACTION_MORE_INFO()
        {
            Analytics.Events.ResetContextParams(Analytics.Events.Context.Subscription);
            Analytics.Events.SetContextParam(Analytics.Events.Context.Subscription, Analytics.Events.Parameter.Source, "postonboarding");
            SubscriptionController.GetInstance().Show (false, SubscriptionScreen.Name.PayMain, null);
        }

        public void ACTION_SUBSCRIPTION_BUY()
        {
            Analytics.Events.ResetContextParams(Analytics.Events.Context.Subscription);
            Analytics.Events.SetContextParam(Analytics.Events.Context.Subscription, Analytics.Events.Parameter.Source, "postonboarding");
            SubscriptionController.GetInstance().Show (false, SubscriptionScreen.Name.PayMain, null);
        }

        #region InputEvents
        /// <summary>
        /// Keeps user.email in step with every keystroke without validating; validation waits for
        /// OnEmailEndEdit.
        /// </summary>
        public void OnEmailChange(string emailText)
        {
            onBoarding.user.email = emailText;
        }

        /// <summary>
        /// Only the Signup and Login screens react: an empty address clears the info text and
        /// disables the button, an invalid one shows EMAIL_NOT_VALID with duration -1 and disables
        /// it, and a valid one clears the info and enables it.
        /// </summary>
        public void OnEmailEndEdit(string emailText)
        {
            onBoarding.user.email = emailText;

            if(onBoarding.actualSubScreen.name == ScreenName.Signup)
            {
                if(string.IsNullOrEmpty(onBoarding.user.email))
                {
                    onBoarding.ShowNormalInfo(onBoarding.signUpInfo, false);
                    onBoarding.signUpEmailButton.interactable = false;
                }
                else if(!OnBoardingData.ValidateEmail(onBoarding.user.email))
                {
                    onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.EMAIL_NOT_VALID), onBoarding.signUpInfo, -1);
                    onBoarding.signUpEmailButton.interactable = false;
                }
                else
                {
                    onBoarding.ShowNormalInfo(onBoarding.signUpInfo, false);
                    onBoarding.signUpEmailButton.interactable = true;
                }
            }
            else if(onBoarding.actualSubScreen.name == ScreenName.Login)
            {
                if(string.IsNullOrEmpty(onBoarding.user.email))
                {
                    onBoarding.ShowNormalInfo(onBoarding.logInInfo, false);
                    onBoarding.logInButton.interactable = false;
                }
                else if(!OnBoardingData.ValidateEmail(onBoarding.user.email))
                {
                    onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.EMAIL_NOT_VALID), onBoarding.logInInfo, -1);
                    onBoarding.logInButton.interactable = false;
                }
                else
                {
                    onBoarding.ShowNormalInfo(onBoarding.logInInfo, false);
                    onBoarding.logInButton.interactable = true;
                }
            }
        }

        /// <summary>
        /// Stores the password as typed; OnPasswordEndEdit takes no argument and reads it back from
        /// onBoarding.user.
        /// </summary>
        public void OnPasswordChange(string passwordText)
        {
            onBoarding.user.password = passwordText;
        }

        /// <summary>
        /// Same three-way check as for email: empty disables the button, a password rejected by
        /// ValidatePassword shows PASSWORD_NOT_VALID and disables it, a valid one enables it;
        /// SignupPassword, SignupLogin and EmailPassword each have their own info text and button.
        /// </summary>
        public void OnPasswordEndEdit()
        {
            if (onBoarding.actualSubScreen.name == ScreenName.SignupPassword)
            {
                if (string.IsNullOrEmpty(onBoarding.user.password))
                {
                    onBoarding.ShowNormalInfo(onBoarding.signUpPasswordInfo, false);
                    onBoarding.signUpPasswordButton.interactable = false;
                } 
                else if (!OnBoardingData.ValidatePassword(onBoarding.user.password))
                {
                    onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.PASSWORD_NOT_VALID), onBoarding.signUpPasswordInfo, -1);
                    onBoarding.signUpPasswordButton.interactable = false;
                }
                else
                {
                    onBoarding.ShowNormalInfo(onBoarding.signUpPasswordInfo, false);
                    onBoarding.signUpPasswordButton.interactable = true;
                }
            } 
            else if (onBoarding.actualSubScreen.name == ScreenName.SignupLogin)
            {
                if (string.IsNullOrEmpty(onBoarding.user.password))
                {
                    onBoarding.ShowNormalInfo(onBoarding.signUpLoginInfo, false);
                    onBoarding.signUpLoginButton.interactable = false;
                } 
                else if (!OnBoardingData.ValidatePassword(onBoarding.user.password))
                {
                    onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.PASSWORD_NOT_VALID), onBoarding.signUpLoginInfo, -1);
                    onBoarding.signUpLoginButton.interactable = false;
                }
                else
                {
                    onBoarding.ShowNormalInfo(onBoarding.signUpLoginInfo, false);
                    onBoarding.signUpLoginButton.interactable = true;
                }
            }
            else if (onBoarding.actualSubScreen.name == ScreenName.EmailPassword)
            {
                if (string.IsNullOrEmpty(onBoarding.user.password))
                {
                    onBoarding.ShowNormalInfo(onBoarding.loginPasswordInfo, false);
                    onBoarding.loginPasswordButton.interactable = false;
                }
                else if (!OnBoardingData.ValidatePassword(onBoarding.user.password))
                {
                    onBoarding.ShowErrorInfo(OnBoardingHelper.AppResponseToString(AppCode.PASSWORD_NOT_VALID), onBoarding.loginPasswordInfo, -1);
                    onBoarding.loginPasswordButton.interactable = false;
                }
                else
                {
                    onBoarding.ShowNormalInfo(onBoarding.loginPasswordInfo, false);
                    onBoarding.loginPasswordButton.interactable = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Forward to the EID243 post-onboarding screens, whose NextScreen logs its step and
        /// advances.
        /// </summary>
        public void ON_CLICK_POB_243()
        {
            onBoarding.pob243.NextScreen();
        }

        public void ON_CLICK_POB_243_HELP()
        {
            onBoarding.pob243Help.NextScreen();
        }
    }
}
