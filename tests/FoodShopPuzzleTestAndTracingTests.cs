using System;
using System.Collections.Generic;
using System.Linq;
using Belsadex.Bravetor.Model;
using Belsadex.Bravetor.WordRecognition;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Food shop, the puzzle test after an activity, letter and word tracing: each entered as the app or a caller enters it and played by its handlers.</summary>
public class FoodShopPuzzleTestAndTracingTests
{
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	// A drag of a food or the money dropped on a target (null: dropped on nothing).
	static void Drop(MonoBehaviour item, GameObject on)
	{
		PointerEventData e = new PointerEventData(null) { button = PointerEventData.InputButton.Left, pointerDrag = item.gameObject, pointerCurrentRaycast = new RaycastResult { gameObject = on } };
		((IBeginDragHandler)item).OnBeginDrag(e);
		((IDragHandler)item).OnDrag(e);
		((IEndDragHandler)item).OnEndDrag(e);
		Engine.RunFrames(100);
	}

	[Fact]
	public void FoodShopServesEachCustomerAndEnds()
	{
		// The shop is locked: a subscriber's kids' home enters it.
		TestApp.EnterActivity("game_food", true);
		List<FoodBehaviour> foods = UnityEngine.Object.FindObjectsOfType<FoodBehaviour>().ToList();
		FoodController game = Find<FoodController>();
		// A customer for each food of the list: each paid order takes its food off.
		while (game.ObjectiveElements.Count > 0)
		{
			Assert.True(Engine.RunUntil(() => game.basket.GetComponent<Image>().raycastTarget, 600));
			string wanted = game.typeOfFood;
			int count = game.numberOfWantedFood + 1;
			// A wrong food, or the right one dropped off the basket, goes back.
			FoodBehaviour wrong = foods.Last(f => f.name.ToLower() != wanted);
			Vector3 start = wrong.transform.position;
			Drop(wrong, game.basket);
			Drop(foods.First(f => f.name.ToLower() == wanted), null);
			Assert.Empty(game.foodThatIsInBasket);
			Assert.Equal(start, wrong.transform.position);
			foreach (FoodBehaviour f in foods.Where(f => f.name.ToLower() == wanted).Take(count).ToList())
			{
				Drop(f, game.basket);
				foods.Remove(f);
			}
			Assert.Equal(count, game.foodThatIsInBasket.Count);
			Assert.Equal(count.ToString(), game.numberToShow.text);
			Assert.True(Engine.RunUntil(() => Find<CashBehaviour>() != null, 300));
			Assert.True(game.openCashier.activeSelf && game.priceText.enabled);
			Drop(Find<CashBehaviour>(), game.cashier);
		}
		Assert.True(Engine.RunUntil(() => game.awning.transform.localPosition.y == 80f, 900));
	}

