/*
 * Plays whole lessons through to their end by sending the messages that the lesson's buttons,
 * drags and triggers would send, instead of simulating touches. Each test checks the lesson's
 * GameManager while it runs. After the return to the kids' home, it checks ActivityRuntimeData and
 * the child's level for the activity's topic.
 */
using System.Linq;
using Belsadex.Bravetor.Lessons;
using Belsadex.Bravetor.Lessons.Context;
using Belsadex.Bravetor.Lessons.L1;
using Belsadex.Bravetor.Lessons.L3;
using UnityEngine;
using Xunit;

public class LessonTests
{
	// The activity entered from the kids' home, through the loading screen into its scene.
	static ActivityInterface OpenLesson(string activityId)
	{
		ActivityInterface activity = TestApp.EnterActivity(activityId);
		// One frame lets the lesson scene start its components.
		Engine.Frame();
		return activity;
	}

	/// <summary>
	/// Reads the level that the current child has for the activity's topic.
	/// </summary>
	static int Level(ActivityInterface activity) { return RalrezoManager.User().getCurrentChild().GetLevelForTopic(activity.GetTopicName()); }

	[Fact]
	public void PinataBreaksOnTheAskedShapeAndFeedingEndsTheLesson()
	{
		ActivityInterface activity = OpenLesson("game_bp1");
		GameObject game = GameObject.Find("Game");
		BreakPinataState pinata = game.GetComponent<BreakPinataState>();
		int breaks = 0;
		foreach (string button in new[] { "pinataButtonLeft", "pinataButtonRight", "pinataButtonTop" })
		{
			// A button counts as a break only if the pinata existed before it and is gone after
			// it. Exactly one of the three must break it.
			bool before = pinata.pinata != null;
			game.SendMessage(button);
			Engine.Frame();
			if (before && pinata.pinata == null) breaks++;
		}
		Assert.Equal(1, breaks);
		EatFoodState eat = game.GetComponent<EatFoodState>();
		GameManager manager = GameManager.instance;
		Assert.True(Engine.RunUntil(() => manager.IsObjectiveInProgress(), 600));
		BP1Controller pc = game.GetComponent<BP1Controller>();
		PinataAnimal[] animals = { pc.cowy, pc.billy, pc.lisa };
		// The first target food is kept so its objective's counts can be checked at the end.
		Belsadex.Bravetor.Lessons.BP.EGame2Figure first = eat.targetFood;
		int wrong = 0;
		while (eat.foodList.Count > 0)
		{
			Food food = eat.foodList.First(f => f.type == eat.targetFood);
			game.SendMessage("takeElement", food.gameObject);
			// The animal to feed is the one whose animator has eat set to 1. Single throws if
			// there is not exactly one.
			PinataAnimal target = animals.Single(a => a.animator.GetInteger("eat") == 1);
			// True only on the first pass, which makes the single deliberate mistake.
			if (wrong++ == 0)
			{
				food.transform.position = animals.First(a => a != target).mouthTransform.position;
				game.SendMessage("dropElement", food.gameObject);
				// After a wrong drop, the food stays in the list exactly once and is picked up
				// again.
				Assert.Equal(1, eat.foodList.Count(f => f == food));
				game.SendMessage("takeElement", food.gameObject);
			}
			food.transform.position = target.mouthTransform.position;
			game.SendMessage("dropElement", food.gameObject);
			Assert.DoesNotContain(food, eat.foodList);
			// Waits for the next objective, or for the list to empty after the last food.
			Assert.True(Engine.RunUntil(() => manager.IsObjectiveInProgress() || eat.foodList.Count == 0, 600));
		}
		Assert.True(manager.IsLevelCompleted());
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE, 900));
		Assert.True(ActivityRuntimeData.instance.completed);
		Assert.Equal("4", ActivityRuntimeData.instance.totalObjectives);
		// The first food's objective must show one right and one wrong answer, under the key that
		// words_L1 gives for that food.
		Assert.Equal(new[] { "1", "1" }, (string[])ActivityRuntimeData.instance.objectives[LessonObjectiveWords.words_L1[first]]);
		Assert.Equal(4, Level(activity));
	}

	[Fact]
	public void IdleTimeoutLowersTheLevelAndLeavingEarlyLowersTheChildsLevel()
	{
		ActivityInterface activity = OpenLesson("game_has2");
		GameManager manager = GameManager.instance;
		Assert.True(Engine.RunUntil(() => manager.IsObjectiveInProgress(), 900));
		Assert.Equal(3, manager.GetCurrentLevel());
		Animator jai = HAS2Controller.instance.m_jai.GetComponent<Animator>();
		Assert.DoesNotContain("animate", jai.triggerHistory);
		// Runs the timeout in frames plus two. For example, a timeout of 10 at a frame time of
		// 0.02 gives 502 frames. The level must then drop from 3 to 2, both in the manager and in
		// the level controller.
		Engine.RunFrames((int)(manager.timeOut / Engine.FrameTime) + 2);
		Assert.Equal(2, manager.GetCurrentLevel());
		Assert.Equal(2, Object.FindObjectOfType<LessonLevelController>().Level);
		Assert.True(Engine.RunUntil(() => jai.triggerHistory.Contains("animate"), 230));
		// After the animate trigger, the level must still be 2, with no second drop.
		Assert.Equal(2, manager.GetCurrentLevel());
		// twenty seconds in the lesson make the child an active user when it is left
		Engine.RunFrames((int)(20f / Engine.FrameTime));
		HAS2Controller.instance.backButton();
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE, 60));
		// Leaving with the back button must not mark the lesson completed, and the child's level
		// must stay lowered.
		Assert.False(ActivityRuntimeData.instance.completed);
		Assert.Equal(2, Level(activity));
		Assert.True(Engine.RunUntil(() => Host.Server.Events.Any(e => e.Contains("\"name\":\"active_user\"")), 300));
	}

	[Fact]
	public void HideAndSeekPlaysFiveRounds()
	{
		ActivityInterface activity = OpenLesson("game_has2");
		HAS2Controller controller = HAS2Controller.instance;
		GameManager manager = GameManager.instance;
		for (int round = 0; round < 5; round++)
		{
			// Each round waits for the finding state, so the taps reach the animals only once they
			// are hidden.
			Assert.True(Engine.RunUntil(() => manager.IsObjectiveInProgress() && controller.state == HAS2Controller.EState.finding, 900));
			AnimalHAS2 asked = controller.getCurrentAnimal;
			Assert.True(asked.isPlaceAllowed(asked._hidePosition));
			AnimalHAS2 other = controller.animals.First(a => a != asked);
			// The other animal is tapped first as the mistake. The asked animal then moves
			// currentAnimal on to round + 1.
			other.GetComponent<Belsadex.Utilities.Button>().buttonUpInside(0);
			asked.GetComponent<Belsadex.Utilities.Button>().buttonUpInside(0);
			Assert.Equal(round + 1, controller.currentAnimal);
		}
		Assert.True(manager.IsLevelCompleted());
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE, 900));
		Assert.Equal("5", ActivityRuntimeData.instance.totalObjectives);
		Assert.Equal(4, Level(activity));
	}

	[Fact]
	public void ToyDropRightAndWrongDropsFillTheMarkerAndEndTheLesson()
	{
		OpenLesson("game_si2");
		SI2Controller game = SI2Controller.instance;
		GameManager manager = GameManager.instance;
		// round counts attempts, and currentElement counts progress. Five elements take seven
		// rounds, because the first two rounds must not advance.
		for (int round = 0; game.currentElement < 5; round++)
		{
			// a new pair of toys on the platforms, the camera up at them
			Assert.True(Engine.RunUntil(() => manager.IsObjectiveInProgress() && game.toy == null && game.toy0 != null && game.cameraMovement.cameraIsOnTop, 900));
			int done = game.currentElement;
			// round 0: the other toy; round 1: the right toy at another spot; then the right toy at the animal
			game.SendMessage("platformButton", game.toy0.isCorrect == (round > 0) ? 0 : 1);
			// Round 1 drops at the next spot, modulo 3. For example, animalPosition 2 gives spot
			// 0.
			int spot = round == 1 ? (game.animalPosition + 1) % 3 : game.animalPosition;
			// The trigger enter is sent straight to the toy with the finish collider whose name
			// maps to that spot.
			game.toy.SendMessage("OnTriggerEnter2D", game.collisionFinish.Single(f => Toy.finishPosition(f.name) == spot).GetComponent<Collider2D>());
			// Progress within 150 frames is required from round 2 on, and forbidden in rounds 0
			// and 1.
			Assert.Equal(round > 1, Engine.RunUntil(() => game.currentElement > done, 150));
		}
		Assert.True(Engine.RunUntil(() => manager.IsLevelCompleted(), 150));
		// All five marks must be set once the level is completed.
		Assert.True(Enumerable.Range(0, 5).All(game.marker.IsMarked));
		Assert.True(TestApp.RunUntilScene(AppController.KIDS_HOME_SCENE, 900));
		Assert.True(ActivityRuntimeData.instance.completed);
		Assert.Equal("5", ActivityRuntimeData.instance.totalObjectives);
		// the lesson_play event of the exit reaches the server
		Assert.True(Engine.RunUntil(() => { lock (Host.Server.Events) return Host.Server.Events.Any(e => e.Contains("\"lesson_play\"") && e.Contains("game_si2")); }, 600));
	}
}
