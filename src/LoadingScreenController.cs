/*
 * Shows a loading screen while the current activity's bundles download and load, then activates
 * the activity's scene. Start blocks input and begins the download through LoadMinigame, and if an
 * ActivityWithBundle was found it fills the screen with music, a level badge, localized words and
 * the topic icon. WaitForDownload polls the download batch and hands the bundles to ResourcesMgr,
 * whose callback OnCompleteBundlesLoad starts PlayLoadedScene, which holds scene activation back
 * until at least two seconds have passed. A failure along this chain calls ExitGame. Image
 * downloads finish asynchronously and are ignored once the object is destroyed.
 */
using DG.Tweening;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour
{
	/// <summary>
	/// Static reference set by SetInstance in Start, only after the activity check passes.
	/// </summary>
	public static LoadingScreenController instance;

	[HideInInspector]
	public LoadingScreenComponents components;

	public float wordVoiceDelay = 0.5f;

	private ActivityWithBundle currentActivity;

	private List<DownloadableObject> voices = new List<DownloadableObject>();

	public bool lessonLoadCompleted;

	private AsyncOperation sceneLoadOperation;

	/// <summary>
	/// Set in OnDestroy so download callbacks arriving after teardown leave the components
	/// untouched.
	/// </summary>
	private bool m_destroyed;

	/// <summary>
	/// Seconds accumulated by Update since the first frame; PlayLoadedScene compares it against two
	/// seconds.
	/// </summary>
	private float timePassed;

	private Color pieceColor = Color.white;

	private float animationDuration = 2f;

	private float animationDelay = 0.156f;

	/// <summary>
	/// LoadMinigame runs before the null check because it sets currentActivity; when that failed it
	/// has already exited the game, so the visual setup is skipped.
	/// </summary>
	private void Start()
	{
		this.components = base.GetComponent<LoadingScreenComponents>();
		AppController.GetInstance().HideHomeMode();
		AppController.SetInputBlocked(true);
		UIMgr.GetInstance().GetController<IHome>().ShowButtonAnimation(0f, 0f);
		LoadMinigame();
		if (this.currentActivity == null)
		{
			return;
		}
		ResetAnimation();
		base.StartCoroutine(Animation());
		SetInstance();
		StopAudio();
		SetAudio();
		SetLevel();
		SetWords();
		SetActivityGraphics();
	}

	private void Update()
	{
		this.timePassed += Time.deltaTime;
	}

	private void OnDestroy()
	{
		this.m_destroyed = true;
	}

	/// <summary>
	/// Every piece starts transparent and at zero scale, so nothing shows before Animation's first
	/// tweens.
	/// </summary>
	private void ResetAnimation()
	{
		for (int i = 0; i < this.components.animationPieces.Length; i++)
		{
			this.components.animationPieces[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			this.components.animationPieces[i].transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Each pass starts a 2-second fade-and-shrink on every piece from full opacity and scale,
	/// staggering starts by animationDelay, then launches a new pass, so it repeats until the
	/// object is destroyed. With five pieces, for example, a pass lasts about 0.78 s, so tweens
	/// from consecutive passes overlap.
	/// </summary>
	private IEnumerator Animation()
	{
		if (!this.components.animation.activeInHierarchy)
		{
			yield break;
		}
		for (int i = 0; i < this.components.animationPieces.Length; i++)
		{
			Image image = this.components.animationPieces[i].GetComponent<Image>();
			this.pieceColor.a = 1f;
			image.DOColor(new Color(1f, 1f, 1f, 0f), this.animationDuration).ChangeStartValue(this.pieceColor);
			image.transform.DOScale(Vector3.zero, this.animationDuration).ChangeStartValue(Vector3.one);
			yield return new WaitForSeconds(this.animationDelay);
		}
		base.StartCoroutine(Animation());
		yield break;
	}

	private void StopAudio()
	{
		AudioEngine.StopAll();
	}

	private void SetAudio()
	{
		AudioEngine.Sound("OnBoarding/Music", string.Empty, string.Empty).SetVolume(80f).ReduceVolume(80f).SetFromBundle(false).Loop(true).Play(false);
	}

	private void SetInstance()
	{
		LoadingScreenController.instance = this;
	}

	private void SetActivityGraphics()
	{
		// The icon loads asynchronously; the callback drops the result if the controller has been
		// destroyed meanwhile, otherwise it builds a full-texture sprite pivoted at its centre and
		// disposes the download object.
		ResourcesMgr.instance.LoadFromURL(this.currentActivity._categoryManager._topicManager.IconURL, DownloaderMgr.TypeResource.IMAGE, delegate(DownloadableObject obj)
		{
			if (obj != null && !this.m_destroyed)
			{
				Texture2D texture2D = obj.GetTexture2D();
				if (texture2D != null)
				{
					Sprite sprite = Sprite.Create(texture2D, new Rect(0f, 0f, (float)texture2D.width, (float)texture2D.height), new Vector2(0.5f, 0.5f));
					this.components.activityIcon.sprite = sprite;
					this.components.activityIcon.color = Color.white;
					texture2D = null;
					obj.Dispose();
				}
			}
		}, false);
		Color secondaryColor = this.currentActivity._categoryManager._topicManager.SecondaryColor;
		this.components.background.color = secondaryColor;
		this.components.activityName.text = this.currentActivity.DisplayName;
	}

	private void SetLevel()
	{
		string topicName = this.currentActivity.GetTopicName();
		int levelForTopic = RalrezoManager.GetInstance().user.getCurrentChild().GetLevelForTopic(topicName);
		// A negative level falls back to 3. The level picks both the gear asset name, for example
		// Level3, and the entry of the colour table used for the number text.
		if (levelForTopic < 0)
		{
			levelForTopic = 3;
		}
		this.components.level.text = levelForTopic.ToString();
		Color white = Color.white;
		string[] array = new string[]
		{
			string.Empty,
			"#ff7aff",
			"#8f6cff",
			"#00a9ff",
			"#00e000",
			"#ffba00",
			"#ff4840"
		};
		this.components.levelBackground.vectorGraphics = ResourcesMgr.instance.LoadFromResources<SVGImporter.SVGAsset>(string.Format("Interface/LoadingScreen/Gears/Level{0}", levelForTopic));
		ColorUtility.TryParseHtmlString(array[levelForTopic], out white);
		this.components.level.color = white;
	}

	private void SetWords()
	{
		// Words alternate between grids via IsOdd: index 0 goes right, 1 left, 2 right, and so on.
		for (int i = 0; i < this.currentActivity.WaitingScreenWords.Length; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("Interface/LoadingScreen/Word"));
			LoadingScreenElement component = gameObject.GetComponent<LoadingScreenElement>();
			component.text.text = Localization.GetText(this.currentActivity.WaitingScreenWords[i]);
			if (LoadingScreenController.IsOdd(i))
			{
				component.transform.SetParent(this.components.leftGrid, false);
			}
			else
			{
				component.transform.SetParent(this.components.rightGrid, false);
			}
			this.SetWordIcon(i, component);
		}
	}

	private void SetWordIcon(int index, LoadingScreenElement element)
	{
		// Only words with a matching entry in WaitingScreenIcons get an icon; extra words keep the
		// prefab's image. The callback also checks that the element still exists.
		if (index < this.currentActivity.WaitingScreenIcons.Length)
		{
			ResourcesMgr.instance.LoadFromURL(this.currentActivity.WaitingScreenIcons[index], DownloaderMgr.TypeResource.IMAGE, delegate(DownloadableObject obj)
			{
				if (obj != null && !this.m_destroyed)
				{
					Texture2D texture2D = obj.GetTexture2D();
					if (texture2D != null)
					{
						Sprite sprite = Sprite.Create(texture2D, new Rect(0f, 0f, (float)texture2D.width, (float)texture2D.height), new Vector2(0.5f, 0.5f));
						if (sprite != null && element != null)
						{
							element.icon.sprite = sprite;
						}
						texture2D = null;
						obj.Dispose();
					}
				}
			}, false);
		}
	}

	private void LoadVoices()
	{
		for (int i = 0; i < this.currentActivity.WaitingScreenSounds.Length; i++)
		{
			this.voices.Add(ResourcesMgr.instance.LoadFromURL(this.currentActivity.WaitingScreenSounds[i], DownloaderMgr.TypeResource.SOUND, null, false));
		}
		base.StartCoroutine(this.PlayVoices());
	}

	public void GoBack()
	{
		AppController.GetInstance().ExitGame(true);
	}

	private void LoadMinigame()
	{
		this.lessonLoadCompleted = false;
		try
		{
			// The as cast yields null for an activity that is not an ActivityWithBundle, so
			// Download then throws and the catch unblocks input and leaves the game.
			this.currentActivity = (AppController.GetInstance().CurrentActivity as ActivityWithBundle);
			this.currentActivity.Download(false);
		}
		catch
		{
			DebugSystem.LogError("LoadingScreenMinigame.LoadMinigame", string.Format("Current activity is not a minigame {0}", (this.currentActivity != null) ? this.currentActivity.Name : string.Empty));
			AppController.SetInputBlocked(false);
			AppController.GetInstance().ExitGame(true);
			return;
		}
		// The download wait starts only if the cast and Download succeeded.
		base.StartCoroutine(this.WaitForDownload());
	}

	private void OnCompleteBundlesLoad(bool success)
	{
		if (success)
		{
			this.lessonLoadCompleted = true;
			base.StartCoroutine(this.PlayLoadedScene());
		}
		else
		{
			DebugSystem.LogError("LoadingScreenMinigame.OnCompleteBundlesLoad", string.Format("Minigame loading error", new object[0]));
			AppController.GetInstance().ExitGame(true);
		}
	}

	/// <summary>
	/// The scene loads in the background with activation held. If two seconds or less have passed
	/// since the screen started, it waits a further full two seconds: finishing at 0.8 s activates
	/// at about 2.8 s, while finishing at 3 s activates at once. Audio stops and input unblocks
	/// just before activation.
	/// </summary>
	public IEnumerator PlayLoadedScene()
	{
		this.sceneLoadOperation = SceneManager.LoadSceneAsync(this.currentActivity.SceneName);
		this.sceneLoadOperation.allowSceneActivation = false;
		if (this.timePassed <= 2f)
		{
			this.timePassed = 0f;
			yield return new WaitForSeconds(2f);
		}
		AudioEngine.StopAll();
		AppController.SetInputBlocked(false);
		this.sceneLoadOperation.allowSceneActivation = true;
		UIMgr.GetInstance().GetController<IHome>().ShowButtonAnimation(1f, 0f);
		yield break;
	}

	private IEnumerator PlayVoices()
	{
		if (this.voices != null && this.voices.Count > 0)
		{
			while (!this.AreAllVoicesDownloaded())
			{
				yield return null;
			}
			for (int i = 0; i < this.voices.Count; i++)
			{
				AudioClip clip = this.voices[i].GetAudioClip();
				AudioSetup audioSetup = AudioEngine.Voice(clip.name, "Topics", "MP3").SetClip(clip);
				if (audioSetup.IsValid())
				{
					yield return new WaitForSeconds(audioSetup.Play(false).GetLength() + this.wordVoiceDelay);
				}
				else
				{
					yield return null;
				}
			}
		}
		else
		{
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Polls once per frame until the batch is done; a canceled batch exits the game, otherwise the
	/// bundles are loaded.
	/// </summary>
	private IEnumerator WaitForDownload()
	{
		ResourcesMgr.BatchObject batch = this.currentActivity.GetBatch();
		while (!batch.IsDone())
		{
			yield return new WaitForEndOfFrame();
		}
		if (batch.IsCanceled())
		{
			DebugSystem.LogError("LoadingScreenMinigame.WaitForDownload", string.Format("Download was canceled", new object[0]));
			AppController.GetInstance().ExitGame(true);
		}
		else
		{
			ResourcesMgr.instance.LoadBundles(this.currentActivity.Bundles, new ResourcesMgr.LoadingBundles_End(this.OnCompleteBundlesLoad));
		}
		yield break;
	}

	private bool AreAllVoicesDownloaded()
	{
		return this.voices.TrueForAll((DownloadableObject obj) => obj.IsDone);
	}

	/// <summary>
	/// Negative values work too: -3 % 2 is -1 in C#, which is still non-zero.
	/// </summary>
	public static bool IsOdd(int value)
	{
		return value % 2 != 0;
	}
}
