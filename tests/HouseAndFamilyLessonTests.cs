/*
 * Plays the house and family lessons through from start to end, moving each activity forward one
 * frame at a time with Engine and pressing the mouse through Input.SetMouse at world points turned
 * into screen points. Open enters an activity and waits for its first objective. Drag and DropInto
 * act as a finger. Right and Wrong add up the GameManager's per-objective counts. Most tests make
 * one mistake on purpose in the first round and check that Wrong counts it. They then finish every
 * round, checking that Right grows by one each round, and end on completion flags, a return to the
 * kids' home or a lesson_play event on the server.
 */
using System;
using System.Linq;
using Belsadex.Bravetor.Lessons.L5;
using Belsadex.Bravetor.Lessons.L21;
using Belsadex.Bravetor.Lessons.MH;
using Belsadex.Bravetor.Lessons.L8;
using Belsadex.Bravetor.Lessons.L18;
using Belsadex.Bravetor.Lessons.MF;
using Belsadex.Bravetor.Lessons.L22;
using Belsadex.Bravetor.Lessons.L20;
using UnityEngine;
using Xunit;

public class HouseAndFamilyLessonTests
{
	/// <summary>
	/// Returns the first loaded component of type T in the scene, or null when there is none, so
	/// later member accesses fail the test with an exception instead of an assertion.
	/// </summary>
	static T Get<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// The activity entered from the kids' home, run until its first objective is asked.
	static GameManager Open(string id, bool subscriber = false)
	{
		TestApp.EnterActivity(id, subscriber);
		// The null check comes first, so the condition can be polled before the lesson scene has
		// made its GameManager. The second argument is the frame budget, and the assertion fails
		// if no objective starts within 3000 frames.
		Assert.True(Engine.RunUntil(() => GameManager.instance != null && GameManager.instance.IsObjectiveInProgress(), 3000));
		return GameManager.instance;
	}

	/// A finger pressed at one world point, moved to another and lifted.
	static void Drag(Vector3 from, Vector3 to, int hold = 2)
	{
		Input.SetMouse(Camera.main.WorldToScreenPoint(from), true);
		// Two frames pass with the press still at the start point, so it registers as a grab
		// before the finger moves.
		Engine.RunFrames(2);
		Input.SetMouse(Camera.main.WorldToScreenPoint(to), true);
		// The finger rests at the target for hold frames (2 by default, 20 on the conveyor) before
		// it is lifted.
		Engine.RunFrames(hold);
		Input.SetMouse(Camera.main.WorldToScreenPoint(to), false);
		Engine.RunFrames(2);
	}

	/// <summary>
	/// Each value from GetObjectivesInfo is a string array holding the right count at index 0 and
	/// the wrong count at index 1, summed over all objectives. For example, ["2","1"] and ["1","0"]
	/// give Right 3 and Wrong 1. int.Parse throws if a count is not a number.
	/// </summary>
	static int Right(GameManager gm) { return gm.GetObjectivesInfo().Values.Cast<string[]>().Sum(v => int.Parse(v[0])); }
	static int Wrong(GameManager gm) { return gm.GetObjectivesInfo().Values.Cast<string[]>().Sum(v => int.Parse(v[1])); }

