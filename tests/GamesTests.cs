using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Memory cards and stickers entered from the kids' home, video, YouTube and audiobook from the educators' home: each scene built through the host tables and played by its handlers.</summary>
public class GamesTests
{
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	// A returning user whose child is of the given level, from the start into the educators' home, which plays activities full screen.
	internal static void Catalogue(int childLevel = 1)
	{
		TestApp.StartReturningUser(null, false).Children[0].Level = childLevel;
		PlayerPrefs.SetString(AppController.KEY_HOME_MODE, AppController.MODE_EDUCATORS);
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(Engine.RunUntil(() => UIMgr.GetInstance().GetController<EducatorsModeController>() != null, 3000));
	}

	static bool Scene(string name, int frames) { return TestApp.RunUntilScene(name, frames); }

	static void Tap(CardsController game, CardBehaviour card)
	{
		Assert.True(Engine.RunUntil(() => game.panel.interactable, 300));
		Assert.True(card.button.interactable);
		card.OnClick();
	}

	[Fact]
	public void MemoryCardsPairRoundsAndExit()
	{
		TestApp.EnterActivity("game_cards");
		CardsController game = Find<CardsController>();
		game.OnClickBox();
		for (int round = 0; round < game.numberOfRounds; round++)
		{
			Assert.True(Engine.RunUntil(() => game.cardsInstances.Count == 2 * (game.initialNumberOfPairs + round) && game.roundNumber == round + 1, 400));
			CardBehaviour[] cards = game.cardsInstances.Select(o => o.GetComponent<CardBehaviour>()).ToArray();
			var pairs = cards.GroupBy(c => c.GetSpriteName()).Select(g => g.ToArray()).ToArray();
			// A wrong pair turns back and stays in play.
			Tap(game, pairs[0][0]);
			Tap(game, pairs[1][0]);
			Assert.True(pairs[0][0].button.interactable && pairs[1][0].button.interactable);
			Assert.Equal(pairs.Length, game.numberOfObjectivesLeft);
			foreach (CardBehaviour[] pair in pairs)
			{
				Tap(game, pair[0]);
				Tap(game, pair[1]);
				// A matched pair leaves play.
				Assert.False(pair[0].button.interactable || pair[1].button.interactable);
			}
			Assert.Equal(0, game.numberOfObjectivesLeft);
		}
		Assert.True(Scene(AppController.KIDS_HOME_SCENE, 400));
		Assert.True(game == null || game.IsCompleted());
	}

	// The objectives game is locked: a subscriber's kids' home enters both.
	static StickerBehaviour[] Stickers(string id)
	{
		TestApp.EnterActivity(id, true);
		Engine.RunFrames(90);
		return UnityEngine.Object.FindObjectsOfType<StickerBehaviour>().OrderBy(b => b.name).ToArray();
	}

	// Drags a sticker to a world position and drops it there; true when it was accepted (a placed sticker stops dragging).
	static bool Drop(StickerBehaviour sticker, Vector3 at)
	{
		Camera cam = Camera.main;
		PointerEventData e = new PointerEventData(null) { button = PointerEventData.InputButton.Left, position = cam.WorldToScreenPoint(sticker.transform.position) };
		sticker.OnBeginDrag(e);
		Input.SetMousePosition(cam.WorldToScreenPoint(at));
		sticker.OnDrag(e);
		sticker.OnEndDrag(e);
		Engine.RunFrames(120);
		return !sticker.enabled;
	}

	[Fact]
	public void FreeStickersSnapNearTheirPlaceAndEnd()
	{
		StickerBehaviour[] s = Stickers("game_stickers");
		Assert.Equal(new[] { "Sticker0", "Sticker1" }, s.Select(b => b.name));
		Assert.False(Drop(s[0], new Vector3(-5, -5, 0)));
		Assert.True(Drop(s[0], s[0].stickerData.element.placedImage.transform.position));
		Assert.Equal(s[0].stickerData.element.placedImage.transform.parent, s[0].transform.parent);
		Assert.True(Drop(s[1], s[1].stickerData.element.placedImage.transform.position));
		Assert.True(Scene(AppController.KIDS_HOME_SCENE, 400));
	}

