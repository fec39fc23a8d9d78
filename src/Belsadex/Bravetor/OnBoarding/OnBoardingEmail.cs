namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// The email requests of onboarding (address check, sign-up, login, password recovery). Each
	/// answer hides the wait screen, sends its analytics result, unlocks the buttons that sent it
	/// and moves the onboarding on or shows the server's error under the field.
	/// </summary>
	public class OnBoardingEmail
	{
		private OnBoardingManager m_onBoarding;
		private ScreenName m_sentFrom;

		public OnBoardingEmail(OnBoardingManager onBoarding)
		{
			m_onBoarding = onBoarding;
		}

		/// <summary>
		/// The server answers {"exists": bool}; a taken address goes on to sign in with its
		/// password, a new one to choosing a password.
		/// </summary>
		public void HaveEmail(string email)
		{
			m_sentFrom = m_onBoarding.actualSubScreen.name;
			RalrezoAPI.getInstance().EmailExist(email, OnHaveEmail);
		}

		public void Register(string email, string password, Child child)
		{
			m_sentFrom = m_onBoarding.actualSubScreen.name;
			RalrezoAPI.getInstance().CreateAndLoginUserWithChildren(email, password, string.Empty, RalrezoManager.GetInstance().user.anonymousID, child, OnRegister);
		}

		public void Login(string email, string password)
		{
			m_sentFrom = m_onBoarding.actualSubScreen.name;
			WaitScreen.Show(0f);
			RalrezoAPI.getInstance().Login(email, password, OnLogin);
		}

		public void Recover(string email)
		{
			m_sentFrom = m_onBoarding.actualSubScreen.name;
			WaitScreen.Show(0f);
			RalrezoAPI.getInstance().rememberPassword(email, OnRecover);
		}

		void OnHaveEmail(bool success, string txt, int[] errors)
		{
			WaitScreen.Hide();

			if (!success)
			{
				m_onBoarding.ShowErrorInfo(OnBoardingHelper.ServerResponseToString(errors, true), m_onBoarding.signUpInfo, 4f);
				return;
			}

			bool exists = true;
			try
			{
				JSON js = new JSON();
				js.serialized = txt;
				exists = js.ToBoolean("exists", true);
			}
			catch (System.Exception)
			{
			}

			m_onBoarding.ShowNormalInfo(m_onBoarding.signUpInfo, false);
			if (exists)
			{
				m_onBoarding.GoToFlow(Flow.SignupLogin, TransitionEffect.Fade);
			}
			else
			{
				m_onBoarding.NextSubScreen(TransitionEffect.Fade);
			}
		}

		void OnRegister(bool success, string txt, int[] errors)
		{
			WaitScreen.Hide();
			m_onBoarding.signUpPasswordButton.interactable = true;

			if (success)
			{
				Analytics.Events.OnBoardingSignup.SendSignupResult("email", "true", "signup");
				m_onBoarding.GoToFlow(m_onBoarding.PostOnBoardingFlow(), TransitionEffect.Fade);
			}
			else
			{
				Analytics.Events.OnBoardingSignup.SendSignupResult("email", "false", "signup", OnBoardingHelper.ServerResponseToString(errors, false));
				m_onBoarding.ShowErrorInfo(OnBoardingHelper.ServerResponseToString(errors, true), m_onBoarding.signUpPasswordInfo, 4f);
			}
		}

		/// <summary>
		/// The Login step sends the address alone (the device's login); when the server refuses it
		/// the password step follows. From the password steps a refusal is shown as an error.
		/// </summary>
		void OnLogin(bool success, string txt, int[] errors)
		{
			WaitScreen.Hide();
			m_onBoarding.logInButton.interactable = true;
			m_onBoarding.signUpLoginButton.interactable = true;
			m_onBoarding.loginPasswordButton.interactable = true;

			string loginType = m_sentFrom == ScreenName.Login ? "idfa" : "password";
			string source = m_sentFrom == ScreenName.SignupLogin ? "signup" : "login";

			if (success)
			{
				Analytics.Events.OnBoardingLogin.SendLoginResult("email", "true", loginType, string.Empty, source);
				m_onBoarding.FinishOnBoarding();
				return;
			}

			Analytics.Events.OnBoardingLogin.SendLoginResult("email", "false", loginType, OnBoardingHelper.ServerResponseToString(errors, false), source);
			string error = OnBoardingHelper.ServerResponseToString(errors, true);
			switch (m_sentFrom)
			{
				case ScreenName.Login:
					m_onBoarding.NextSubScreen(TransitionEffect.Fade);
				break;
				case ScreenName.SignupLogin:
					m_onBoarding.ShowErrorInfo(error, m_onBoarding.signUpLoginInfo, 4f);
				break;
				default:
					m_onBoarding.ShowErrorInfo(error, m_onBoarding.loginPasswordInfo, 4f);
				break;
			}
		}

		/// <summary>
		/// A sent recovery shows the forgot-password step, which leads back to the login step the
		/// request came from.
		/// </summary>
		void OnRecover(bool success, string txt, int[] errors)
		{
			WaitScreen.Hide();
			m_onBoarding.forgotPasswordSignupLoginButton.interactable = true;
			m_onBoarding.forgotPasswordLoginButton.interactable = true;

			if (!success)
			{
				m_onBoarding.forgotPasswordTitle.gameObject.SetActive(false);
				m_onBoarding.ShowErrorInfo(OnBoardingHelper.ServerResponseToString(errors, true), m_sentFrom == ScreenName.Login ? m_onBoarding.logInInfo : m_onBoarding.signUpLoginInfo, 4f);
				return;
			}

			if (m_sentFrom == ScreenName.Login)
			{
				Analytics.Events.OnBoardingLogin.SendLoginRecoverSent(m_onBoarding.user.email);
			}
			else
			{
				Analytics.Events.OnBoardingSignup.SendSignupRecoverSent(m_onBoarding.user.email);
			}

			m_onBoarding.forgotPassword.flowToGo = m_sentFrom == ScreenName.Login ? Flow.Login : Flow.SignupLogin;
			m_onBoarding.GoToFlow(Flow.ForgotPassword, TransitionEffect.Fade);
		}
	}
}