	[Fact]
	public void KitchenCooksFiveFoodsAsAskedAndEnds()
	{
		GameManager gm = Open("game_mh1");
		MH1Controller lesson = Get<MH1Controller>();
		Func<bool, GameObject> serve = cook =>
		{
			// fridge food to the microwave (then its power button) or to the pan, and wait for it
			Vector3 shelf = Get<KitchenFridgeManager>().food.First(f => f.name == lesson.wantedFood.ToString()).transform.position;
			Drag(shelf, new Vector3(6, cook ? 2 : -2, 0));
			if (cook) Get<KitchenMicrowaveManager>().PowerMicrowave();
			string tag = cook ? "KitchenFoodCooked" : "KitchenFoodFried";
			// The lookup runs again on each poll, because the cooked or fried object only appears
			// once cooking ends. It is matched by tag for the preparation and by the wanted food's
			// name.
			Func<GameObject> food = () => GameObject.FindGameObjectsWithTag(tag).FirstOrDefault(g => g.name == lesson.wantedFood.ToString());
			// Waits up to 900 frames until that food exists and the pan has stopped frying.
			Assert.True(Engine.RunUntil(() => food() != null && !Get<KitchenPanManager>().Frying, 900));
			Engine.RunFrames(60);
			return food();
		};
		for (int round = 0; round < 5; round++)
		{
			Assert.True(Engine.RunUntil(() => gm.IsObjectiveInProgress(), 600));
			// cookType is read again each round, because the preparation asked can change from
			// round to round.
			bool cook = lesson.cookType == CookType.Cooked;
			if (round == 0)
			{
				// Only in round 0, the other preparation is served first, so exactly one wrong
				// answer must be counted.
				Drag(serve(!cook).transform.position, Mouth);
				Assert.Equal(1, Wrong(gm));
			}
			Drag(serve(cook).transform.position, Mouth);
			// Right counts only correct servings, so after round index 2 it must be 3.
			Assert.Equal(round + 1, Right(gm));
		}
		// After the fifth serving, the wins preference must reach 1 and the runtime data must be
		// marked completed.
		Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("Game1Wins") == 1 && ActivityRuntimeData.instance.completed, 900));
		Assert.True(Engine.RunUntil(() => Host.Server.Events.Any(e => e.Contains("lesson_play") && e.Contains("game_mh1")), 900));
	}

	/// <summary>
	/// A static readonly field is set before any test runs, so it is ready even though it is
	/// declared below its first use.
	/// </summary>
	static readonly Vector3 Mouth = new Vector3(-3, -2, 0);

	[Fact]
	public void BedroomPutsThreeToyPairsOnTheShelvesThenTheRadioPlays()
	{
		GameManager gm = Open("game_mh2", true);
		MH2Controller lesson = Get<MH2Controller>();
		// The right shelf is at x 6 and the left at x -6, both at y 5.
		Func<bool, Vector3> shelf = right => new Vector3(right ? 6 : -6, 5, 0);
		// Finds the child transform with this name under any of the toys and returns its world
		// position. First throws if no toy has such a child.
		Func<string, Vector3> toy = name => lesson.toys.Select(t => t.transform.Find(name)).First(t => t != null).position;
		// Six objectives: one toy at a time from three pairs.
		for (int objective = 0; objective < 6; objective++)
		{
			Assert.True(Engine.RunUntil(() => gm.IsObjectiveInProgress(), 600));
			string asked = lesson.toyType;
			if (objective == 0)
			{
				// the other toy of the pair, then the asked toy on the other animal's shelf
				string other = lesson.toys.First(t => t.activeSelf).transform.Cast<Transform>().First(t => t.name != asked).name;
				Drag(toy(other), shelf(lesson.isRight));
				Drag(toy(asked), shelf(!lesson.isRight));
				// Both mistakes count, so Wrong must be 2 before the right drop.
				Assert.Equal(2, Wrong(gm));
			}
			Drag(toy(asked), shelf(lesson.isRight));
			Assert.Equal(objective + 1, Right(gm));
		}
		// The radio turning on within 300 frames marks the end of the sixth objective.
		Assert.True(Engine.RunUntil(() => Get<Belsadex.Bravetor.Lessons.MH.BedroomRadioManager>().on, 300));
		Assert.True(gm.IsLevelCompleted());
	}

	/// A finger drawing across the screen's middle until the paint stage ends.
	static void Paint(PaintState paint)
	{
		Assert.True(Engine.RunUntil(() => paint.Painting, 300));
		// Each frame moves the finger 0.3 units along y 0 and wraps every 40 frames, so x runs
		// from -5 to 6.7 and back. The loop stops when painting ends or after 200 frames.
		for (int i = 0; paint.Painting && i < 200; i++)
		{
			Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(-5 + (i % 40) * 0.3f, 0, 0)), true);
			Engine.Frame();
		}
		Input.SetMouse(Vector3.zero, false);
		// If the 200-frame cap was reached while still painting, this fails the test instead of
		// letting it hang.
		Assert.False(paint.Painting);
	}

	[Fact]
	public void FamilyRoundsOpenThePresentAndPaintTheLetter()
	{
		GameManager gm = Open("game_mf1");
		MF1Controller lesson = Get<MF1Controller>();
		Transform family = GameObject.Find("Family").transform;
		var seen = new System.Collections.Generic.List<string>();
		for (int round = 0; round < 4; round++)
		{
			// The wait also needs lesson.round to match, so an objective left over from the
			// previous round is not taken for the new one.
			Assert.True(Engine.RunUntil(() => gm.IsObjectiveInProgress() && lesson.round == round, 1500));
			Engine.RunFrames(30);
			// each round asks a member not asked before
			GameObject asked = family.Find(gm.GetObjectivesInfo().Keys.Cast<string>().Except(seen).Single()).gameObject;
			seen.Add(asked.name);
			if (round == 0)
			{
				// A visible member other than the asked one, chosen by its enabled Renderer,
				// supplies the deliberate wrong click.
				GameObject other = family.Cast<Transform>().First(t => t.gameObject != asked && t.GetComponent<Renderer>().enabled).gameObject;
				// The click is sent straight to the controller instead of through input.
				lesson.AnimalClickNotification(other);
				Assert.Equal(1, Wrong(gm));
				Engine.RunFrames(150);
			}
			lesson.AnimalClickNotification(asked);
			Assert.Equal(round + 1, Right(gm));
			PresentBox present = Get<PresentBox>();
			// The present only reacts once its BouncingButton is enabled, so the buttonDown
			// message waits for that.
			Assert.True(Engine.RunUntil(() => present.GetComponent<Belsadex.Bravetor.Lessons.BouncingButton>().enabled, 600));
			present.SendMessage("buttonDown");
			Paint(Get<PaintState>());
			// Each round must show its own letter: letters[0] after the first round, letters[3]
			// after the last.
			Assert.True(Engine.RunUntil(() => Get<PaintState>().letters[round].activeSelf, 300));
		}
		Assert.True(Engine.RunUntil(() => ActivityRuntimeData.instance.completed, 1500));
	}

	/// A piece on the belt in view, of the puzzle's colour or another.
	static GameObject OnBelt(bool good)
	{
		ColorName asked = Get<PuzzleScheme>().puzzleColor;
		// Picks an unplaced piece whose colour match equals good, inside the visible band of the
		// belt (|x| < 7 and -6 < y < -3). With good false, it picks a piece of another colour.
		PiecePlacement p = UnityEngine.Object.FindObjectsOfType<PiecePlacement>().FirstOrDefault(q => !q.placed && (q.pieceColor == asked) == good && Math.Abs(q.transform.position.x) < 7 && q.transform.position.y < -3 && q.transform.position.y > -6);
		return p == null ? null : p.gameObject;
	}

	[Fact]
	public void ConveyorPuzzlesTakeThePiecesOfTheAskedColourThenLettersArePainted()
	{
		GameManager gm = Open("game_mf3");
		MF3Controller lesson = Get<MF3Controller>();
		for (int puzzle = 0; puzzle < 4; puzzle++)
		{
			for (int piece = 0; piece < ConveyorPuzzleLessonScene.PiecesPerPuzzle; piece++)
			{
				bool wrongFirst = puzzle == 0 && piece == 0;
				// The first piece of the first puzzle also waits for a wrong-coloured piece to
				// come into view, because that piece is needed for the mistake.
				Assert.True(Engine.RunUntil(() => gm.IsObjectiveInProgress() && OnBelt(true) != null && (!wrongFirst || OnBelt(false) != null), 1200));
				if (wrongFirst)
				{
					GameObject wrong = OnBelt(false);
					// The piece is held for 20 frames at (0, 2) before it is lifted.
					Drag(wrong.transform.position, new Vector3(0, 2, 0), 20);
					Assert.Equal(1, Wrong(gm));
					// A wrong piece must stay unplaced after the drop.
					Assert.False(wrong.GetComponent<PiecePlacement>().placed);
				}
				GameObject right = OnBelt(true);
				Drag(right.transform.position, new Vector3(0, 2, 0), 20);
				Assert.True(right.GetComponent<PiecePlacement>().placed);
			}
			// Right rises once per finished puzzle, not once per piece.
			Assert.Equal(puzzle + 1, Right(gm));
			// the toy of the finished puzzle, in its colour
			Assert.Equal(Get<PuzzleScheme>().puzzleColor, Get<AfterPuzzleAnimation>().color);
			// The first puzzle goes straight on to the next one, with no paint stage and no
			// NextPressed.
			if (puzzle == 0) continue;
			// after the toy's animation: the letter reward and its paint stage
			Assert.True(Engine.RunUntil(() => Get<PaintState>().Painting, 900));
			Paint(Get<PaintState>());
			// NextPressed moves on from the letter reward to the next puzzle.
			lesson.NextPressed();
		}
		Assert.True(Engine.RunUntil(() => ActivityRuntimeData.instance.completed, 900));
		Assert.True(TestApp.RunUntilScene("KidsMode", 600));
		Assert.True(Engine.RunUntil(() => Host.Server.Events.Any(e => e.Contains("lesson_play") && e.Contains("game_mf3")), 900));
	}

	/// A finger holding an object at a point while the physics engine reports it inside a trigger, then lifted.
	static void DropInto(Component trigger, GameObject item, Vector3 at)
	{
		Input.SetMouse(Camera.main.WorldToScreenPoint(item.transform.position), true);
		Engine.RunFrames(2);
		Input.SetMouse(Camera.main.WorldToScreenPoint(at), true);
		Engine.RunFrames(2);
		// The trigger message is sent while the finger is still down, so the listener sees the
		// held item inside it without waiting for a physics overlap. The item must have a
		// Collider2D.
		trigger.SendMessage("OnTriggerStay2D", item.GetComponent<Collider2D>());
		Input.SetMouse(Camera.main.WorldToScreenPoint(at), false);
		Engine.RunFrames(60);
	}

	[Fact]
	public void LaundryWashesTheClothesAndPinsThemOnTheRope()
	{
		// Laundry has no GameManager objective to wait for, so five frames are run instead.
		TestApp.EnterActivity("game_laundry");
		Engine.RunFrames(5);
		LaundryWashingMachineManager machine = Get<LaundryWashingMachineManager>();
		WashingMachineListener door = Get<WashingMachineListener>();
		foreach (string item in new[] { "Shirt", "Sock", "Soap" }) DropInto(door, GameObject.Find(item), Vector3.zero);
		// Three items go in, but only two count as clothes inside.
		Assert.Equal(2, machine.ClothesInside);
		Assert.True(machine.DoorClosed);
		// Power is switched on by message, not by a tap.
		machine.SendMessage("PowerOn");
		Assert.True(Engine.RunUntil(() => machine.Washed, 600));
		foreach (PinListener pin in UnityEngine.Object.FindObjectsOfType<PinListener>())
		{
			// Each pinned cloth is retagged LaundryPinnedCloth, so each lookup finds a washed
			// cloth not yet pinned. If there are fewer washed clothes than pins, the lookup
			// returns null and the test throws.
			GameObject washed = GameObject.FindGameObjectWithTag("LaundryWashedCloth");
			DropInto(pin, washed, pin.transform.position);
			Assert.Equal("LaundryPinnedCloth", washed.tag);
		}
		Assert.True(Get<LaundryController>().Finished);
		Assert.True(TestApp.RunUntilScene("KidsMode", 600));
		// the lesson_play event of the finished laundry says it was completed
		string play = null;
		// The last matching event is kept, so it belongs to the laundry play that just ended. The
		// server's event list is read under its lock.
		Assert.True(Engine.RunUntil(() => { lock (Host.Server.Events) return (play = Host.Server.Events.LastOrDefault(e => e.Contains("lesson_play") && e.Contains("game_laundry"))) != null; }, 600));
		// The event's data field is a JSON string, and its text must carry completed as the string
		// True.
		Assert.Contains("\"completed\":\"True\"", System.Text.Json.Nodes.JsonNode.Parse(play)["data"].GetValue<string>());
	}
}
