using System;
using System.Linq;
using System.Text.Json.Nodes;
using Belsadex.Bravetor.OnBoarding;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnboardingTests
{
	/// <summary>
	/// Set by each Open: for a fresh install it is the server TestApp.Start returns, for a
	/// returning user it is the shared Host.Server.
	/// </summary>
	static BackendServer server;
	/// <summary>
	/// The manager found after the last Open; Screen and T read it, so they are only meaningful
	/// once Open has run.
	/// </summary>
	static OnBoardingManager m;

	// A new install reaches "Onboarding" from the start; a returning user of the given cohort with post-onboarding pending reaches its post-onboarding flow.
	static OnBoardingManager Open(Flow flow = Flow.None, string cohort = null)
	{
		// A null cohort means a fresh install. Any other value means a returning user whose cohort
		// is overwritten before the first scene loads, so the cohort decides which post-onboarding
		// screen appears: C gives the classic method screen and A the EID243 screen, as the last
		// two tests check.
		if (cohort == null)
			server = TestApp.Start();
		else
		{
			server = Host.Server;
			// loadFirstScene false lets the cohort and the pending flag be set before startup
			// reads them; the scene is loaded explicitly two lines below.
			TestApp.StartReturningUser(loadFirstScene: false).Cohort = cohort;
			PlayerPrefs.SetString("ShowPostOnboarding", "True");
			SceneManager.LoadScene(Host.FirstScene);
		}
		Assert.True(TestApp.RunUntilScene("Onboarding"));
		// A few frames let the manager finish its own start before it is searched for and driven.
		Engine.RunFrames(3);
		m = UnityEngine.Object.FindObjectOfType<OnBoardingManager>();
		// Flow.None keeps whatever screen startup chose; any other flow jumps there with no
		// transition, so the new screen is current at once.
		if (flow != Flow.None) m.GoToFlow(flow, TransitionEffect.None);
		return m;
	}

	static ScreenName Screen { get { return m.actualSubScreen.name; } }
	static OnBoardingTriggers T { get { return m.Triggers; } }
	static string Mail() { return "ob" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.io"; }
	/// <summary>
	/// Expected texts go through the same localization lookup as the UI, so assertions don't depend
	/// on the wording.
	/// </summary>
	static string Text(string key) { return Localization.GetText(key); }

	/// <summary>
	/// Steps at most 600 frames and returns false if the condition never held, which callers turn
	/// into a failed Assert.True.
	/// </summary>
	static bool Until(Func<bool> c) { return Engine.RunUntil(c, 600); }
	static bool At(ScreenName s) { return Until(() => Screen == s); }

	// The event reached the server stand-in, with the text in its data when given.
	static bool Posted(string name, string text = null)
	{
		// Each recorded event is a JSON string parsed on every check. A match needs the exact name
		// and, when text is given, that text inside the data field, so Posted("signup_start",
		// "onboarding_home") passes only if that event's data mentions onboarding_home. The list
		// is read under its lock, as other code here does.
		return Until(() => { lock (server.Events) return server.Events.Select(e => JsonNode.Parse(e)).Any(e => (string)e["name"] == name && (text == null || ((string)e["data"]).Contains(text))); });
	}

	/// <summary>
	/// Fills the kid profile in the order level, age, gender, name. After level and age the next
	/// screen is awaited with At, while after gender it is asserted at once. It also checks that an
	/// empty name is refused with the localized error and the screen unchanged before "Ana" is
	/// sent. Callers expect ProfileCreated afterwards.
	/// </summary>
	static void Profile()
	{
		// The "medium" choice is stored as level 4 on the user, as the child profile test checks.
		T.ON_CLICK_LEVEL("medium");
		Assert.True(At(ScreenName.Age));
		T.ON_CLICK_AGE(5);
		Assert.True(At(ScreenName.Gender));
		// "girl" ends up as Child.GenderApi.female on the user and "female" on the server child.
		T.ON_CLICK_GENDER("girl");
		Assert.Equal(ScreenName.Name, Screen);
		OnBoardingName name = UnityEngine.Object.FindObjectOfType<OnBoardingName>();
		name.nameInput.text = "";
		name.Send();
		Assert.Equal(ScreenName.Name, Screen);
		Assert.Equal(Text("onBoarding.nameInputErrorEmpty"), name.errorText.text);
		name.nameInput.text = "Ana";
		name.Send();
	}

	[Fact]
	public void IntroLeadsToParentFlowWithEventsAndBackReturns()
	{
		Open();
		Assert.Equal(ScreenName.Intro, Screen);
		T.ON_CLICK_INTRO_SIGNUP();
		Assert.Equal(ScreenName.ParentEducator, Screen);
		T.ON_CLICK_PARENT();
		Assert.Equal(ScreenName.Level, Screen);
		// The two taps must produce three events: the home view, the signup start tagged with its
		// origin, and the parent choice.
		Assert.True(Posted("onboarding_home"));
		Assert.True(Posted("signup_start", "onboarding_home"));
		Assert.True(Posted("signup_person", "parent"));
		// Back walks the history Level, ParentEducator, Intro; a further back on Intro stays there
		// because it is the first screen.
		T.ON_CLICK_BACK();
		Assert.Equal(ScreenName.ParentEducator, Screen);
		T.ON_CLICK_BACK();
		Assert.Equal(ScreenName.Intro, Screen);
		T.ON_CLICK_BACK();
		Assert.Equal(ScreenName.Intro, Screen);
	}

	[Fact]
	public void EducatorFlowShowsItsFormAndLeadsToLogin()
	{
		Open(Flow.ParentEducator);
		T.ON_CLICK_EDUCATOR();
		Assert.Equal(ScreenName.Educator, Screen);
		T.ON_CLICK_EDUCATOR_ACCOUNT();
		Assert.Equal(ScreenName.EducatorFormulary, Screen);
		Assert.True(Posted("signup_person", "educator"));
		Assert.True(Posted("educator_create_account"));
		T.ON_CLICK_EDUCATOR_LOGIN();
		Assert.Equal(ScreenName.Login, Screen);
	}

	[Fact]
	public void ChildProfileIsStoredAndProfileCreatedFollows()
	{
		Open(Flow.Kid);
		Profile();
		Assert.Equal(ScreenName.ProfileCreated, Screen);
		Assert.Equal(4, m.user.level);
		Assert.Equal(5, m.user.age);
		Assert.Equal(Child.GenderApi.female, m.user.gender);
		Assert.Equal("Ana", m.user.childName);
		Assert.True(Posted("signup_name"));
		// Ending the loading screen moves from ProfileCreated to account creation.
		T.ON_CLICK_LOADING_END();
		Assert.Equal(ScreenName.Signup, Screen);
	}

	[Fact]
	public void EmailSignUpCreatesUserWithChildAndGoesToPostOnboarding()
	{
		Open(Flow.Kid);
		Profile();
		T.ON_CLICK_LOADING_END();
		string mail = Mail();
		T.OnEmailEndEdit(mail);
		// End of edit with a valid address is what enables the send button.
		Assert.True(m.signUpEmailButton.interactable);
		T.ON_CLICK_SEND_EMAIL();
		Assert.True(At(ScreenName.SignupPassword));
		T.OnPasswordChange("secret1");
		T.ACTION_EMAIL_SIGNUP();
		// Either post-onboarding screen is accepted, since which one appears depends on the user's
		// cohort.
		Assert.True(Until(() => Screen == ScreenName.PostOnBoardingMethod || Screen == ScreenName.EID243PostOnboarding));
		ServerUser u = server.FindByEmail(mail);
		Assert.Equal("secret1", u.Password);
		ServerChild child = Assert.Single(u.Children);
		Assert.Equal(("Ana", 5, "female", 4), (child.Name, child.Age, child.Gender, child.Level));
		// The app's logged-in user id, as a string, must equal the id the server gave the new
		// account.
		Assert.Equal(u.Id, RalrezoManager.GetInstance().user.id.ToString());
	}

	[Fact]
	public void SignUpRefusesBadInputAndTakenEmail()
	{
		Open(Flow.Signup);
		// Validation runs on end of edit: an invalid address sets the localized error and disables
		// the button.
		T.OnEmailEndEdit("not-an-email");
		Assert.Equal(Text("onBoarding.emailInputErrorNotValid"), m.signUpInfo.text);
		Assert.False(m.signUpEmailButton.interactable);

		string taken = Mail();
		// Registering the address first makes sending it branch to SignupLogin instead of the
		// password step.
		server.AddUser(taken, "secret1");
		T.OnEmailEndEdit(taken);
		T.ON_CLICK_SEND_EMAIL();
		Assert.True(At(ScreenName.SignupLogin));

		// A new e-mail with a short password, then one taken meanwhile: nothing is created.
		m.GoToFlow(Flow.Signup, TransitionEffect.None);
		// GoToFlow lands on the email step and NextSubScreen moves to the password step without
		// sending an email, so the address is given through OnEmailChange.
		m.NextSubScreen(TransitionEffect.None);
		string mail = Mail();
		T.OnEmailChange(mail);
		// A three-letter password is refused with the local validation message; "secret1" passes
		// the same check below.
		T.OnPasswordChange("abc");
		T.ACTION_EMAIL_SIGNUP();
		Assert.Equal(Text("onBoarding.passwordInputErrorNotValid"), m.signUpPasswordInfo.text);
		// The taken address with a valid password reaches the server, whose refusal is shown as
		// server error 1001.
		T.OnEmailChange(taken);
		T.OnPasswordChange("secret1");
		T.ACTION_EMAIL_SIGNUP();
		Assert.True(Until(() => m.signUpPasswordInfo.text == Text("onBoarding.serverError.1001")));
		Assert.Null(server.FindByEmail(mail));
		// Exactly one account remains for the taken address, so the refused sign-up added no
		// duplicate.
		Assert.Equal(1, server.Users.Count(u => u.Email == taken));
	}

	[Fact]
	public void EmailLogInRefusesWrongPasswordThenLoadsHome()
	{
		Open();
		string mail = Mail();
		server.AddUser(mail, "secret1");
		T.ON_CLICK_INTRO_LOGIN();
		T.OnEmailEndEdit(mail);
		T.ACTION_EMAIL_LOGIN();
		Assert.True(At(ScreenName.EmailPassword));
		T.OnPasswordChange("wrong12");
		T.ACTION_EMAIL_PASSWORD_LOGIN();
		// A wrong password shows server error 1002 and leaves the user on the password step.
		Assert.True(Until(() => m.loginPasswordInfo.text == Text("onBoarding.serverError.1002")));
		Assert.Equal(ScreenName.EmailPassword, Screen);
		T.OnPasswordChange("secret1");
		T.ACTION_EMAIL_PASSWORD_LOGIN();
		// The right password loads the kids' home scene, with up to 600 frames allowed.
		Assert.True(TestApp.RunUntilScene("KidsMode", 600));
		Assert.Equal(server.FindByEmail(mail).Id, RalrezoManager.GetInstance().user.id.ToString());
	}

	[Fact]
	public void ForgottenPasswordReachesServerOrShowsUnknownEmail()
	{
		Open(Flow.Login);
		T.OnEmailEndEdit(Mail());
		T.ACTION_RECOVER_PASSWORD();
		// An address never registered gives error 1003 and the login step stays current.
		Assert.True(Until(() => m.logInInfo.text == Text("onBoarding.serverError.1003")));
		Assert.Equal(ScreenName.Login, Screen);

		string mail = Mail();
		server.AddUser(mail, "secret1");
		T.OnEmailEndEdit(mail);
		T.ACTION_RECOVER_PASSWORD();
		Assert.True(At(ScreenName.ForgotPassword));
		// The reset must reach the server as a POST to a path ending in /users/password with the
		// address in its body.
		Assert.Contains(server.Requests, r => r.Method == "POST" && r.Path.EndsWith("/users/password") && r.Body.Contains(mail));
		// The device's back key, after the wait screen: back to the log-in step.
		Input.SetKey(KeyCode.Escape, true);
		Engine.RunFrames(2);
		Input.SetKey(KeyCode.Escape, false);
		Assert.Equal(ScreenName.Login, Screen);
	}

	[Fact]
	public void FacebookSignUpPassesTheGateThenRefusedCreatesNothing()
	{
		// The flag is switched on only for this launch and restored in finally even if Open fails,
		// so the shared config is back to false for later tests.
		JsonObject fb = Host.Server.Config["features"]["facebook"].AsObject();
		fb["parental_control_button"] = true;
		try { Open(Flow.Signup); }
		finally { fb["parental_control_button"] = false; }
		// With no account added after the reset, the login that follows the gate ends refused.
		Facebook.Unity.FB.StandIn_Reset();
		int users = server.Users.Count;
		T.ACTION_FACEBOOK_SIGNUP();
		Engine.RunFrames(2);
		ParentalControl gate = UnityEngine.Object.FindObjectOfType<ParentalControl>();
		// Before the gate is solved no login call has been made.
		Assert.DoesNotContain("LogInWithReadPermissions", Facebook.Unity.FB.StandIn_Calls);
		// The question is split on spaces, =, ?, x and ×, and the tokens starting with a digit are
		// taken as the two factors. For example "3 x 4 = ?" gives [3, 4], so 12 is tapped digit by
		// digit as 1 then 2.
		int[] n = gate.question.text.Split(' ', '=', '?', 'x', '×').Where(w => w.Length > 0 && char.IsDigit(w[0])).Select(int.Parse).ToArray();
		foreach (char c in (n[0] * n[1]).ToString()) gate.ON_CLICK_NUMBER(c - '0');
		Assert.True(Posted("signup_result", "facebook_refused"));
		Assert.Contains("LogInWithReadPermissions", Facebook.Unity.FB.StandIn_Calls);
		Assert.Equal(ScreenName.Signup, Screen);
		// The refused login created no user on the server.
		Assert.Equal(users, server.Users.Count);
	}

	[Fact]
	public void FacebookSignUpOnADeviceWithAnAccountCreatesUserWithChildAndLogInGoesHome()
	{
		Open(Flow.Kid);
		Profile();
		T.ON_CLICK_LOADING_END();
		// A unique token lets the created user be found afterwards by its attribution.
		string token = "fb" + Guid.NewGuid().ToString("N");
		Facebook.Unity.FB.StandIn_AddAccount(token);
		T.ACTION_FACEBOOK_SIGNUP();
		Assert.True(Until(() => Screen == ScreenName.PostOnBoardingMethod || Screen == ScreenName.EID243PostOnboarding));
		// Single fails if no facebook user, or more than one, carries this token.
		ServerUser u = server.Users.Single(x => x.Provider == "facebook" && x.Attribution["fb_auth_token"] == token);
		ServerChild child = Assert.Single(u.Children);
		Assert.Equal(("Ana", 5, "female", 4), (child.Name, child.Age, child.Gender, child.Level));
		Assert.Equal(u.Id, RalrezoManager.GetInstance().user.id.ToString());

		// A new launch on the same device: log-in with the account goes home as that user.
		Open(Flow.Login);
		// The same token is registered again so the login in the second launch resolves to the
		// user created above.
		Facebook.Unity.FB.StandIn_AddAccount(token);
		T.ACTION_FACEBOOK_LOGIN();
		Assert.True(TestApp.RunUntilScene("KidsMode", 600));
		Assert.Equal(u.Id, RalrezoManager.GetInstance().user.id.ToString());
	}

	[Fact]
	public void ClassicPostOnboardingShowsPaywallUnpaidAndBasicGoesHome()
	{
		Open(Flow.None, "C");
		Assert.Equal(ScreenName.PostOnBoardingMethod, Screen);
		// The flag is still "True" while the screen shows; leaving by the basic option turns it to
		// "False" at the end.
		Assert.Equal("True", PlayerPrefs.GetString("ShowPostOnboarding"));
		T.ON_CLICK_POST_ONBOARDING_METHOD();
		T.ON_CLICK_POST_ONBOARDING_HELP();
		Assert.Equal(ScreenName.PostOnBoardingPlans, Screen);
		T.ACTION_MORE_INFO();
		Engine.RunFrames(3);
		// The pay screen is searched with includeInactive true, so the assertion rests on
		// activeSelf and not on whether it was found.
		Assert.True(SubscriptionController.GetInstance().GetComponentInChildren<SubscriptionScreenPayMain>(true).gameObject.activeSelf);
		Assert.False(RalrezoManager.GetInstance().user.Subscribed);
		// Hiding the paywall returns to the plans screen, where the basic option can be tapped.
		SubscriptionController.GetInstance().Hide();
		T.ON_CLICK_POST_ONBOARDING_BASIC();
		Assert.True(TestApp.RunUntilScene("KidsMode", 60));
		Assert.Equal("False", PlayerPrefs.GetString("ShowPostOnboarding"));
	}

	[Fact]
	public void EID243PostOnboardingShowsStarterPaywallAndExitGoesHome()
	{
		Open(Flow.None, "A");
		Assert.Equal(ScreenName.EID243PostOnboarding, Screen);
		T.ON_CLICK_POB_243();
		T.ON_CLICK_POB_243_HELP();
		Assert.Equal(ScreenName.EID243PostOnboardingPaywall, Screen);
		Assert.True(Posted("postonboarding_help"));
		EID243_PaywallStarter starter = SubscriptionController.GetInstance().GetComponentInChildren<EID243_PaywallStarter>(true);
		Assert.True(starter.gameObject.activeSelf);
		Assert.Equal(("$4.99/month*", "$3.33/month", "$0.20 per lesson"), (starter.premiumPriceSelected.text, starter.unlimitedPriceSelected.text, starter.premiumPricePerClassSelected.text));
		starter.ON_CLICK_EXIT();
		EID243_WelcomeScreen welcome = SubscriptionController.GetInstance().GetComponentInChildren<EID243_WelcomeScreen>(true);
		// After exit, the welcome screen shows only the starter window of its three.
		Assert.Equal(new[] { true, false, false }, new[] { welcome.starterWindow, welcome.premiumWindow, welcome.unlimitedWindow }.Select(w => w.activeSelf));
		welcome.ON_CLICK_CONTINUE();
		Assert.True(TestApp.RunUntilScene("KidsMode", 60));
		// Unlike the classic flow, leaving this way keeps the pending flag at "True".
		Assert.Equal("True", PlayerPrefs.GetString("ShowPostOnboarding"));
		Assert.False(RalrezoManager.GetInstance().user.Subscribed);
	}
}
