using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Unity player's part: starts the server stand-in, points the app's settings at it, and holds the
/// scene and prefab tables that put the app's components in place when the code loads them by name.
/// </summary>
public static class Host
{
	public const string FirstScene = "logoScene";

	// Scene name -> its objects, each "ObjectName: Component, Component" (types of the app, built in order).
	public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
	{
		{ "logoScene", new[] { "RalrezoManager: RalrezoManager, RalrezoIAP", "SplashScreenMgr: SplashScreenMgr", "OfflineModeController: OfflineModeController", "Localization: Localization", "VideoController: VideoController", "SplashVideo: SplashVideo", "StartupManager: StartupManager" } },
		{ "Onboarding", new[] { "OnBoardingUser: Belsadex.Bravetor.OnBoarding.OnBoardingUser", "OnBoardingTriggers: Belsadex.Bravetor.OnBoarding.OnBoardingTriggers", "OnBoardingIntro: Belsadex.Bravetor.OnBoarding.OnBoardingIntro", "OnBoardingParentEducator: Belsadex.Bravetor.OnBoarding.OnBoardingParentEducator", "OnBoardingEducator: Belsadex.Bravetor.OnBoarding.OnBoardingEducator", "OnBoardingEducatorFormulary: Belsadex.Bravetor.OnBoarding.OnBoardingEducatorFormulary", "OnBoardingLevel: Belsadex.Bravetor.OnBoarding.OnBoardingLevel", "OnBoardingAge: Belsadex.Bravetor.OnBoarding.OnBoardingAge", "OnBoardingGender: Belsadex.Bravetor.OnBoarding.OnBoardingGender", "OnBoardingProfileCreated: Belsadex.Bravetor.OnBoarding.OnBoardingProfileCreated", "OnBoardingEmailPassword: Belsadex.Bravetor.OnBoarding.OnBoardingEmailPassword", "OnBoardingForgotPassword: Belsadex.Bravetor.OnBoarding.OnBoardingForgotPassword", "OnBoardingPostOnBoardingMethod: Belsadex.Bravetor.OnBoarding.OnBoardingPostOnBoardingMethod", "OnBoardingPostOnBoardingHelp: Belsadex.Bravetor.OnBoarding.OnBoardingPostOnBoardingHelp", "NameInput: Belsadex.Bravetor.Core.UI.InputField", "Name: OnBoardingName", "EID243PostOnboarding: EID243PostOnboarding", "EID243PostOnboardingHelp: EID243PostOnboardingHelp", "EID243PostOnboardingPaywall: EID243PostOnboardingPaywall", "OnBoardingManager: Belsadex.Bravetor.OnBoarding.OnBoardingManager" } },
		{ "MH1", new[] { "UtilSound: UnityEngine.AudioSource, UtilSound", "GameManager: GameManager", "Game: Belsadex.Bravetor.Lessons.L5.MH1Controller", "Voices: Belsadex.Bravetor.Lessons.L5.MH1Voices", "Marker: Belsadex.Bravetor.Lessons.MarkerManager", "Balloon: Belsadex.Bravetor.Lessons.HintBubble", "Kitchen: Belsadex.Bravetor.Lessons.L21.KitchenController, Belsadex.Bravetor.Lessons.L21.KitchenRepositionScreen", "Interface: Belsadex.Bravetor.Lessons.L21.KitchenInterfaceManager", "Interaction: Belsadex.Bravetor.Lessons.L21.KitchenInteractionManager", "FoodConfig: Belsadex.Bravetor.Lessons.L21.FoodConfig", "Fridge: Belsadex.Bravetor.Lessons.L21.KitchenFridgeManager", "Character: Belsadex.Bravetor.Lessons.L21.KitchenCharacterManager", "Microwave: Belsadex.Bravetor.Lessons.L21.KitchenMicrowaveManager", "MicrowaveListener: Belsadex.Bravetor.Lessons.L21.MicrowaveListener", "Pan: Belsadex.Bravetor.Lessons.L21.KitchenPanManager", "PanListener: Belsadex.Bravetor.Lessons.L21.PanListener" } },
		{ "MH2", new[] { "UtilSound: UnityEngine.AudioSource, UtilSound", "GameManager: GameManager", "Game: Belsadex.Bravetor.Lessons.L8.MH2Controller, Belsadex.Bravetor.Lessons.MH.BedroomInteractionManager", "Marker: Belsadex.Bravetor.Lessons.MarkerManager", "Shelves: Belsadex.Bravetor.Lessons.MH.BedroomShelfManager", "Radio: Belsadex.Bravetor.Lessons.MH.BedroomRadioManager", "Lamp: Belsadex.Bravetor.Lessons.MH.BedroomLampManager", "Blanket: Belsadex.Bravetor.Lessons.MH.BedroomBlanketManager", "Futon: Belsadex.Bravetor.Lessons.MH.BedroomFutonManager" } },
		{ "MF1", new[] { "UtilSound: UnityEngine.AudioSource, UtilSound", "GameManager: GameManager", "Game: Belsadex.Bravetor.Lessons.L18.MF1Controller", "Paint: Belsadex.Bravetor.Lessons.MF.PaintState", "Box: Belsadex.Bravetor.Lessons.L18.OpenBoxState", "Present: Belsadex.Bravetor.Lessons.L18.PresentBox, UnityEngine.BoxCollider2D, UnityEngine.SpriteRenderer, Belsadex.Bravetor.Lessons.BouncingButton, PresentTimeout" } },
		{ "MF3", new[] { "UtilSound: UnityEngine.AudioSource, UtilSound", "GameManager: GameManager", "Drag: Belsadex.Bravetor.Lessons.L20.DragSystem", "Belt: Belsadex.Bravetor.Lessons.L20.ConveyorBelt", "Bobby: Belsadex.Bravetor.Lessons.L20.FollowObjective", "Paint: Belsadex.Bravetor.Lessons.MF.PaintState", "Game: Belsadex.Bravetor.Lessons.L20.MF3Controller" } },
		{ "Laundry", new[] { "Laundry: Belsadex.Bravetor.Lessons.L22.LaundryController", "Interaction: Belsadex.Bravetor.Lessons.L22.LaundryInteractionManager", "Machine: Belsadex.Bravetor.Lessons.L22.LaundryWashingMachineManager", "Rope: Belsadex.Bravetor.Lessons.L22.LaundryPinRopeManager", "MachineListener: Belsadex.Bravetor.Lessons.L22.WashingMachineListener, UnityEngine.BoxCollider2D" } },
		{ "BP1", new[] { "UtilSound: UnityEngine.AudioSource, UtilSound", "GameManager: GameManager", "Marker: Belsadex.Bravetor.Lessons.MarkerManager", "Cowy: Belsadex.Bravetor.Lessons.L1.PinataAnimal", "Billy: Belsadex.Bravetor.Lessons.L1.PinataAnimal", "Lisa: Belsadex.Bravetor.Lessons.L1.PinataAnimal", "Game: Belsadex.Bravetor.Lessons.L1.BP1Controller, Belsadex.Bravetor.Lessons.L1.BreakPinataState, Belsadex.Bravetor.Lessons.L1.EatFoodState, Belsadex.Bravetor.Lessons.L1.PinataMover, Belsadex.Bravetor.Lessons.L1.ElementMover" } },
		{ "HAS2", new[] { "UtilSound: UnityEngine.AudioSource, UtilSound", "GameManager: GameManager", "Game: Belsadex.Bravetor.Lessons.HAS2Controller, Belsadex.Bravetor.Lessons.Context.HAS2Voices" } },
		{ "SI2", new[] { "UtilSound: UnityEngine.AudioSource, UtilSound", "GameManager: GameManager", "Marker: Belsadex.Bravetor.Lessons.MarkerManager", "Lisa: Belsadex.Bravetor.Lessons.L3.Game2Animal", "Billy: Belsadex.Bravetor.Lessons.L3.Game2Animal", "Cowy: Belsadex.Bravetor.Lessons.L3.Game2Animal", "Jai: Belsadex.Bravetor.Lessons.L3.Jai", "Stars: Belsadex.Bravetor.Lessons.SI.StarEffectController", "CameraMovement: Belsadex.Bravetor.Lessons.L3.CameraMovement", "Game: Belsadex.Bravetor.Lessons.L3.SI2Controller, Belsadex.Bravetor.Lessons.L3.RandomAnimalPosition, Belsadex.Bravetor.Lessons.L3.SI2Voices" } },
		{ "KidsMode", new[] { "KidsMode: KidsModeController", "Actions: KidsModeActions", "View: KidsModeView", "Video: KidsVideoController", "Tutorial: KidsModeTutorial", "Animations: KidsModeAnimations", "LeftEye: EyeMovement", "RightEye: EyeMovement", "ChangeScroll: ChangeScrollButtonController", "Scroll: KidsModeScroll", "History: KidsHistoryCarousel", "Activities: KidsActivitiesCarousel", "EID244: ExperimentEID244" } },
		{ "LoadingScreen", new[] { "LoadingScreen: LoadingScreenComponents, LoadingScreenController" } },
		{ "Home", HomeScenes.HomeObjects },
		{ "HomeExperiment", HomeScenes.HomeObjects },
		{ "DiskManagement", HomeScenes.DiskObjects },
		{ "ForParents", ParentsScenes.ForParentsObjects },
		{ "Referral", ParentsScenes.ReferralObjects },
		{ "Cards", new[] { "Cards: CardsController" } },
		{ "StickerFree", new[] { "Components: StickerGameComponents", "Game: StickerFreeGameController" } },
		{ "StickerObjectives", new[] { "Components: StickerGameComponents", "Game: StickerObjectivesGameController" } },
		{ "Audiobook", new[] { "Audiobook: AudiobookController" } },
		{ "VideoRaw", new[] { "Video: VideoController", "Controls: VideoControls", "AutoHide: VideoAutoHide", "Subtitles: VideoSubtitles" } },
		// the YouTube player's scene: its player is a plug-in, src/ holds no component of it
		{ "VideoYoutube", new string[0] },
		{ "Food", new[] { "Food: FoodController" } },
		{ "Traceable", new[] { "Traceable: NewTraceable" } },
		{ "WordTracing", new[] { "Launcher: Belsadex.Bravetor.WordRecognition.WordRecognitionLauncher" } },
	};

