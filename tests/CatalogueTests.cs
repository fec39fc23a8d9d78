using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine.SceneManagement;
using Belsadex.Bravetor.Model;
using UnityEngine;
using Xunit;

public class CatalogueTests
{
	/// <summary>A returning user's start to the educators' home (the kids' one downloads an activity itself): StartupManager loads words and catalogue, cleans old files.</summary>
	static string Boot(string data = null)
	{
		data = data ?? TestApp.NewDataPath();
		TestApp.StartReturningUser(data, false);
		PlayerPrefs.SetString(AppController.KEY_HOME_MODE, AppController.MODE_EDUCATORS);
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene("Home"));
		Engine.RunFrames(5);   // the home's Start
		return data;
	}

	/// <summary>Runs frames, giving the real network a little time each.</summary>
	static bool Until(Func<bool> cond, int frames = 1500) { return Engine.RunUntil(() => { System.Threading.Thread.Sleep(2); return cond(); }, frames); }

	static ActivityInterface Act(string id) { return AppController.GetInstance().GetActivity(id); }

	/// <summary>Runs a test with the server's config edited, then puts the config back.</summary>
	static void WithConfig(Action<JsonObject> edit, Action test)
	{
		if (Host.Server == null) TestApp.Start(null, false);
		JsonObject saved = (JsonObject)Host.Server.Config.DeepClone();
		int version = Host.Server.ContentVersion;
		try { edit(Host.Server.Config); test(); }
		finally { Host.Server.Config = saved; Host.Server.ContentVersion = version; }
	}

	static JsonObject ConfigActivity(JsonObject config, string id) { return config["topics"].AsArray().SelectMany(t => t["categories"].AsArray()).SelectMany(c => c["activities"].AsArray()).Cast<JsonObject>().First(a => (string)a["id"] == id); }

	static string[] Files(string data, string type) { string dir = Path.Combine(data, "Downloads", type); return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0]; }

	/// <summary>Waits until the cache index (written once no download runs) lists these files.</summary>
	static bool Indexed(string data, params string[] names) { string index = Path.Combine(data, "Downloads", "index"); return Until(() => File.Exists(index) && names.All(File.ReadAllText(index).Contains)); }

	static int Requests(string method, string path, int from = 0) { return Host.Server.Requests.Skip(from).Count(r => r.Method == method && r.Path.Contains(path)); }

	static bool Download(ActivityInterface a) { a.Download(); return Until(() => a.downloadStatus != ActivityInterface.DownloadStatus.DOWNLOADING); }

	[Fact]
	public void CatalogueBuildsEveryTypeWithLocksAndNewMarks()
	{
		WithConfig(c =>
		{
			c["experiments"]["ActivityStatus"]["enabled"] = true;
			c["experiments"]["ActivityStatus"]["cohorts"] = new JsonArray(Enumerable.Range('A', 26).Select(x => (JsonNode)((char)x).ToString()).ToArray());
			ConfigActivity(c, "game_mf1")["time_activating"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400;
		}, () =>
		{
			Boot();
			Assert.Equal(new[] { "letters", "home", "family" }, AppController.GetInstance()._topics.Select(t => t.ID));
			Assert.IsType<ActivityWithBundle>(Act("game_bp1"));
			Assert.IsType<ActivityTraceable>(Act("trace_a"));
			Assert.IsType<ActivityVideoRaw>(Act("video_abc"));
			Assert.IsType<ActivityVideoYoutube>(Act("youtube_abc"));
			Assert.IsType<ActivityAudiobook>(Act("book_family"));
			Assert.IsType<ActivityAdditionalMaterial>(Act("printable_a"));
			Assert.IsType<ActivityPlaylist>(Act("playlist_letters"));
			Assert.Equal("apple", Act("game_bp1").words.Single().id);
			// config "locked", then the experiment's lists
			Assert.Equal(ActivityInterface.LockedType.PREMIUM, Act("game_mh2").LockType);
			Assert.Equal(ActivityInterface.LockedType.PREMIUM, Act("game_mh1").LockType);
			Assert.Equal(ActivityInterface.LockedType.INITIAL, Act("game_si2").LockType);
			Assert.True(Act("game_mf1").IsNew());
			Assert.False(Act("game_bp1").IsNew());
			Act("game_mf1").TimesPlayed++;
			Assert.False(Act("game_mf1").IsNew());
		});
	}

	[Fact]
	public void BatchDownloadsIntoCacheThenDeletes()
	{
		string data = Boot();
		int mark = Host.Server.Requests.Count;
		ActivityInterface a = Act("game_bp1");
		Assert.True(Download(a));
		Assert.Equal(ActivityInterface.DownloadStatus.READY, a.downloadStatus);
		Assert.True(a.IsDownloaded());
		Assert.Equal(1f, a.GetProgress());
		Assert.Equal(3, Files(data, "bundle").Length);
		Assert.Contains("bp1_voices.zip", File.ReadAllText(Path.Combine(data, "Downloads", "index")));
		Assert.Equal(1, Requests("GET", "/files/bundle/bp1_sounds.zip", mark));

		// offline with one file gone, the batch ends once, after the files still cached have loaded
		ResourcesMgr.instance.DeleteURL(a.GetBatch().GetRequests()[0]);
		int ends = 0;
		a.OnDownload += () => ends++;
		NetworkMgr.GetInstance().SetInternetConnection(false);
		Engine.RunFrames(2);
		a.Download();
		Assert.Equal(ActivityInterface.DownloadStatus.DOWNLOADING, a.downloadStatus);
		Assert.True(Until(() => a.downloadStatus != ActivityInterface.DownloadStatus.DOWNLOADING, 100));
		Engine.RunFrames(10);
		NetworkMgr.GetInstance().SetInternetConnection(true);
		Assert.Equal(1, ends);
		Assert.Equal(ActivityInterface.DownloadStatus.TO_DOWNLOAD, a.downloadStatus);

		Assert.True(a.CanDelete());
		a.GetBatchAll().Delete();
		Assert.Empty(Files(data, "bundle"));
		Assert.False(a.IsDownloaded());
		Assert.DoesNotContain("bp1_voices.zip", File.ReadAllText(Path.Combine(data, "Downloads", "index")));
	}

	[Fact]
	public void NextStartChecksETagThenRedownloadsWhenItChanges()
	{
		WithConfig(c =>
		{
			c["downloaderMgrConfig"]["maxTimeInCache"] = "0";
			foreach (JsonNode b in ConfigActivity(c, "game_has2")["bundles"].AsArray())
				b["urls"]["android"] = ((string)b["urls"]["android"]).Split('?')[0];
		}, () =>
		{
			string data = Boot();
			int mark = Host.Server.Requests.Count;
			Assert.True(Download(Act("game_has2")));
			string file = Files(data, "bundle").First(f => f.Contains("has2_sounds"));
			byte[] first = File.ReadAllBytes(file);
			Assert.True(Indexed(data, "has2_sounds", "has2_voices"));
			string stray = Path.Combine(data, "Downloads", "bundle", "stray.zip");
			File.WriteAllText(stray, "x");

			// next start, same content: a HEAD check, then the file from disk; a file the index doesn't list is deleted
			Boot(data);
			Assert.False(File.Exists(stray));
			Assert.True(Download(Act("game_has2")));
			Assert.Equal(ActivityInterface.DownloadStatus.READY, Act("game_has2").downloadStatus);
			Assert.Equal(1, Requests("HEAD", "/files/bundle/has2_sounds.zip", mark));
			Assert.Equal(1, Requests("GET", "/files/bundle/has2_sounds.zip", mark));

			// the server's content changes: its ETag differs and the file downloads again
			Host.Server.BumpContentVersion();
			Boot(data);
			Assert.True(Download(Act("game_has2")));
			Assert.Equal(2, Requests("GET", "/files/bundle/has2_sounds.zip", mark));
			Assert.NotEqual(first, File.ReadAllBytes(file));

			// a file served without an ETag fails the check at once: retried, then not downloaded
			Host.Server.SendETag = false;
			try
			{
				Assert.True(Download(Act("game_mf1")));
				Assert.Equal(ActivityInterface.DownloadStatus.TO_DOWNLOAD, Act("game_mf1").downloadStatus);
				Assert.Equal(3 * ((ActivityWithBundle)Act("game_mf1")).Bundles.Count, Requests("GET", "/files/bundle/mf1_", mark));
			}
			finally { Host.Server.SendETag = true; }
		});
	}

	[Fact]
	public void CancelOfflineAndSizeCap()
	{
		string data = Boot();
		ActivityInterface a = Act("game_mf1");
		a.Download();
		a.CancelDownload();
		Engine.RunFrames(20);
		Assert.Equal(ActivityInterface.DownloadStatus.TO_DOWNLOAD, a.downloadStatus);
		Assert.False(a.IsDownloaded());

		// going offline cancels a running batch
		ResourcesMgr.BatchObject batch = Act("game_mf3").GetBatch();
		batch.Load();
		NetworkMgr.GetInstance().SetInternetConnection(false);
		Assert.True(Until(() => batch.IsCanceled(), 50));
		NetworkMgr.GetInstance().SetInternetConnection(true);

		// a cap of about one activity's bundles: the next activity evicts the oldest files
		Assert.True(Download(Act("game_bp1")));
		Assert.True(Indexed(data, "bp1_sounds", "bp1_voices", "bp1_other"));
		long cap = Files(data, "bundle").Sum(f => new FileInfo(f).Length) + 10;
		WithConfig(c => c["downloaderMgrConfig"]["bundle"]["size"] = cap, () =>
		{
			Boot(data);   // saves the config served now; the start after uses it
			Boot(data);
			// a cached file gone from the disk leaves the cache's index too, so the eviction below finds each file it lists
			File.Delete(Files(data, "bundle").First());
			Assert.False(Act("game_bp1").GetBatch().IsDownloadedAndUpdated());
			bool overloaded = false;
			DownloaderMgr.OnCacheOverloaded += () => overloaded = true;
			Assert.True(Download(Act("game_has2")));
			Assert.True(overloaded);
			Assert.False(Act("game_bp1").IsDownloaded());
			Assert.True(Files(data, "bundle").Sum(f => new FileInfo(f).Length) <= cap);
		});
	}

	[Fact]
	public void BundlesLoadFromTheCache()
	{
		Boot();
		ActivityWithBundle a = (ActivityWithBundle)Act("game_bp1");
		Assert.True(Download(a));
		bool? ok = null;
		ResourcesMgr.instance.LoadBundles(a.Bundles, s => ok = s);
		Assert.True(Until(() => ok != null, 100));
		Assert.True(ok);
		Assert.NotNull(ResourcesMgr.instance.GetBundle(Bundle.Type.sounds));
		Assert.NotNull(ResourcesMgr.instance.LoadFromBundle<AudioClip>("Assets/Audio/Sounds/Resources/General/Ting", "aif", Bundle.Type.sounds));
		// a load started while another runs ends once its own bundles are in
		ActivityWithBundle mh1 = (ActivityWithBundle)Act("game_mh1");
		Assert.True(Download(mh1));
		ResourcesMgr.instance.UnloadBundles(a.Bundles);
		bool? mh1Loaded = null;
		ResourcesMgr.instance.LoadBundles(a.Bundles, s => ok = s);
		ResourcesMgr.instance.LoadBundles(mh1.Bundles, s => mh1Loaded = s && ResourcesMgr.instance.LoadFromBundle<AudioClip>("Assets/Audio/Voices/Resources/en/G3/66", "wav", Bundle.Type.voices) != null);
		Assert.True(Until(() => mh1Loaded != null, 100));
		Assert.True(mh1Loaded);
		ResourcesMgr.instance.UnloadBundles(mh1.Bundles);
		ok = null;
		ResourcesMgr.instance.LoadBundles(a.Bundles, s => ok = s);
		Assert.True(Until(() => ok != null, 100));
		// loading the same bundles again (their groups already loaded) still succeeds
		ok = null;
		ResourcesMgr.instance.LoadBundles(a.Bundles, s => ok = s);
		Assert.True(Until(() => ok != null, 100));
		Assert.True(ok);
		ResourcesMgr.instance.UnloadBundles(a.Bundles);
		Assert.False(ResourcesMgr.instance.HasBundle(Bundle.Type.sounds));
	}

	[Fact]
	public void PlaylistLoadingScreenHistoryAndFreePlayLimit()
	{
		string data = Boot();
		IHome home = UIMgr.GetInstance().GetController<IHome>();

		Act("playlist_letters").EnterActivity();
		Assert.Equal(1, Act("playlist_letters").TimesPlayed);
		Assert.True(TestApp.RunUntilScene("VideoRaw", 10));
		Assert.Same(Act("video_abc"), AppController.GetInstance().CurrentActivity);
		Engine.RunFrames(5);
		Assert.True(home.playlistControl.activeSelf && home.playlistSkipButton.interactable);
		home.ON_PLAYLIST_NEXT();   // the bar's skip button: the game, through the loading screen (download, bundles, its scene)
		Assert.True(TestApp.RunUntilScene("LoadingScreen", 10));
		Engine.RunFrames(2);
		Assert.Equal("Pinata", UnityEngine.Object.FindObjectOfType<LoadingScreenComponents>().activityName.text);
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "BP1", 600));
		Assert.True(ResourcesMgr.instance.HasBundle(Bundle.Type.voices));
		Assert.False(home.playlistSkipButton.interactable);   // the last entry
		Engine.RunFrames(400);
		AppController.GetInstance().ExitGame(true);
		Assert.True(TestApp.RunUntilScene("Home", 10));
		Assert.False(ResourcesMgr.instance.HasBundle(Bundle.Type.voices));
		Assert.Null(AppController.GetInstance().CurrentActivity);
		Assert.Equal(1, PlayerPrefs.GetInt("BASIC_MODE_ACTIVITIES_PLAYED"));

		// history: the last played first, capped by the config, saved and read back
		ActivityHistoryMgr history = ActivityHistoryMgr.GetInstance();
		foreach (ActivityInterface x in AppController.GetInstance().GetActivities(true, false, true)) history.Add(x);
		history.Add(Act("game_bp1"));
		Assert.Equal(10, history.GetCount());
		Assert.Same(Act("game_bp1"), history.GetItems()[0]);
		Assert.Contains("game_bp1", PlayerPrefs.GetString(ActivityHistoryMgr.HISTORY_PLAYERPREF_KEY));

		// free play: 3 counted plays a day, then nothing is playable
		Assert.True(home.IsActivityPlayable(Act("game_mh1")));
		BasicModeMgr.GetInstance().AddActivityPlayed(5);   // under limitTime: not counted
		BasicModeMgr.GetInstance().AddActivityPlayed(60);
		BasicModeMgr.GetInstance().AddActivityPlayed(60);
		Assert.False(home.IsActivityPlayable(Act("game_mh1")));
		// next start: the history is read back, and a period past its days resets the count
		PlayerPrefs.SetString("BASIC_MODE_RESETED_AT", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 86400).ToString());
		PlayerPrefs.Save();
		Boot(data);
		Assert.Same(Act("game_bp1"), ActivityHistoryMgr.GetInstance().GetItems()[0]);
		Assert.Equal(10, ActivityHistoryMgr.GetInstance().GetCount());
		Assert.True(BasicModeMgr.GetInstance().CanPlayActivity());
		Assert.Equal(0, PlayerPrefs.GetInt("BASIC_MODE_ACTIVITIES_PLAYED"));
	}

	[Fact]
	public void StopButtonAndAFailedDownloadGoHome()
	{
		WithConfig(c => ConfigActivity(c, "game_mf1")["bundles"][0]["urls"]["android"] = "$DOMAIN/files/missing?$VERSION", () =>
		{
			Boot();
			IHome home = UIMgr.GetInstance().GetController<IHome>();
			Act("playlist_letters").EnterActivity();
			Assert.True(TestApp.RunUntilScene("VideoRaw", 10));
			Engine.RunFrames(5);
			home.ON_PLAYLIST_EXIT();   // the bar's stop button
			Assert.True(TestApp.RunUntilScene("Home", 10));
			Assert.DoesNotContain("LoadingScreen", Host.LoadedScenes);

			// a bundle the server lacks: after the download's 20 s timeout, home
			Act("game_mf1").EnterActivity();
			Assert.True(TestApp.RunUntilScene("LoadingScreen", 10));
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "Home", 900));
			Assert.DoesNotContain("MF1", Host.LoadedScenes);
		});
	}

	[Fact]
	public void NewAppVersionDeletesOldBundles()
	{
		string data = Boot();
		Assert.True(Download(Act("game_bp1")));
		Assert.True(Indexed(data, "bp1_sounds", "bp1_voices", "bp1_other"));
		string version = Engine.Version;
		Engine.Version = "9.9";
		try { Boot(data); } finally { Engine.Version = version; }
		Assert.Empty(Files(data, "bundle"));
		int mark = Host.Server.Requests.Count;
		Assert.True(Download(Act("game_bp1")));
		Assert.Equal(1, Requests("GET", "/files/bundle/bp1_sounds.zip", mark));   // fetched again
	}
}
