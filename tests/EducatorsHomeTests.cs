/*
 * These tests start a returning user with the educators' home mode saved in player prefs, load the
 * first scene, and wait until the home controller exists and shows a current topic. Each test then
 * drives the home through its controller's actions, scroll handlers, tiles and the parental gate.
 * It checks the resulting UI state, player prefs, loaded scenes, opened URLs and the events
 * recorded by the host server. `Until` waits on conditions that need wall-clock time as well as
 * frames, such as downloads and scene loads.
 */
using System;
using System.Linq;
using ServerStandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class EducatorsHomeTests
{
	/// <summary>A returning user whose saved home mode is the educators' (as AppController.SwitchHomeMode saves it) starts into "Home".</summary>
	static EducatorsModeController StartHome(string data = null, params string[] prefs) { return StartHome("Home", "", data, prefs); }

	/// <summary>The same start for a user of the given cohort (kept on the server), into the given home scene.</summary>
	static EducatorsModeController StartHome(string scene, string cohort, string data, string[] prefs)
	{
		ServerUser user = TestApp.StartReturningUser(data, false);
		// The cohort is written under a lock on the server's user list before the first scene
		// loads, so the start already sees it; the test with cohort "G" lands in the experiment
		// scene.
		lock (Host.Server.Users) user.Cohort = cohort;
		PlayerPrefs.SetString(AppController.KEY_HOME_MODE, AppController.MODE_EDUCATORS);
		// The prefs are flat key/value pairs: ("LAST_TOPIC", "family") sets one key, and a
		// trailing key with no value is skipped because i + 1 must stay below the length.
		for (int i = 0; i + 1 < prefs.Length; i += 2) PlayerPrefs.SetString(prefs[i], prefs[i + 1]);
		// The prefs are saved before the scene load so that the app's start reads the saved mode
		// and the restore keys.
		PlayerPrefs.Save();
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene(scene));
		EducatorsModeController home = null;
		// The controller is assigned inside the condition, so when the wait succeeds `home`
		// already holds an instance whose current topic is set, found within 600 frames.
		Assert.True(Engine.RunUntil(() => (home = UIMgr.GetInstance().GetController<EducatorsModeController>()) != null && home.GetCurrentTopicItem() != null, 600));
		Frames(120);
		return home;
	}

	/// <summary>
	/// The condition is never true, so this just runs n frames, and the false result is ignored.
	/// </summary>
	static void Frames(int n) { Engine.RunUntil(() => false, n); }

	/// <summary>
	/// Each check sleeps 2 ms, so the default 1500-frame wait also spans at least about 3 seconds
	/// of real time.
	/// </summary>
	static bool Until(Func<bool> cond, int frames = 1500) { return Engine.RunUntil(() => { System.Threading.Thread.Sleep(2); return cond(); }, frames); }

	/// <summary>
	/// This returns null when the home has no tile object for the id.
	/// </summary>
	static ActivityItemController Tile(EducatorsModeController home, string id) { GameObject go = home.GetActivityItem(id); return go == null ? null : go.GetComponent<ActivityItemController>(); }

	/// <summary>
	/// Events are matched as text on their JSON name field: "topic_select" matches only events
	/// containing "name":"topic_select".
	/// </summary>
	static int EventCount(string name) { return Host.Server.Events.Count(e => e.Contains("\"name\":\"" + name + "\"")); }

	/// <summary>Answers the parental gate's question on its number buttons, as a grown-up would.</summary>
	static void PassGate()
	{
		ParentalControl gate = UnityEngine.Object.FindObjectOfType<ParentalControl>();
		// Only non-empty tokens made entirely of digits are kept, and the Length check drops empty
		// tokens, since All is true on them; a question reading "3 x 4" yields [3, 4].
		int[] n = gate.question.text.Split(' ').Where(s => s.All(char.IsDigit) && s.Length > 0).Select(int.Parse).ToArray();
		// The product is typed one digit at a time: 12 clicks 1, then 2.
		foreach (char d in (n[0] * n[1]).ToString()) gate.ON_CLICK_NUMBER(d - '0');
	}

	[Fact]
	public void HomeSetupDrawsTopicsAndGridAndRestoresTheLastTopicAndActivity()
	{
		EducatorsModeController home = StartHome();
		// The topics appear in catalogue order, and the first one, "letters", is current on a
		// plain start.
		Assert.Equal(new[] { "letters", "home", "family" }, home.topicItems.Select(t => t.topic.ID));
		Assert.Equal("letters", home.GetCurrentTopicItem().topic.ID);
		ActivityItemController tile = Tile(home, "game_bp1");
		Assert.Equal(1f, tile.components.canvasGroup.alpha);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<CategoryItemController>(), c => c.category != null && c.category.ID == "letters_games");

		home = StartHome(null, "LAST_TOPIC", "family");
		Assert.Equal("family", home.GetCurrentTopicItem().topic.ID);
		// A saved last activity selects the topic that holds it, here "home" for game_mh1, without
		// a saved topic.
		home = StartHome(null, "LAST_ACTIVITY", "game_mh1");
		Assert.Equal("home", home.GetCurrentTopicItem().topic.ID);
		Assert.NotNull(Tile(home, "game_mh1"));
	}

	[Fact]
	public void ScrollAtRightCohortStartsIntoTheExperimentHome()
	{
		EducatorsModeController home = StartHome(AppController.EDUCATORS_HOME_SCENE_EXPERIMENT, "G", null, new string[0]);
		Assert.True(ExperimentMgr.GetInstance().inExperiment(AppController.EXPERIMENT_SCROLL_AT_RIGHT));
		Assert.Equal(new[] { "letters", "home", "family" }, home.topicItems.Select(t => t.topic.ID));
		Assert.Equal(1f, Tile(home, "game_bp1").components.canvasGroup.alpha);
	}

	[Fact]
	public void TopicChangesByGridScrollTopicBarAndDeepLink()
	{
		EducatorsModeController home = StartHome();
		int before = EventCount("topic_select");
		EducatorsModeScroll scroll = home.components.contentScroll.scroll;
		// A 600-unit upward delta moves the grid far enough that the current topic changes while
		// the drag is still held.
		PointerEventData drag = new PointerEventData(EventSystem.current) { delta = new Vector2(0f, 600f) };
		scroll.OnBeginDrag(drag);
		scroll.OnDrag(drag);
		Assert.Equal("home", home.GetCurrentTopicItem().topic.ID);
		scroll.OnEndDrag(drag);
		// The test waits for the scroll to stop and for a new topic_select event. After 30 more
		// frames, exactly one new event must exist, so settling posts the event only once.
		Assert.True(Until(() => scroll.GetVelocity() == 0f && EventCount("topic_select") > before));
		Frames(30);
		Assert.Equal(before + 1, EventCount("topic_select"));
		Assert.Contains(Host.Server.Events, e => e.Contains("topic_select") && e.Contains(home.GetCurrentTopicItem().topic.ID));

		// Setting the topic bar to vertical position 0, its bottom, selects the last topic,
		// "family", which is also saved as LAST_TOPIC.
		home.components.topicScrollSnap.GetScroll().verticalNormalizedPosition = 0f;
		Frames(5);
		Assert.Equal("family", home.GetCurrentTopicItem().topic.ID);
		Assert.Equal("family", PlayerPrefs.GetString("LAST_TOPIC"));

		DeepLinkMgr.GetInstance().SetDeeplink("app://open?action=select_topic&topic_id=letters");
		// A pause followed by a resume makes the app handle the pending deep link; afterwards the
		// link is consumed and its topic is selected.
		Engine.Pause(true);
		Engine.Pause(false);
		Frames(5);
		Assert.Equal("letters", home.GetCurrentTopicItem().topic.ID);
		Assert.False(DeepLinkMgr.GetInstance().HasDeeplink());
	}

	[Fact]
	public void TileRunsOrOpensThePaywallAndOpensPrintablesBehindTheGate()
	{
		EducatorsModeController home = StartHome();
		// After three 60-second plays are recorded, the locked tile opens the premium popup
		// instead of loading the game.
		for (int i = 0; i < 3; i++) BasicModeMgr.GetInstance().AddActivityPlayed(60f);
		Tile(home, "game_si2").actions.ON_ACTIVITY_CLICK();
		Assert.True(SubscriptionController.GetInstance().components.canvas.enabled);
		Assert.Equal(UIPopupName.Premium, UIMgr.GetInstance().CurrentPopup);
		Assert.DoesNotContain("LoadingScreen", Host.LoadedScenes);

		// A fresh start brings a clean play count, so the gated printable opens its PDF and the
		// same tile starts loading its game.
		home = StartHome();
		Tile(home, "printable_a").actions.ON_ACTIVITY_CLICK();
		PassGate();
		Assert.Contains(Engine.OpenedUrls, u => u.EndsWith("/printables/a.pdf"));
		Tile(home, "game_si2").actions.ON_ACTIVITY_CLICK();
		Assert.True(Until(() => Host.LoadedScenes.Contains("LoadingScreen") || Host.LoadedScenes.Contains("SI2")));
	}

	[Fact]
	public void FavouritesAreAddedShownRemovedAndKeptAcrossStarts()
	{
		// Both starts share one data path, so the favourite added in the first start must still be
		// there in the second.
		string data = TestApp.NewDataPath();
		EducatorsModeController home = StartHome(data);
		Tile(home, "game_bp1").actions.ON_FAVORITE_CLICK();
		// Favourites are stored as ids, each followed by "|", so removing the only one leaves an
		// empty string.
		Assert.Equal("game_bp1|", PlayerPrefs.GetString("FAVORITES_LIST"));
		Assert.True(Tile(home, "game_bp1").components.favoriteFullIcon.gameObject.activeSelf);
		home.actions.OnClickFavorites();
		Assert.True(home.components.favoritesNode.activeSelf);
		Assert.False(home.components.contentNode.activeSelf);
		Assert.False(home.components.favoritesEmptyIcon.activeSelf);
		Assert.Contains(home.components.favoritesScroll.favActivitiesContainer.GetComponentsInChildren<ActivityItemController>(), t => t.activity != null && t.activity.ID == "game_bp1");
		home.actions.OnCloseFavorites();
		Assert.True(home.components.contentNode.activeSelf);

		home = StartHome(data);
		Assert.True(home.IsFavorite("game_bp1"));
		Tile(home, "game_bp1").actions.ON_FAVORITE_CLICK();
		Assert.Equal("", PlayerPrefs.GetString("FAVORITES_LIST"));
		Assert.DoesNotContain(home.components.favoritesScroll.favActivitiesContainer.GetComponentsInChildren<ActivityItemController>(), t => t.activity != null);
	}

	[Fact]
	public void HomeButtonsSwitchToKidsOpenParentsBehindTheGateAndShowLkLive()
	{
		EducatorsModeController home = StartHome();
		Assert.True(home.components.lkLiveButton.activeSelf);
		home.actions.OnClickForParents();
		// The parents' scene loads only after the gate is answered.
		Assert.DoesNotContain("ForParents", Host.LoadedScenes);
		PassGate();
		Assert.True(Until(() => Host.LoadedScenes.Contains("ForParents"), 100));
		home.actions.OnClickKidsMode();
		Assert.True(TestApp.RunUntilScene("KidsMode"));
		Assert.Equal(AppController.MODE_KIDS, PlayerPrefs.GetString(AppController.KEY_HOME_MODE));
	}

	[Fact]
	public void StorageManagerListsDownloadsAndDeletesThem()
	{
		EducatorsModeController home = StartHome();
		ActivityInterface bp1 = Tile(home, "game_bp1").activity, si2 = Tile(home, "game_si2").activity;
		Tile(home, "game_bp1").actions.ON_DOWNLOAD_CLICK();
		Tile(home, "game_si2").actions.ON_DOWNLOAD_CLICK();
		// Both downloads must finish before the storage manager opens, so that it lists both
		// activities.
		Assert.True(Until(() => bp1.IsDownloaded(false) && si2.IsDownloaded(false)));
		home.actions.OnClickDownloaderMgr();
		DiskMgrController disk = null;
		Assert.True(Until(() => (disk = UnityEngine.Object.FindObjectOfType<DiskMgrController>()) != null, 100));
		Frames(5);
		Func<string[]> listed = () => UnityEngine.Object.FindObjectsOfType<DiskItemController>().Select(i => i.activity.ID).ToArray();
		Assert.Contains("game_bp1", listed());
		Assert.Contains("game_si2", listed());
		DiskItemController item = UnityEngine.Object.FindObjectsOfType<DiskItemController>().First(i => i.activity.ID == "game_bp1");
		Assert.EndsWith(" MB", item.components.fileSizeText.text);

		item.actions.DELETE_ITEM();
		Assert.True(disk.components.dialog.caseDeleteItem.activeSelf);
		// Deleting one item first shows a confirmation case in the dialog; passing true confirms
		// it, and only game_bp1 leaves the list.
		disk.actions.CLOSE_DIALOG(true);
		Frames(60);
		Assert.False(bp1.IsDownloaded(false));
		Assert.DoesNotContain("game_bp1", listed());
		Assert.Contains("game_si2", listed());

		disk.actions.DELETE_ALL_CONTENT();
		disk.actions.CLOSE_DIALOG(true);
		Frames(90);
		Assert.False(si2.IsDownloaded(false));
		Assert.True(disk.components.noItems.activeSelf);
		disk.actions.GO_BACK();
		Frames(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType<DiskMgrController>());
	}

	[Fact]
	public void LazyImagesLoadWhenVisibleAndAreFreedAboveTheCap()
	{
		EducatorsModeController home = StartHome();
		ActivityItemController tile = Tile(home, "game_bp1");
		Assert.True(Until(() => tile.components.icon.sprite != null));
		TopicItemController topic = home.topicItems[1];
		Assert.True(Until(() => topic.icon.sprite != null));
		// A memory cap of 0 makes any image that goes invisible be freed at once, while the
		// visible tile keeps its sprite.
		LazyloadingMgr.instance.maxMemorySize = 0f;
		topic.OnInvisible();
		Assert.Null(topic.icon.sprite);
		Assert.NotNull(tile.components.icon.sprite);
	}
}