	// Resources path -> the app's component types of that prefab; an entry "Child: Type, Type" puts those on a child object of its own.
	public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
	{
		{ "UI/UI - Confirm Screen", new[] { "ConfirmScreen" } },
		{ "Interface/LessonLevel/Learning Gear", new[] { "LessonLevelController" } },
		{ "UI/UI - Text Screen", new[] { "TextScreen" } },
		{ "UI/UI - Wait Screen", new[] { "WaitScreen" } },
		{ "Interface/LoadingScreen/Word", new[] { "LoadingScreenElement" } },
		{ "UI/UI - Parental Control", new[] { "ParentalControl" } },
		{ "Interface/Teaser/UI - Teaser MultiProfile", new[] { "TeaserMgr", "TeaserActions" } },
		{ "Interface/Teaser/UI - Teaser Reports", new[] { "TeaserMgr", "TeaserActions" } },
		{ "Interface/Teaser/UI - Teaser Offline", new[] { "TeaserMgr", "TeaserActions" } },
		{ "UI/UI - Reports", new[] { "ReportsController" } },
		{ "UI/UI - Learning Gears", new[] { "LearningGearController" } },
		{ "UI/UI - Rate Us", new[] { "RateUsController" } },
		{ ParentsScenes.LKLIVE, new[] { "LKLiveTeaserController", "Scheduling: AcuitySchedulingWebview", "Video: VideoController", "TeaserScreen: UnityEngine.RectTransform", "LearnMoreScreen: UnityEngine.RectTransform", "SchedulingScreen: UnityEngine.RectTransform" } },
		{ "Interface/Subscription/Subscription", new[] { "SubscriptionController", "SubscriptionComponents", "SubscriptionPayment", "SubscriptionShare", "GalrotroSubscriptionController", "GalrotroSubscriptionComponents", "PayMain: SubscriptionScreenPayMain", "PayOnBoarding: SubscriptionScreenPayOnBoarding", "Offer: SubscriptionScreenOffer", "Error: SubscriptionScreenError", "Feedback: SubscriptionScreenFeedback", "Thanks: SubscriptionScreenThanks", "Welcome: SubscriptionScreenWelcome", "StripeForm: SubscriptionScreenStripe", "Galrotro: SubscriptionScreenGalrotro", "DifferentPayment: SubscriptionScreenDifferentPayment", "EID243_PaywallStarter: EID243_PaywallStarter", "EID243_Welcome: EID243_WelcomeScreen" } },
		{ "UI/UI - Manage Subscription", new[] { "Belsadex.Bravetor.UI.ManageSubscription.ManageSubscriptionController", "Basic: Belsadex.Bravetor.UI.ManageSubscription.MySubscriptionBasic", "Trial: Belsadex.Bravetor.UI.ManageSubscription.MySubscriptionTrial", "Premium: Belsadex.Bravetor.UI.ManageSubscription.MySubscriptionPremium", "TrialDetails: Belsadex.Bravetor.UI.ManageSubscription.MySubscriptionTrialDetails", "PremiumDetails: Belsadex.Bravetor.UI.ManageSubscription.MySubscriptionPremiumDetails", "Questionary: MSScreenQuestionary", "NotAllFeatures: MSScreenNotAllFeatures", "PreferFree: MSScreenPreferFree", "TechnicalProblem: MSScreenTechnicalProblem", "SaveMoney: MSScreenSaveMoney", "NotEngaged: MSScreenNotEngaged", "Other: MSScreenOther", "StepsGoogle: MSScreenStepsGoogle", "StepsApple: MSScreenStepsApple", "StepsAmazon: MSScreenStepsAmazon", "SuccessPremium: MSScreenCancellationSuccessPremium", "SuccessTrial: MSScreenCancellationSuccessTrial", "SuccessStripe: MSScreenCancellationSuccessStripe" } },
		{ "Games/Card", new[] { "CardBehaviour" } },
		{ "Interface/KidsMode/Activities/Activity", new[] { "KidsActivityController", "KidsActivityActions", "LazyloadingComponent", "UnityEngine.UI.Image" } },
		{ "UI/UI - Notification", new[] { "NotificationController", "NotificationActions", "NotificationComponents" } },
		{ "UI/UI - Offline Popup", new[] { "OfflinePopupController" } },
		{ "UI/UI - New Content", new[] { "NewContentController", "UnityEngine.Canvas", "Star: NewContentStar, UnityEngine.UI.Image, UnityEngine.Rigidbody2D, UnityEngine.Animator", "Activity: NewContentActivity, UnityEngine.UI.Image, UnityEngine.Rigidbody2D, LazyloadingComponent" } },
		{ "Games/Sticker", new[] { "StickerData", "StickerBehaviour" } },
		{ "Games/Money", new[] { "CashBehaviour", "UnityEngine.Canvas", "UnityEngine.UI.Image" } },
		{ "Interface/MinigameTest/UI - Minigame Test Puzzle", new[] { "PuzzleTest", "UnityEngine.Canvas", "UnityEngine.RectTransform", "Piece0: UnityEngine.UI.Image, UnityEngine.CanvasGroup, UnityEngine.UI.Button", "Piece1: UnityEngine.UI.Image, UnityEngine.CanvasGroup, UnityEngine.UI.Button", "Piece2: UnityEngine.UI.Image, UnityEngine.CanvasGroup, UnityEngine.UI.Button", "Piece3: UnityEngine.UI.Image, UnityEngine.CanvasGroup, UnityEngine.UI.Button" } },
		{ "Animations/Cowy/Cowy", new[] { "FTRuntime.SwfClipController" } },
		{ "Animations/Elliot/Elliot", new[] { "FTRuntime.SwfClipController" } },
		// the tracing screen's recognition prefab and letter a's prefab (its letter.asset in bundle "a" points at it)
		{ "Letters/Recognition", new[] { "LetterRecognitionController" } },
		{ "Letters/a", new[] { "LetterRecognitionData", "LetterAudio", "Segment: UnityEngine.MeshRenderer", "Anim: FTRuntime.SwfClipController, FTRuntime.SwfClip, LetterAnimationController" } },
		// word tracing's letter t: its animation (bundle "letter_t" holds it as Letters/t/animation.prefab)
		{ "Letters/t/animation", new[] { "Belsadex.Bravetor.WordRecognition.WordRecognitionAnimatorController", "Gaf: GAF.Core.GAFBakedAnimator, UnityEngine.Animator, Belsadex.Bravetor.WordRecognition.WordRecognitionGaf" } },
		{ "Interface/Home/TopicContent/TopicContent", new[] { "TopicContentController", "TopicContentComponents", "LazyloadingComponent", "UnityEngine.RectTransform" } },
		{ "Interface/Home/Categories/Category", new[] { "CategoryItemController", "LazyloadingComponent", "UnityEngine.RectTransform" } },
		{ "Interface/Home/Activities/Activity", new[] { "ActivityItemController", "ActivityItemComponents", "ActivityItemActions", "LazyloadingComponent", "UnityEngine.RectTransform" } },
		// bundle "other" (the stand-in AssetBundle builds a GameObject entry named like a key here from it)
		{ "Billy", new[] { "UnityEngine.Animator" } }, { "Cowy", new[] { "UnityEngine.Animator" } }, { "Elliot", new[] { "UnityEngine.Animator" } }, { "Lisa", new[] { "UnityEngine.Animator" } },
		{ "ball", new[] { "Belsadex.Bravetor.Lessons.L3.Toy", "UnityEngine.Rigidbody2D", "UnityEngine.BoxCollider2D", "UnityEngine.SpriteRenderer", "UnityEngine.Animator", "Belsadex.Bravetor.Lessons.EnhacementBouncing" } },
		{ "bike", new[] { "Belsadex.Bravetor.Lessons.L3.Toy", "UnityEngine.Rigidbody2D", "UnityEngine.BoxCollider2D", "UnityEngine.SpriteRenderer", "UnityEngine.Animator", "Belsadex.Bravetor.Lessons.EnhacementBouncing" } },
		{ "doll", new[] { "Belsadex.Bravetor.Lessons.L3.Toy", "UnityEngine.Rigidbody2D", "UnityEngine.BoxCollider2D", "UnityEngine.SpriteRenderer", "UnityEngine.Animator", "Belsadex.Bravetor.Lessons.EnhacementBouncing" } },
		{ "teddy", new[] { "Belsadex.Bravetor.Lessons.L3.Toy", "UnityEngine.Rigidbody2D", "UnityEngine.BoxCollider2D", "UnityEngine.SpriteRenderer", "UnityEngine.Animator", "Belsadex.Bravetor.Lessons.EnhacementBouncing" } },
		{ "train", new[] { "Belsadex.Bravetor.Lessons.L3.Toy", "UnityEngine.Rigidbody2D", "UnityEngine.BoxCollider2D", "UnityEngine.SpriteRenderer", "UnityEngine.Animator", "Belsadex.Bravetor.Lessons.EnhacementBouncing" } },
	};