	[Fact]
	public void PuzzleTestAfterAnActivityMovesTheTopicLevelAndPostsItsEvents()
	{
		GamesTests.Catalogue();
		// The book's four words, each with a picture and a sound: the activity can host the test.
		ActivityInterface book = AppController.GetInstance().GetActivity("book_family");
		Child child = RalrezoManager.GetInstance().user.getCurrentChild();
		child.getTopics()[book.GetTopicName()] = 2;
		book.EnterActivity();
		Assert.True(TestApp.RunUntilScene("Audiobook", 900));
		Engine.Frame();
		Find<AudiobookController>().ON_CLICK_CLOSE();
		Assert.True(Engine.RunUntil(() => Find<PuzzleTest>() != null, 600));
		PuzzleTest test = Find<PuzzleTest>();
		System.Reflection.FieldInfo asked = typeof(MinigameTest).GetField("currentObjective", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		for (int round = 0; round < 4; round++)
		{
			Assert.True(Engine.RunUntil(() => asked.GetValue(test) != null && test.mainCanvasGroup.interactable, 900));
			string word = ((MinigameTest.Objective)asked.GetValue(test)).element.word.name;
			PuzzleTest.Piece right = test.pieces.Single(p => p.word == word);
			// A wrong piece shakes and stays; the asked one spins out.
			if (round == 0) test.pieces.First(p => p != right).button.onClick.Invoke();
			right.button.onClick.Invoke();
			Assert.True(Engine.RunUntil(() => !right.canvasGroup.blocksRaycasts, 300));
		}
		// Three right in a row raise the level by one; the test closes and posts its events.
		Assert.True(Engine.RunUntil(() => Find<PuzzleTest>() == null, 900));
		Assert.Equal(3, child.GetLevelForTopic(book.GetTopicName()));
		Assert.True(Engine.RunUntil(() => Host.Server.Events.Any(e => e.Contains("test_exit")), 300));
		Assert.Contains(Host.Server.Events, e => e.Contains("test_enter"));
		// The config's minTimesToShow 2: the next qualifying activity shows no test, the one after does.
		for (int i = 0; i < 2; i++)
		{
			book.EnterActivity();
			Assert.True(TestApp.RunUntilScene("Audiobook", 900));
			Engine.Frame();
			Find<AudiobookController>().ON_CLICK_CLOSE();
			Assert.Equal(i == 1, Engine.RunUntil(() => Find<PuzzleTest>() != null, 300));
		}
	}

	[Fact]
	public void LetterTracingFollowsTheStrokeThenTheLetterPlaysUntilTappedAndGoesHome()
	{
		// Bundle "a"'s letter.asset: one stroke up the y axis.
		List<Vector2> stroke = Enumerable.Range(0, 5).Select(i => new Vector2(0, i - 2f)).ToList();
		TestApp.EnterActivity("trace_a");
		NewTraceable screen = Find<NewTraceable>();
		LetterRecognitionController rec = null;
		Assert.True(Engine.RunUntil(() => (rec = screen.GetComponentInChildren<LetterRecognitionController>()) != null, 10));
		Assert.Equal("apple", screen.wordLabel.text.ToLower());
		// The instruction plays, then the stroke's dots show.
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GameObject>().Any(g => g.name == "PrePointsParent"), 600));
		// The finger follows the stroke, point by point.
		foreach (Vector2 p in stroke)
		{
			Input.SetMouse(rec.CameraMain.WorldToScreenPoint(p), true);
			Engine.RunFrames(3);
		}
		Input.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), false);
		Assert.True(screen.CelebrationParticles.isPlaying);
		LetterAnimationController letterAnim = rec.GetComponentInChildren<LetterAnimationController>();
		Assert.True(Engine.RunUntil(() => letterAnim.AnimatorController.clip.sequence == "IDLE", 200));
		// Each tap on the letter plays TOUCH and shows the next button; the fourth sends it off and the screen goes home.
		for (int tap = 0; tap < 4 && letterAnim != null; tap++)
		{
			Input.SetMouseButton(0, true);
			Engine.Frame();
			Input.SetMouseButton(0, false);
			Assert.True(Engine.RunUntil(() => letterAnim == null || letterAnim.AnimatorController.clip.sequence == "IDLE", 200));
		}
		Assert.True(screen == null || screen.NextButton.activeSelf);
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE, 300));
	}

	[Fact]
	public void WordTracingFollowsThePointsThenTheAnimationAndTheArrowEndIt()
	{
		// A returning user's start to the home, then the scene a caller of the launcher is in.
		TestApp.StartReturningUser();
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE));
		UnityEngine.SceneManagement.SceneManager.LoadScene("WordTracing");
		Engine.Frame();
		// Letter t's bundle, downloaded and loaded as an activity's bundles are.
		List<Bundle> letter = new List<Bundle> { new Bundle(null, new JSON { serialized = "{\"name\":\"letter_t\",\"version\":1,\"urls\":{\"android\":\"" + Host.Server.Domain + "/files/bundle/letter_t.zip\"}}" }) };
		bool loaded = false;
		ResourcesMgr.instance.DownloadBundles(letter, ok => ResourcesMgr.instance.LoadBundles(letter, done => loaded = done));
		Assert.True(Engine.RunUntil(() => loaded, 600));
		Camera appCamera = Camera.main;
		WordRecognitionLauncher launcher = WordRecognitionLauncher.getInstance();
		int traced = 0, finished = 0;
		launcher.OnTraceFinished += () => traced++;
		launcher.OnLetterFinished += () => finished++;
		launcher.Initialize("t", ResourcesMgr.instance.GetBundle("letter_t"));
		launcher.StartCoroutine(launcher.startWordRecognition());
		Camera cam = launcher.GetWordRecognitionGameObject().GetComponent<WordRecognitionManager>().m_cameraMain;
		Assert.Same(cam, Camera.main);
		// points.xml's two strokes: the finger drags along each once its dots show, and lifts between them.
		foreach (Vector2[] stroke in new[] { new[] { new Vector2(0, 1), new Vector2(0, -1) }, new[] { new Vector2(-1, 0.5f), new Vector2(1, 0.5f) } })
		{
			Assert.Equal(0, traced);
			Engine.RunFrames(30);
			for (float t = 0; t <= 1.01f; t += 0.025f)
			{
				Input.SetMouse(cam.WorldToScreenPoint(Vector2.Lerp(stroke[0], stroke[1], t)), true);
				Engine.Frame();
			}
			Input.SetMouse(Vector3.zero, false);
			Engine.Frame();
		}
		Assert.Equal(1, traced);
		Assert.False(Find<HandTimeout>().transform.GetChild(0).gameObject.activeSelf);
		// The letter's animation plays (its GAF asset from the bundle), then the next arrow and the hand show; the arrow's tap ends the letter.
		Assert.True(Engine.RunUntil(() => Find<GAF.Core.GAFBakedAnimator>() != null && Find<GAF.Core.GAFBakedAnimator>().asset != null, 100));
		Assert.True(Engine.RunUntil(() => Find<HandTimeout>().transform.GetChild(0).gameObject.activeSelf, 300));
		Find<WordRecognitionNextButton>().GetComponent<Belsadex.Utilities.Button>().buttonUpInside(0);
		Assert.True(Engine.RunUntil(() => finished == 1, 100));
		Assert.Same(appCamera, Camera.main);
	}
}