	[Fact]
	public void ObjectiveStickersAcceptOnlyTheAskedOne()
	{
		StickerBehaviour[] s = Stickers("game_sticker_objectives");
		StickerObjectivesGameController game = Find<StickerObjectivesGameController>();
		Assert.Equal("Sticker0", game.GetCurrentObjective().name);
		Assert.False(Drop(s[1], s[1].stickerData.element.placedImage.transform.position));
		Assert.True(Drop(s[0], s[0].stickerData.element.placedImage.transform.position));
		Assert.Equal("Sticker1", game.GetCurrentObjective().name);
		Assert.True(Drop(s[1], s[1].stickerData.element.placedImage.transform.position));
		Assert.True(game.IsCompleted());
		Assert.True(Scene(AppController.KIDS_HOME_SCENE, 400));
	}

	[Fact]
	public void VideoPlaysPausesSeeksShowsSubtitlesAndEndsIntoThePlaylist()
	{
		Catalogue();
		AppController.GetInstance().GetActivity("video_abc").EnterActivity();
		Assert.True(Scene("VideoRaw", 30));
		VideoController video = Find<VideoController>();
		VideoControls controls = Find<VideoControls>();
		VideoSubtitles subtitles = Find<VideoSubtitles>();
		Assert.True(Engine.RunUntil(() => video.state == VideoController.State.Playing && video.currentTime == 1, 100));
		Assert.Equal(1f, subtitles.subtitleCanvas.alpha);
		Assert.Equal("A, B, C", subtitles.subtitlesText.text);
		Assert.Equal("0:09", controls.remainingTimeLabel.text);
		// The controls fade out while the video plays, a tap shows them again.
		VideoAutoHide autoHide = Find<VideoAutoHide>();
		Assert.True(Engine.RunUntil(() => autoHide.videoControls.alpha == 0f, 120));
		Assert.Equal("D, E, F", subtitles.subtitlesText.text);
		autoHide.ON_CLICK_SHOW();
		Assert.True(Engine.RunUntil(() => autoHide.videoControls.alpha == 1f, 30));
		controls.OnClickPlayVideo();
		Assert.Equal(VideoController.State.Paused, video.state);
		controls.OnPointerDownSeekVideo();
		controls.seekSlider.value = 0.5f;
		controls.OnPointerUpSeekVideo();
		Assert.True(Engine.RunUntil(() => video.state == VideoController.State.Playing && video.currentTime == 5, 30));
		Assert.Equal("0:05", controls.remainingTimeLabel.text);
		Assert.True(Scene(AppController.EDUCATORS_HOME_SCENE, 300));
		Assert.True(ActivityPlaylistMgr.GetInstance().LastVideoTotalDuration > 9f);
	}

	[Fact]
	public void YoutubeVideoOpensItsScene()
	{
		Catalogue();
		AppController.GetInstance().GetActivity("youtube_abc").EnterActivity();
		Assert.True(Scene("VideoYoutube", 30));
	}

	[Fact]
	public void AudiobookPagesAtTheChildsLevelListenAndClose()
	{
		Catalogue(3);
		AppController.GetInstance().GetActivity("book_family").EnterActivity();
		Assert.True(Scene("Audiobook", 900));
		AudiobookController book = Find<AudiobookController>();
		Engine.Frame();
		Assert.Equal("My family", book.Title.text);
		Assert.True(book.Cover.activeSelf && !book.PrevButton.activeSelf);
		// Listen turned off and on again on the cover plays nothing yet.
		book.ON_CLICK_READ_LISTEN();
		book.ON_CLICK_READ_LISTEN();
		Assert.True(Engine.RunUntil(() => Host.Server.Events.Count(e => e.Contains("\"audiobook_mode\"")) == 2, 300));
		book.ON_CLICK_NEXT();
		Assert.True(book.Pages.activeSelf);
		Assert.Equal("Mum and dad are at home.", book.Text.text);
		Assert.True(Engine.RunUntil(() => book.RepeatButton.activeSelf, 600));
		// The medium level has one page: next shows the end page.
		book.ON_CLICK_NEXT();
		Assert.True(book.EndPage.activeSelf && !book.Pages.activeSelf);
		book.ON_CLICK_PREVIOUS();
		Assert.True(book.Pages.activeSelf);
		book.ON_CLICK_CLOSE();
		Assert.True(Scene(AppController.EDUCATORS_HOME_SCENE, 300));
	}
}