	// Scene name -> a setup run once its objects are built, before their Awake (tags, lists, children the table can't say).
	public static readonly Dictionary<string, Action> SceneSetups = new Dictionary<string, Action>
	{
		{ "logoScene", () => { SplashVideo splash = UnityEngine.Object.FindObjectOfType<SplashVideo>(); splash.videoPath_169 = splash.videoPath_43 = "intro.mp4";
			// the update and Play-services screens start hidden; the start shows one when it needs it
			StartupManager startup = UnityEngine.Object.FindObjectOfType<StartupManager>(); startup.downloadVersionCanvas.SetActive(false); startup.googleServicesErrorCanvas.SetActive(false); } },
		{ "BP1", LessonScenes.BP1 },
		{ "KidsMode", KidsScenes.KidsMode },
		{ "HAS2", LessonScenes.HAS2 },
		{ "SI2", LessonScenes.SI2 },
		{ "Home", HomeScenes.Home },
		{ "HomeExperiment", HomeScenes.Home },
		{ "DiskManagement", HomeScenes.DiskManagement },
		{ "ForParents", ParentsScenes.ForParents },
		{ "Referral", ParentsScenes.Referral },
		{ "Cards", GameScenes.Cards },
		{ "StickerFree", GameScenes.StickerFree },
		{ "StickerObjectives", GameScenes.StickerObjectives },
		{ "Food", GameScenes.Food },
		{ "VideoRaw", GameScenes.VideoRaw },
		{ "LoadingScreen", () => { LoadingScreenComponents c = UnityEngine.Object.FindObjectOfType<LoadingScreenComponents>(); c.animationPieces = Enumerable.Range(0, 3).Select(i => new GameObject("Piece" + i, typeof(UnityEngine.UI.Image))).ToArray(); foreach (GameObject p in c.animationPieces) p.transform.SetParent(c.animation.transform, false); c.levelBackground = new GameObject("levelBackground", typeof(SVGImporter.SVGImage)).GetComponent<SVGImporter.SVGImage>(); } },
	};

