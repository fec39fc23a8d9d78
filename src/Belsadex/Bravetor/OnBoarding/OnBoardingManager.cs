/*
 * Builds a fixed set of step flows and shows one step at a time, tracking the current flow, its
 * index and a stack of places left behind. Start gathers step scripts and panels from the scene,
 * builds the flows, hides every panel and then opens the first flow, so navigation works only
 * after Start. NextSubScreen, PreviousSubScreen and GoToFlow all end in Show, which hides the old
 * panel, shows and fades the new one and calls the step script's Enter. OnBoardingEmail and the
 * Facebook callbacks report back through GoToFlow, NextSubScreen, FinishOnBoarding and the info
 * labels. FinishOnBoarding acts once and loads the home scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// Drives the "Onboarding" scene: it holds the flows of steps, shows one step at a time (calling
	/// its Enter), goes forward, back and between flows, checks the email fields and leaves for the
	/// home scene at the end.
	/// </summary>
	public class OnBoardingManager : MonoBehaviour
	{
		/// <summary>
		/// The flow the next onboarding starts with; None starts at Intro. It is used once.
		/// </summary>
		public static Flow ForceFlow = Flow.None;

		/// <summary>
		/// Seconds FadeIn takes to raise alpha from 0 to 1; at 0.3, a frame of 0.1 s adds a third.
		/// </summary>
		private const float FADE_TIME = 0.3f;

		/// <summary>
		/// Both helpers are taken from the scene, or added to this object, in Start when the
		/// Inspector leaves them unset.
		/// </summary>
		public OnBoardingUser user;
		public OnBoardingTriggers Triggers;
		/// <summary>
		/// Created in Awake, so it is already set when Start runs.
		/// </summary>
		[NonSerialized]
		public OnBoardingEmail Email;

		/// <summary>
		/// Optional Inspector links; FindScreens fills any that are left empty from the scripts it
		/// registered.
		/// </summary>
		[Header("Sub screens")]
		public OnBoardingParentEducator parentEducator;
		public OnBoardingEducator educator;
		public OnBoardingLevel level;
		public OnBoardingAge age;
		public OnBoardingGender gender;
		public OnBoardingProfileCreated profileCreated;
		public OnBoardingForgotPassword forgotPassword;
		public OnBoardingPostOnBoardingMethod postOnBoardingMethod;
		public OnBoardingPostOnBoardingHelp postOnBoardingHelp;
		public EID243PostOnboarding pob243;
		public EID243PostOnboardingHelp pob243Help;

		/// <summary>
		/// Panels with no step script; AddPanel registers them under a screen name only if that
		/// name has no panel yet.
		/// </summary>
		[Header("Panels without a script")]
		public GameObject signupScreen;
		public GameObject signupPasswordScreen;
		public GameObject signupLoginScreen;
		public GameObject loginScreen;
		public GameObject postOnBoardingPlansScreen;

		/// <summary>
		/// OnBoardingEmail and the Facebook callbacks turn these back on when an answer arrives,
		/// whether it succeeded or failed.
		/// </summary>
		[Header("Buttons")]
		public Button logInButton;
		public Button signUpLoginButton;
		public Button loginPasswordButton;
		public Button signUpPasswordButton;
		public Button signUpEmailButton;
		public Button logInFacebookButton;
		public Button forgotPasswordSignupLoginButton;
		public Button forgotPasswordLoginButton;

		/// <summary>
		/// Info labels under the fields; InfoOfActualScreen picks one per email step, and Start
		/// hides them along with the forgot-password title.
		/// </summary>
		[Header("Texts")]
		public Text signUpInfo;
		public Text logInInfo;
		public Text signUpLoginInfo;
		public Text signUpPasswordInfo;
		public Text loginPasswordInfo;
		public Text forgotPasswordTitle;

		/// <summary>
		/// The step on show, set only by Show; OnBoardingEmail reads its name to learn which step
		/// sent a request.
		/// </summary>
		[HideInInspector]
		public SubScreen actualSubScreen;

		/// <summary>
		/// Maps each Flow to its ScreenFlow; BuildFlows fills it, and GoToFlow ignores a flow that
		/// has no entry.
		/// </summary>
		private Dictionary<Flow, ScreenFlow> m_flows = new Dictionary<Flow, ScreenFlow>();
		/// <summary>
		/// Maps a screen name to its panel; the first registration of a name wins, and scripts are
		/// registered before the plain panels.
		/// </summary>
		private Dictionary<ScreenName, GameObject> m_panels = new Dictionary<ScreenName, GameObject>();
		/// <summary>
		/// Maps a screen name to its step script, whose Enter Show calls; a step without a script
		/// only gets its panel shown.
		/// </summary>
		private Dictionary<ScreenName, OnBoardingSubScreen> m_scripts = new Dictionary<ScreenName, OnBoardingSubScreen>();
		/// <summary>
		/// Places left by going forward or jumping between flows, stored as flow and index pairs.
		/// PreviousSubScreen pops from it first, and entering Intro or a post-onboarding flow
		/// empties it.
		/// </summary>
		private Stack<KeyValuePair<ScreenFlow, int>> m_history = new Stack<KeyValuePair<ScreenFlow, int>>();
		private ScreenFlow m_actualFlow;
		private int m_actualIndex;
		/// <summary>
		/// Time.time when Intro was shown; Show uses it to send the seconds spent there once Intro
		/// is left.
		/// </summary>
		private float m_introTime;
		/// <summary>
		/// Set by FinishOnBoarding, so the home scene loads once and OnDestroy skips removing the
		/// back handler a second time.
		/// </summary>
		private bool m_finished;

		/// <summary>
		/// Keys are exact runtime types, so a subclass of a listed step is not registered by
		/// FindScreens.
		/// </summary>
		private static readonly Dictionary<Type, ScreenName> m_screenTypes = new Dictionary<Type, ScreenName>
		{
			{ typeof(OnBoardingIntro), ScreenName.Intro },
			{ typeof(OnBoardingParentEducator), ScreenName.ParentEducator },
			{ typeof(OnBoardingEducator), ScreenName.Educator },
			{ typeof(OnBoardingEducatorFormulary), ScreenName.EducatorFormulary },
			{ typeof(OnBoardingLevel), ScreenName.Level },
			{ typeof(OnBoardingAge), ScreenName.Age },
			{ typeof(OnBoardingGender), ScreenName.Gender },
			{ typeof(global::OnBoardingName), ScreenName.Name },
			{ typeof(OnBoardingProfileCreated), ScreenName.ProfileCreated },
			{ typeof(OnBoardingEmailPassword), ScreenName.EmailPassword },
			{ typeof(OnBoardingForgotPassword), ScreenName.ForgotPassword },
			{ typeof(OnBoardingPostOnBoardingMethod), ScreenName.PostOnBoardingMethod },
			{ typeof(OnBoardingPostOnBoardingHelp), ScreenName.PostOnBoardingHelp },
			{ typeof(global::EID243PostOnboarding), ScreenName.EID243PostOnboarding },
			{ typeof(global::EID243PostOnboardingHelp), ScreenName.EID243PostOnboardingHelp },
			{ typeof(global::EID243PostOnboardingPaywall), ScreenName.EID243PostOnboardingPaywall }
		};

		/// <summary>
		/// Registers with UIMgr so steps can fetch the manager through GetController, and
		/// subscribes to the Facebook events that OnDestroy unsubscribes from.
		/// </summary>
		void Awake()
		{
			UIMgr.GetInstance().AddController<OnBoardingManager>(this);
			Email = new OnBoardingEmail(this);
			FBManager.OnFacebookConnect += OnFacebookConnect;
			FBManager.OnPlatformConnect += OnPlatformConnect;
		}

		void Start()
		{
			// The fallback is a scene object found by type, else a new component on this object.
			if (user == null) user = FindObjectOfType<OnBoardingUser>();
			if (user == null) user = gameObject.AddComponent<OnBoardingUser>();
			if (Triggers == null) Triggers = FindObjectOfType<OnBoardingTriggers>();
			if (Triggers == null) Triggers = gameObject.AddComponent<OnBoardingTriggers>();
			user.onBoarding = this;
			Triggers.onBoarding = this;

			// Steps must be registered before the panels are hidden and the first flow is shown,
			// since Show looks them up in m_panels and m_scripts.
			FindScreens();
			BuildFlows();

			// Every registered panel starts hidden; Show then turns on only the current step's
			// panel.
			foreach (GameObject panel in m_panels.Values)
			{
				panel.SetActive(false);
			}
			foreach (Text info in new Text[] { signUpInfo, logInInfo, signUpLoginInfo, signUpPasswordInfo, loginPasswordInfo })
			{
				if (info != null) ShowNormalInfo(info, false);
			}
			if (forgotPasswordTitle != null) forgotPasswordTitle.gameObject.SetActive(false);

			// Back presses go to Triggers until FinishOnBoarding or OnDestroy removes the handler.
			AppController.AddBack(Triggers.ON_CLICK_BACK);

			// ForceFlow is read once and reset, so a later onboarding starts at Intro unless it is
			// set again; for example, ForceFlow = Login opens the login email step with no
			// transition and nothing pushed to history.
			Flow first = ForceFlow == Flow.None ? Flow.Intro : ForceFlow;
			ForceFlow = Flow.None;
			GoToFlow(first, TransitionEffect.None);
		}

		void OnDestroy()
		{
			FBManager.OnFacebookConnect -= OnFacebookConnect;
			FBManager.OnPlatformConnect -= OnPlatformConnect;
			// Once finished, FinishOnBoarding has already removed the handler.
			if (!m_finished && Triggers != null)
			{
				AppController.RemoveBack(Triggers.ON_CLICK_BACK);
			}
			// The registration is removed only while it still points to this manager, so another
			// manager's registration stays in place.
			if (UIMgr.GetInstance().GetController<OnBoardingManager>() == this)
			{
				UIMgr.GetInstance().RemoveController<OnBoardingManager>();
			}
		}

		#region Navigation
		/// <summary>
		/// Moves one step on: the next index in this flow, else step 0 of flowAfter, else
		/// onboarding finishes. For example, after Kid's last step (index 4) comes Signup's email
		/// step. The place left is pushed, so back returns to it.
		/// </summary>
		public void NextSubScreen(TransitionEffect effect)
		{
			// Before Start has shown a flow, there is nothing to advance.
			if (m_actualFlow == null)
			{
				return;
			}

			if (m_actualIndex + 1 < m_actualFlow.subScreens.Count)
			{
				m_history.Push(new KeyValuePair<ScreenFlow, int>(m_actualFlow, m_actualIndex));
				Show(m_actualFlow, m_actualIndex + 1, effect);
			}
			else if (m_actualFlow.flowAfter != null)
			{
				m_history.Push(new KeyValuePair<ScreenFlow, int>(m_actualFlow, m_actualIndex));
				Show(m_actualFlow.flowAfter, 0, effect);
			}
			else
			{
				FinishOnBoarding();
			}
		}

		/// <summary>
		/// Goes back to the step shown before this one (or the last step of the flow before, when
		/// the flow was entered directly); a step with back disabled stays.
		/// </summary>
		public void PreviousSubScreen()
		{
			if (m_actualFlow == null || actualSubScreen == null || !actualSubScreen.backEnabled)
			{
				return;
			}

			ScreenFlow flow = null;
			int index = 0;
			// History wins over the static links, so after GoToFlow(SignupLogin), back returns to
			// the exact step that jumped there.
			if (m_history.Count > 0)
			{
				KeyValuePair<ScreenFlow, int> previous = m_history.Pop();
				flow = previous.Key;
				index = previous.Value;
			}
			else if (m_actualIndex > 0)
			{
				flow = m_actualFlow;
				index = m_actualIndex - 1;
			}
			else if (m_actualFlow.flowBefore != null)
			{
				flow = m_actualFlow.flowBefore;
				index = flow.subScreens.Count - 1;
			}

			// With no history, a first step and no flowBefore (Intro, for example), back does
			// nothing.
			if (flow == null)
			{
				return;
			}

			// The target step's own transition is used here, not an effect passed in by a caller.
			Analytics.Events.OnBoardingGeneral.SendOnBoardingBack(actualSubScreen.screenNameEvent, flow.subScreens[index].screenNameEvent);
			Show(flow, index, flow.subScreens[index].transition);
		}

		/// <summary>
		/// Starts a flow at its first step. The post-onboarding flows forget the way back, as the
		/// account exists by then.
		/// </summary>
		public void GoToFlow(Flow flow, TransitionEffect effect)
		{
			ScreenFlow screenFlow;
			// An unregistered flow, such as None, only logs a warning and leaves the current step
			// shown.
			if (!m_flows.TryGetValue(flow, out screenFlow))
			{
				DebugSystem.LogWarning("OnBoardingManager -> unknown flow " + flow);
				return;
			}

			// These flows start with empty history, and their first steps have no flowBefore; any
			// other flow pushes the current place, so back leaves it.
			if (flow == Flow.PostOnBoarding || flow == Flow.EID243 || flow == Flow.Intro)
			{
				m_history.Clear();
			}
			else if (m_actualFlow != null)
			{
				m_history.Push(new KeyValuePair<ScreenFlow, int>(m_actualFlow, m_actualIndex));
			}

			Show(screenFlow, 0, effect);
		}

		public void GoInitialScreen()
		{
			GoToFlow(Flow.Intro, TransitionEffect.Fade);
		}

		/// <summary>
		/// The flow that follows a new account: the EID243 one for users in that experiment.
		/// </summary>
		public Flow PostOnBoardingFlow()
		{
			return ExperimentMgr.GetInstance().inExperiment("EID243") ? Flow.EID243 : Flow.PostOnBoarding;
		}

		public void FinishOnBoarding()
		{
			// Repeated calls, such as a second login answer, do nothing.
			if (m_finished)
			{
				return;
			}
			m_finished = true;
			AppController.RemoveBack(Triggers.ON_CLICK_BACK);
			// Resetting here means the next onboarding scene starts at Intro unless ForceFlow is
			// set again.
			ForceFlow = Flow.None;
			AppController.GetInstance().LoadHomeScene();
		}

		/// <summary>
		/// Shows the step at the given index, which callers keep in range. The old step is closed
		/// out first (intro time sent, panel hidden), then the fields move to the new step, its
		/// panel is shown and faded, and Enter runs last.
		/// </summary>
		void Show(ScreenFlow flow, int index, TransitionEffect effect)
		{
			SubScreen next = flow.subScreens[index];

			if (actualSubScreen != null)
			{
				if (actualSubScreen.name == ScreenName.Intro)
				{
					// Rounded seconds spent on Intro; shown at 2.0 and left at 9.6, it sends "8".
					Analytics.Events.OnBoardingGeneral.SendGeneralIntro(Mathf.RoundToInt(Time.time - m_introTime).ToString());
				}

				GameObject oldPanel;
				// A step shown again under the same name keeps its panel on, so the panel does not
				// blink off.
				if (actualSubScreen.name != next.name && m_panels.TryGetValue(actualSubScreen.name, out oldPanel))
				{
					oldPanel.SetActive(false);
				}
			}

			m_actualFlow = flow;
			m_actualIndex = index;
			actualSubScreen = next;

			GameObject panel;
			if (m_panels.TryGetValue(next.name, out panel))
			{
				panel.SetActive(true);
				// Only panels that carry a CanvasGroup fade; any other panel just appears.
				if (effect == TransitionEffect.Fade)
				{
					CanvasGroup group = panel.GetComponent<CanvasGroup>();
					if (group != null)
					{
						StartCoroutine(FadeIn(group));
					}
				}
			}

			if (next.name == ScreenName.Intro)
			{
				m_introTime = Time.time;
			}
			else if (next.name == ScreenName.ProfileCreated)
			{
				Analytics.Events.OnBoardingSignup.CreatingProgramPassed();
			}

			OnBoardingSubScreen script;
			if (m_scripts.TryGetValue(next.name, out script))
			{
				// The back link is set on every show, before Enter runs.
				script.onBoarding = this;
				script.Enter();
			}
		}

		/// <summary>
		/// The first frame shows alpha 0 and the end sets exactly 1; with frames of 0.1 s, alpha
		/// goes 0.33, 0.67, then 1.
		/// </summary>
		IEnumerator FadeIn(CanvasGroup group)
		{
			float time = 0f;
			group.alpha = 0f;
			while (time < FADE_TIME)
			{
				yield return null;
				time += Time.deltaTime;
				group.alpha = Mathf.Clamp01(time / FADE_TIME);
			}
			group.alpha = 1f;
		}

		/// <summary>
		/// Registers step scripts found in the scene plus the Inspector links, keyed through
		/// m_screenTypes; the first script for a name is kept, and its GameObject becomes that
		/// step's panel. It then fills empty Inspector fields and adds the panels that have no
		/// script.
		/// </summary>
		void FindScreens()
		{
			// FindObjectsOfType skips inactive objects, so steps on inactive panels are picked up
			// only through the Inspector links added below.
			List<OnBoardingSubScreen> screens = new List<OnBoardingSubScreen>(FindObjectsOfType<OnBoardingSubScreen>());
			screens.AddRange(new OnBoardingSubScreen[] { parentEducator, educator, level, age, gender, profileCreated, forgotPassword, postOnBoardingMethod, postOnBoardingHelp, pob243, pob243Help });

			foreach (OnBoardingSubScreen screen in screens)
			{
				ScreenName name;
				// Null links and types missing from m_screenTypes are skipped.
				if (screen != null && m_screenTypes.TryGetValue(screen.GetType(), out name) && !m_scripts.ContainsKey(name))
				{
					m_scripts[name] = screen;
					m_panels[name] = screen.gameObject;
				}
			}

			if (parentEducator == null) parentEducator = Script<OnBoardingParentEducator>(ScreenName.ParentEducator);
			if (educator == null) educator = Script<OnBoardingEducator>(ScreenName.Educator);
			if (level == null) level = Script<OnBoardingLevel>(ScreenName.Level);
			if (age == null) age = Script<OnBoardingAge>(ScreenName.Age);
			if (gender == null) gender = Script<OnBoardingGender>(ScreenName.Gender);
			if (profileCreated == null) profileCreated = Script<OnBoardingProfileCreated>(ScreenName.ProfileCreated);
			if (forgotPassword == null) forgotPassword = Script<OnBoardingForgotPassword>(ScreenName.ForgotPassword);
			if (postOnBoardingMethod == null) postOnBoardingMethod = Script<OnBoardingPostOnBoardingMethod>(ScreenName.PostOnBoardingMethod);
			if (postOnBoardingHelp == null) postOnBoardingHelp = Script<OnBoardingPostOnBoardingHelp>(ScreenName.PostOnBoardingHelp);
			if (pob243 == null) pob243 = Script<EID243PostOnboarding>(ScreenName.EID243PostOnboarding);
			if (pob243Help == null) pob243Help = Script<EID243PostOnboardingHelp>(ScreenName.EID243PostOnboardingHelp);

			AddPanel(ScreenName.Signup, signupScreen);
			AddPanel(ScreenName.SignupPassword, signupPasswordScreen);
			AddPanel(ScreenName.SignupLogin, signupLoginScreen);
			AddPanel(ScreenName.Login, loginScreen);
			AddPanel(ScreenName.PostOnBoardingPlans, postOnBoardingPlansScreen);
		}

		/// <summary>
		/// Gives null when the name has no script or its script is not a T.
		/// </summary>
		T Script<T>(ScreenName name) where T : OnBoardingSubScreen
		{
			OnBoardingSubScreen script;
			return m_scripts.TryGetValue(name, out script) ? script as T : null;
		}

		void AddPanel(ScreenName name, GameObject panel)
		{
			if (panel != null && !m_panels.ContainsKey(name))
			{
				m_panels[name] = panel;
			}
		}

		/// <summary>
		/// Lists each flow's steps in order, then links them: Intro, ParentEducator, Kid and Signup
		/// form one forward chain, while Educator, SignupLogin and Login only get a way back.
		/// ForgotPassword and both post-onboarding flows have no links, so NextSubScreen on their
		/// last step finishes onboarding.
		/// </summary>
		void BuildFlows()
		{
			ScreenFlow intro = AddFlow(Flow.Intro, new SubScreen(ScreenName.Intro, false, "onboarding_home"));
			ScreenFlow parentEducatorFlow = AddFlow(Flow.ParentEducator, new SubScreen(ScreenName.ParentEducator, true, "signup_person"));
			ScreenFlow educatorFlow = AddFlow(Flow.Educator,
				new SubScreen(ScreenName.Educator, true, "educator"),
				new SubScreen(ScreenName.EducatorFormulary, true, "educator_create_account"));
			ScreenFlow kid = AddFlow(Flow.Kid,
				new SubScreen(ScreenName.Level, true, "signup_level"),
				new SubScreen(ScreenName.Age, true, "signup_age"),
				new SubScreen(ScreenName.Gender, true, "signup_gender"),
				new SubScreen(ScreenName.Name, true, "signup_name"),
				new SubScreen(ScreenName.ProfileCreated, false, "signup_program_created"));
			ScreenFlow signup = AddFlow(Flow.Signup,
				new SubScreen(ScreenName.Signup, true, "signup_email"),
				new SubScreen(ScreenName.SignupPassword, true, "signup_password"));
			ScreenFlow signupLogin = AddFlow(Flow.SignupLogin, new SubScreen(ScreenName.SignupLogin, true, "signup_login"));
			ScreenFlow login = AddFlow(Flow.Login,
				new SubScreen(ScreenName.Login, true, "login_email"),
				new SubScreen(ScreenName.EmailPassword, true, "login_password"));
			AddFlow(Flow.ForgotPassword, new SubScreen(ScreenName.ForgotPassword, true, "forgot_password"));
			AddFlow(Flow.PostOnBoarding,
				new SubScreen(ScreenName.PostOnBoardingMethod, false, "postonboarding_method"),
				new SubScreen(ScreenName.PostOnBoardingHelp, true, "postonboarding_help"),
				new SubScreen(ScreenName.PostOnBoardingPlans, true, "postonboarding_plans"));
			AddFlow(Flow.EID243,
				new SubScreen(ScreenName.EID243PostOnboarding, false, "postonboarding_method"),
				new SubScreen(ScreenName.EID243PostOnboardingHelp, true, "postonboarding_help"),
				new SubScreen(ScreenName.EID243PostOnboardingPaywall, true, "postonboarding_paywall"));

			Link(intro, parentEducatorFlow);
			Link(parentEducatorFlow, kid);
			Link(kid, signup);
			educatorFlow.flowBefore = parentEducatorFlow;
			signupLogin.flowBefore = signup;
			login.flowBefore = intro;
		}

		/// <summary>
		/// Adding the same Flow again replaces its entry.
		/// </summary>
		ScreenFlow AddFlow(Flow flow, params SubScreen[] subScreens)
		{
			ScreenFlow screenFlow = new ScreenFlow();
			screenFlow.flow = flow;
			screenFlow.subScreens.AddRange(subScreens);
			m_flows[flow] = screenFlow;
			return screenFlow;
		}

		/// <summary>
		/// The link goes both ways, so NextSubScreen and PreviousSubScreen can cross the boundary.
		/// </summary>
		void Link(ScreenFlow before, ScreenFlow after)
		{
			before.flowAfter = after;
			after.flowBefore = before;
		}
		#endregion

		#region Messages
		/// <summary>
		/// Checks the typed email (and, when strict, the password), showing the first fault under
		/// the current step's field and sending the validation failure.
		/// </summary>
		public bool CheckEmailAndPassword(bool strict)
		{
			// Rules run in order and only the first fault counts; an empty email with a short
			// password reports EMPTY_EMAIL.
			AppCode? error = null;
			if (string.IsNullOrEmpty(user.email)) error = AppCode.EMPTY_EMAIL;
			else if (!OnBoardingData.ValidateEmail(user.email)) error = AppCode.EMAIL_NOT_VALID;
			else if (strict && string.IsNullOrEmpty(user.password)) error = AppCode.EMPTY_PASSWORD;
			else if (strict && !OnBoardingData.ValidatePassword(user.password)) error = AppCode.PASSWORD_NOT_VALID;

			// On a step without an info label the check and analytics still run, but no text is
			// shown.
			Text label = InfoOfActualScreen();
			if (error == null)
			{
				if (label != null) ShowNormalInfo(label, false);
				return true;
			}

			// The analytics reason is the lowercased enum name, such as "email_not_valid".
			string reason = error.Value.ToString().ToLower();
			if (IsLoginScreen())
			{
				Analytics.Events.OnBoardingLogin.SendLoginValidationFail("email", reason);
			}
			else
			{
				Analytics.Events.OnBoardingSignup.SendSignupValidationFail("email", reason);
			}

			if (label != null)
			{
				ShowErrorInfo(OnBoardingHelper.AppResponseToString(error.Value), label, 4f);
			}
			return false;
		}

		/// <summary>
		/// Shows the message in the label; a positive time clears it after that many seconds, -1
		/// keeps it.
		/// </summary>
		public void ShowErrorInfo(string msg, Text label, float seconds)
		{
			label.text = msg;
			label.gameObject.SetActive(true);
			if (seconds > 0f)
			{
				StartCoroutine(ClearInfoAfter(label, msg, seconds));
			}
		}

		/// <summary>
		/// Clears the label's message; the flag says whether the emptied label stays visible.
		/// </summary>
		public void ShowNormalInfo(Text label, bool visible)
		{
			label.text = string.Empty;
			label.gameObject.SetActive(visible);
		}

		IEnumerator ClearInfoAfter(Text label, string msg, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			// A message replaced in the meantime is left alone; with two errors sent 2 s apart,
			// each timer clears only its own text.
			if (label != null && label.text == msg)
			{
				ShowNormalInfo(label, false);
			}
		}

		bool IsLoginScreen()
		{
			// With no step shown, None matches nothing and counts as sign-up.
			ScreenName name = actualSubScreen != null ? actualSubScreen.name : ScreenName.None;
			return name == ScreenName.Login || name == ScreenName.EmailPassword || name == ScreenName.SignupLogin;
		}

		Text InfoOfActualScreen()
		{
			// Only the five email steps have a label; any other step gives null.
			switch (actualSubScreen != null ? actualSubScreen.name : ScreenName.None)
			{
				case ScreenName.Signup: return signUpInfo;
				case ScreenName.SignupPassword: return signUpPasswordInfo;
				case ScreenName.SignupLogin: return signUpLoginInfo;
				case ScreenName.Login: return logInInfo;
				case ScreenName.EmailPassword: return loginPasswordInfo;
			}
			return null;
		}
		#endregion

		#region Facebook
		/// <summary>
		/// Facebook answered: with a token the account is signed up (with the child typed in) or
		/// logged in on the server, else the attempt ends here.
		/// </summary>
		void OnFacebookConnect(Facebook.Unity.IResult result)
		{
			// The branch depends on the flow shown when the answer arrives: Login or SignupLogin
			// means login, any other flow means sign-up.
			bool login = IsFacebookLogin();
			if (!FBManager.isLogged() || string.IsNullOrEmpty(FBManager.getAuthToken()))
			{
				WaitScreen.Hide();
				logInFacebookButton.interactable = true;
				if (login)
					Analytics.Events.OnBoardingLogin.SendLoginResult("fb", "false", "fb", "facebook_refused");
				else
					Analytics.Events.OnBoardingSignup.SendSignupResult("fb", "false", "signup", "facebook_refused");
				return;
			}

			if (login)
			{
				FBManager.LoginPlatform();
			}
			else
			{
				// CreateChild runs before user.child is handed to the platform sign-up.
				user.CreateChild();
				FBManager.SignupPlatform(user.child);
			}
		}

		void OnPlatformConnect(bool success, string txt, int[] errors)
		{
			WaitScreen.Hide();
			logInFacebookButton.interactable = true;
			// The failure reason is the comma-joined error codes; an empty or null list becomes
			// the connection code 998.
			string reason = success ? string.Empty : OnBoardingHelper.ServerResponseToString(errors, false);

			if (IsFacebookLogin())
			{
				Analytics.Events.OnBoardingLogin.SendLoginResult("fb", success.ToString().ToLower(), "fb", reason);
				if (success) FinishOnBoarding();
			}
			else
			{
				Analytics.Events.OnBoardingSignup.SendSignupResult("fb", success.ToString().ToLower(), "signup", reason);
				// A successful sign-up moves on to the post-onboarding flow, which clears history.
				if (success) GoToFlow(PostOnBoardingFlow(), TransitionEffect.Fade);
			}
		}

		bool IsFacebookLogin()
		{
			// A null flow, before Start has shown one, counts as sign-up.
			return m_actualFlow != null && (m_actualFlow.flow == Flow.Login || m_actualFlow.flow == Flow.SignupLogin);
		}
		#endregion
	}
}
