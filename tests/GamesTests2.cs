using System;
using System.Collections.Generic;
using System.Linq;
using Belsadex.Bravetor.Model;
using FTRuntime;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Food shop, the puzzle test after an activity, letter tracing: each entered from the catalogue and played by its handlers.</summary>
public class GamesTests2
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
		// A returning user in the educators' home.
		TestApp.StartReturningUser(null, false);
		PlayerPrefs.SetString(AppController.KEY_HOME_MODE, AppController.MODE_EDUCATORS);
		UnityEngine.SceneManagement.SceneManager.LoadScene(Host.FirstScene);
		Assert.True(Engine.RunUntil(() => UIMgr.GetInstance().GetController<EducatorsModeController>() != null, 3000));
		ActivityInterface book = AppController.GetInstance().GetActivity("book_family");
		// Four words with a picture and a sound: the activity can host the test.
		foreach (string w in new[] { "apple", "ball", "cat" }) book.words.Add(WordsMgr.GetWord(w));
		book.words.Add(new Word(new JSON { serialized = "{\"id\":\"dog\",\"name\":\"words.dog\",\"image_url\":\"" + Host.Server.Domain + "/files/image/words/dog.png\",\"audio_url\":\"" + Host.Server.Domain + "/files/sound/words/dog.mp3\"}" }));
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
		NewTraceable screen = null;
		List<Vector2> stroke = Enumerable.Range(0, 5).Select(i => new Vector2(0, i - 2f)).ToList();
		GamesTests.Enter("trace_a", "Traceable", () =>
		{
			// The recognition prefab, letter a's prefab and its letter.asset in bundle "a", as their files hold them.
			screen = Find<NewTraceable>();
			screen.RecognitionPrefab = Resources.Load<GameObject>("Letters/Recognition");
			screen.RecognitionPrefab.GetComponent<LetterRecognitionController>().CameraMargin = 3f;
			GameObject letter = Resources.Load<GameObject>("Letters/a");
			SwfClipController anim = letter.GetComponentInChildren<SwfClipController>();
			letter.GetComponent<LetterRecognitionData>().Animation = anim;
			letter.GetComponent<LetterAudio>().Animation = anim.GetComponent<SwfClip>();
			LetterScObject data = ResourcesMgr.instance.GetBundle("a").LoadAsset<LetterScObject>("letter.asset");
			data.LetterPrefab = letter;
			data.Points = new List<LetterScObject.PointsArray> { new LetterScObject.PointsArray { Points = stroke } };
			data.Distances = new List<LetterScObject.DistancesArray> { new LetterScObject.DistancesArray { Distances = new List<float> { 1, 2, 3, 4 } } };
			data.TotalDistances = new List<float> { 4 };
			data.Instructions = data.LetterSound = data.Explanation = data.Phonema = Resources.Load<AudioClip>("Letters/a");
		});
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
		Assert.True(TestApp.RunUntilScene(AppController.EDUCATORS_HOME_SCENE, 300));
	}
}