	// Resources path -> a setup run on the prefab's template once its "Child: Type" entries are built (arrays and values the prefab file holds).
	public static readonly Dictionary<string, Action<string>> PrefabSetups = new Dictionary<string, Action<string>>
	{
		// the Galrotro screen's two options: a price, a total, a trial mark and a button text each
		{ "Interface/Subscription/Subscription", path => { StripeForm(path); GalrotroSubscriptionComponents c = Resources.Load<GalrotroSubscriptionComponents>(path); c.prices = Children<UnityEngine.UI.Text>(path, "Price", 2); c.time_totals = Children<UnityEngine.UI.Text>(path, "TimeTotal", 2); c.trials = Children<UnityEngine.UI.Text>(path, "Trial", 2); c.buttonTexts = Children<UnityEngine.UI.Text>(path, "ButtonText", 2);
			// the EID243 welcome's three windows start hidden; its Show switches one on
			EID243_WelcomeScreen w = Resources.Load<EID243_WelcomeScreen>(path + "/EID243_Welcome"); foreach (GameObject g in new[] { w.starterWindow, w.premiumWindow, w.unlimitedWindow }) g.SetActive(false); } },
		// the star and activity icons are prefabs of their own, not children of the popup (a copy would hold an active icon never set up)
		{ "UI/UI - New Content", path => { foreach (string c in new[] { "Star", "Activity" }) Resources.Load<GameObject>(path + "/" + c).transform.SetParent(null, false); } },
		{ "Interface/MinigameTest/UI - Minigame Test Puzzle", path => { PuzzleTest t = Resources.Load<PuzzleTest>(path); t.pieces = t.GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => new PuzzleTest.Piece { button = b, image = b.GetComponent<UnityEngine.UI.Image>(), canvasGroup = b.GetComponent<CanvasGroup>() }).ToArray(); t.animalsAvailable = MinigameTest.Animal.Cowy | MinigameTest.Animal.Elliot; } },
	};

	public static BackendServer Server;
	public static readonly List<string> LoadedScenes = new List<string>();

	/// <summary>Starts the server stand-in (once a process) and a fresh engine whose persistent data lives in dataPath.</summary>
	public static BackendServer Start(string dataPath, bool loadFirstScene = true)
	{
		if (Server == null) Server = BackendServer.Start();
		Engine.Reset();
		// The SDK stand-ins' static state (store listeners and answers, Facebook's init) lives as long as a process: a new launch starts without it.
		Prime31.GoogleIAB.StandIn_Reset(); com.amazon.device.iap.cpt.AmazonIapV2Impl.StandIn_Reset(); Facebook.Unity.FB.StandIn_Reset();
		es.belsadex.stripewrapper.StripeWrapper.StandIn_Reset();
		ResetApp();
		Config.RalrezoApiDomain = Server.Domain;
		Directory.CreateDirectory(dataPath);
		Engine.PersistentDataPath = dataPath;
		Engine.Platform = RuntimePlatform.Android;
		Config.platform = Config.Platform.Google;
		Engine.Prefabs = Prefabs.ToDictionary(p => p.Key, p => p.Value.Where(e => !e.Contains(':')).Select(FindType).Where(t => t != null).ToArray());
		foreach (KeyValuePair<string, string[]> p in Prefabs.Where(p => p.Value.Any(e => e.Contains(':')))) AddPrefabChildren(p.Key, p.Value.Where(e => e.Contains(':')));
		Engine.SceneBuilder = BuildScene;
		LoadedScenes.Clear();
		SceneManager.sceneLoaded += (scene, mode) => { LoadedScenes.Add(scene.name); Console.WriteLine("scene loaded: " + scene.name); };
		if (loadFirstScene) SceneManager.LoadScene(FirstScene);
		return Server;
	}

	/// <summary>
	/// A returning user's launch: a user with a child and an open session on the server stand-in, its session cookie saved
	/// in dataPath as the app saves it (RalrezoAPI: name, value, path, domain lines), then the start (to the home scene).
	/// </summary>
	public static ServerUser StartReturningUser(string dataPath, bool loadFirstScene = true)
	{
		if (Server == null) Server = BackendServer.Start();
		ServerUser user = Server.AddUser("parent" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com", "secret");
		Server.AddChild(user, "Kid", 4, 1);
		Directory.CreateDirectory(dataPath);
		File.WriteAllText(Path.Combine(dataPath, "cookie"), BackendServer.SESSION_COOKIE + "\n" + Server.OpenSession(user) + "\n/\n127.0.0.1\n");
		Start(dataPath, loadFirstScene);
		return user;
	}

	/// <summary>A new launch of the app in this process: its static state goes back to how a fresh start finds it.</summary>
	static void ResetApp()
	{
		// Config first, so that the initializers that build URLs from its domain see the server's.
		List<Type> types = typeof(Config).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition).OrderBy(t => t == typeof(Config) ? 0 : 1).ToList();
		foreach (Type t in types)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		foreach (Type t in types)
		{
			if (t.TypeInitializer != null) RunTypeInitializer(t);
			if (t == typeof(Config)) Config.RalrezoApiDomain = Server.Domain;
		}
	}

	// TypeInitializer.Invoke does not run a static constructor twice; a call to it from IL does.
	static void RunTypeInitializer(Type t)
	{
		System.Reflection.Emit.DynamicMethod dm = new System.Reflection.Emit.DynamicMethod("cctor_" + t.Name, null, Type.EmptyTypes, t.Module, true);
		System.Reflection.Emit.ILGenerator il = dm.GetILGenerator();
		il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
		il.Emit(System.Reflection.Emit.OpCodes.Ret);
		((Action)dm.CreateDelegate(typeof(Action)))();
	}

	public static bool BuildScene(string name)
	{
		string[] objects;
		if (!Scenes.TryGetValue(name, out objects)) return false;
		foreach (string entry in objects)
		{
			string[] parts = entry.Split(':');
			Component first = null;
			foreach (Type t in parts[1].Split(',').Select(s => FindType(s.Trim())).Where(t => t != null))
			{
				if (first == null) first = Engine.Build(t, parts[0]);
				else Engine.Build(t, null, first.gameObject);
			}
		}
		Action setup;
		if (SceneSetups.TryGetValue(name, out setup)) setup();
		return true;
	}

	/// <summary>
	/// Builds each "Child: Type, Type" entry of a prefab as a template of its own (path/Child) under the prefab's template;
	/// then each still null field of an app component type gets the one in the prefab, and each still empty list field of the
	/// prefab's root components gets the children's components of its element type; last its PrefabSetups entry runs.
	/// </summary>
	static void AddPrefabChildren(string path, IEnumerable<string> children)
	{
		GameObject root = Resources.Load<GameObject>(path);
		foreach (string[] parts in children.Select(e => e.Split(':')))
		{
			Prefab(path + "/" + parts[0].Trim(), parts[1].Split(',').Select(s => FindType(s.Trim())).Where(t => t != null).ToArray()).transform.SetParent(root.transform, false);
		}
		foreach (Component c in root.GetComponentsInChildren<Component>(true))
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (f.GetValue(c) == null && typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(Config).Assembly) f.SetValue(c, root.GetComponentInChildren(f.FieldType, true));
				else if (c.gameObject == root && f.GetValue(c) is System.Collections.IList list && list.Count == 0 && f.FieldType.IsGenericType && typeof(Component).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					foreach (Component child in root.GetComponentsInChildren(f.FieldType.GetGenericArguments()[0], true)) if (child.gameObject != root) list.Add(child);
		Action<string> setup;
		if (PrefabSetups.TryGetValue(path, out setup)) setup(path);
	}

	// the Stripe card form of the prefab at path: an input field for each card value, and its error popup (holding the error text) hidden until the form shows it
	static void StripeForm(string path)
	{
		SubscriptionScreenStripe form = Resources.Load<GameObject>(path + "/StripeForm").GetComponent<SubscriptionScreenStripe>();
		Belsadex.Bravetor.Core.UI.InputField[] fields = Children<Belsadex.Bravetor.Core.UI.InputField>(path + "/StripeForm", "cardNumber", "month", "year", "cvc");
		form.cardNumber = fields[0]; form.month = fields[1]; form.year = fields[2]; form.cvc = fields[3];
		form.errorPopupText.transform.SetParent(form.errorPopup.transform, false);
		form.errorPopup.SetActive(false);
	}

	// n template children name0..name(n-1) of the prefab at path, each with a T, as its "Child: T" entries would be.
	static T[] Children<T>(string path, string name, int n) where T : Component { return Children<T>(path, Enumerable.Range(0, n).Select(i => name + i).ToArray()); }

	// template children of the prefab at path, one a name, each with a T.
	static T[] Children<T>(string path, params string[] names) where T : Component
	{
		return names.Select(n => { GameObject go = Prefab(path + "/" + n, typeof(T)); go.transform.SetParent(Resources.Load<GameObject>(path).transform, false); return go.GetComponent<T>(); }).ToArray();
	}

	/// <summary>A prefab (a template, never in the world) holding the given components.</summary>
	internal static GameObject Prefab(string path, params Type[] types)
	{
		Engine.Prefabs[path] = types;
		return Resources.Load<GameObject>(path);
	}

	static Type FindType(string name)
	{
		Type t = typeof(Config).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name) ?? typeof(FTRuntime.SwfClip).Assembly.GetType(name);
		if (t == null) Console.WriteLine("host: no type " + name + " in the build");
		return t;
	}
}
