/*
 * Registers setup routines for the kitchen, bedroom, family and laundry scene names and builds in
 * each scene the camera, objects, sprites, colliders, tags and list entries that the lesson
 * components found there expect. The small helpers make blank 4x4 sprites told apart only by name,
 * bare GameObjects with an optional parent, world position and tag, and square box colliders. The
 * kitchen creates one food per KitchenFood value and adds it to several lists at once; the bedroom
 * builds three toy pairs and two shelves; the laundry builds tagged items and rope pins that point
 * back at the LaundryController. Each routine reaches the scene's components through
 * FindObjectOfType, so a missing component ends in a NullReferenceException at its first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Lessons;
using Belsadex.Bravetor.Lessons.MH;
using Belsadex.Bravetor.Lessons.L5;
using Belsadex.Bravetor.Lessons.L21;
using Belsadex.Bravetor.Lessons.L8;
using Belsadex.Bravetor.Lessons.L18;
using Belsadex.Bravetor.Lessons.MF;
using Belsadex.Bravetor.Lessons.L22;
using Belsadex.Bravetor.Activities.Utils;

/// <summary>
/// What the scene files of the kitchen (MH1), bedroom (MH2), family (MF1) and laundry
/// lessons hold beyond Host's table: tags, lists, colliders, renderers.
/// </summary>
public static class HouseAndFamilyLessonScenes
{
	/// <summary>
	/// Runs when the module is initialised, so the four entries land in Host.SceneSetups without an
	/// explicit call; assigning through the indexer replaces an existing key instead of throwing.
	/// </summary>
	[ModuleInitializer]
	internal static void Register()
	{
		Host.SceneSetups["MH1"] = Kitchen;
		Host.SceneSetups["MH2"] = Bedroom;
		Host.SceneSetups["MF1"] = Family;
		Host.SceneSetups["Laundry"] = Laundry;
	}

	// ---------- helpers ----------

	static T Find<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>
	/// Each call creates a new texture and sprite with a centred pivot, so two calls with the same
	/// name give two distinct sprites that match only by name, e.g. "EggCooked" when "Egg" gets the
	/// "Cooked" suffix.
	/// </summary>
	public static Sprite Sprite(string name)
	{
		Sprite s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	/// <summary>
	/// The position is set after parenting and is in world space, so a child lands at the given
	/// point whatever its parent's position; a tag that is not defined in the project makes Unity
	/// throw.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3), string tag = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.position = position;
		if (tag != null) go.tag = tag;
		return go;
	}

	static BoxCollider2D Box(GameObject go, float size)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(size, size);
		return box;
	}

	/// <summary>
	/// Size 5 shows 10 world units vertically around the origin; at z=-10 the camera sees the z=0
	/// plane where every object here is placed.
	/// </summary>
	static void Camera()
	{
		GameObject cam = Obj("Main Camera", null, new Vector3(0, 0, -10), "MainCamera");
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 5;
	}

	// ---------- L5 / L21: the kitchen (MH1) ----------
	// Fridge at x=-6, microwave at (6,2), pan at (6,-2), the character's mouth at (-3,-2).

	static void Kitchen()
	{
		Camera();
		foreach (string n in new[] { "Background", "MenageTop", "MenageBottom" }) Obj(n).AddComponent<SpriteRenderer>();
		MH1Controller lesson = Find<MH1Controller>();
		lesson._gameTopic = "MH1";
		lesson.balloon = Find<HintBubble>().gameObject;
		lesson.charactersParent.transform.position = new Vector3(-3, -2, 0);
		MarkerManager marker = Find<MarkerManager>();
		// Five new slots are appended; the next loop adds an Image to every element in the list,
		// including any the scene already held.
		for (int i = 0; i < 5; i++) marker.elements.Add(Obj("slot" + i, marker.transform));
		foreach (GameObject slot in marker.elements) slot.AddComponent<Image>();
		KitchenFridgeManager fridge = Find<KitchenFridgeManager>();
		List<GameObject> fridgeFood = new List<GameObject>();
		// One pass per enum value fills the lesson's marker and food lists, the FoodConfig list
		// and the fridge's array, all in the same enum order.
		foreach (KitchenFood f in Enum.GetValues(typeof(KitchenFood)))
		{
			string n = f.ToString();
			lesson.markerFood.Add(new MH1Controller.MarkerFood { name = f, sprite = Sprite(n) });
			lesson.food.Add(new MH1Controller.Food { name = f, fresh = Sprite(n), cooked = Sprite(n + "Cooked"), freshPan = Sprite(n + "Pan"), fried = Sprite(n + "Fried") });
			// Foods stack upwards from y=-4 in 0.8 steps: value 0 sits at y=-4, value 5 at y=0;
			// the 0.5 collider is smaller than the step, so neighbouring colliders don't overlap.
			GameObject food = Obj(n, fridge.transform, new Vector3(-6, -4 + (int)f * 0.8f, 0));
			food.AddComponent<SpriteRenderer>().sprite = Sprite(n);
			Box(food, 0.5f);
			food.AddComponent<EnhacementBouncing>();
			FoodModel model = food.AddComponent<FoodModel>();
			// The sprite names match those given to lesson.food above, but they are separate
			// sprite objects.
			model.Objective = n; model.Fresh = Sprite(n); model.Cooked = Sprite(n + "Cooked"); model.FreshFried = Sprite(n + "Pan"); model.Fried = Sprite(n + "Fried");
			Find<FoodConfig>().foods.Add(model);
			// Created inactive; they reach the fridge through the array assigned after the loop.
			food.SetActive(false);
			fridgeFood.Add(food);
		}
		fridge.food = fridgeFood.ToArray();
		fridge.fridgeDoor.AddComponent<BoxCollider2D>();
		MicrowaveListener microwave = Find<MicrowaveListener>();
		// Clearing FoodToCook leaves the microwave with no food assigned when the lesson starts.
		microwave.FoodToCook = null;
		microwave.transform.position = new Vector3(6, 2, 0);
		Box(microwave.gameObject, 1.5f);
		PanListener pan = Find<PanListener>();
		pan.transform.position = new Vector3(6, -2, 0);
		Box(pan.gameObject, 1.5f);
		KitchenPanManager panManager = Find<KitchenPanManager>();
		panManager.Smoke.gameObject.AddComponent<ParticleSystemRenderer>();
		panManager.Progress.AddComponent<SpriteRenderer>();
	}

	// ---------- L8: the bedroom (MH2) ----------
	// Left shelf at (-6,5), right shelf at (6,5); each toy pair stands at the bottom, its two toys at x=-2 and x=2.

	static void Bedroom()
	{
		Camera();
		MH2Controller lesson = Find<MH2Controller>();
		lesson._gameTopic = "MH2";
		MarkerManager marker = Find<MarkerManager>();
		// Every child of the marker, including any already there, becomes an element, in hierarchy
		// order.
		for (int i = 0; i < 3; i++) Obj("slot" + i, marker.transform).AddComponent<Image>();
		foreach (Transform slot in marker.transform) marker.elements.Add(slot.gameObject);
		// Each row holds the pair's name and its two toys; the first toy goes to x=-2 and the
		// second to x=2, e.g. "Car" gets "Big" at (-2,-3) and "Small" at (2,-3).
		string[][] pairs = { new[] { "Car", "Big", "Small" }, new[] { "Bubbler", "Full", "Empty" }, new[] { "Pony", "Clean", "Dirty" } };
		lesson.toys = pairs.Select(p =>
		{
			GameObject pair = Obj(p[0], lesson.transform, new Vector3(0, -3, 0));
			for (int i = 1; i < 3; i++)
			{
				GameObject toy = Obj(p[i], pair.transform, new Vector3(i == 1 ? -2 : 2, -3, 0), "BedroomToy");
				toy.AddComponent<SpriteRenderer>();
				toy.AddComponent<PolygonCollider2D>();
				// A new Rigidbody2D is dynamic, so the toys fall under gravity unless something
				// else holds them.
				toy.AddComponent<Rigidbody2D>();
			}
			return pair;
		}).ToArray();
		BedroomShelfManager shelves = Find<BedroomShelfManager>();
		for (int i = 0; i < 2; i++)
		{
			// Writes into the manager's existing arrays, which need at least two slots; shelf 0
			// goes to x=-6 and shelf 1 to x=6, each with a 3x3 collider.
			shelves.shelves[i] = Box(Obj("Shelf" + i, shelves.transform, new Vector3(i == 0 ? -6 : 6, 5, 0)), 3);
			shelves.shelfOutline[i] = Obj("Outline" + i, shelves.transform);
		}
		Find<BedroomRadioManager>().animator.gameObject.AddComponent<Animator>();
	}

	// ---------- L18: family and present (MF1) ----------

	static void Family()
	{
		Camera();
		MF1Controller lesson = Find<MF1Controller>();
		lesson._gameTopic = "MF1";
		GameObject family = Obj("Family");
		// The null entry stands for the lesson's own cowy object, which gets the same Animator and
		// SpriteRenderer as the four new family members.
		foreach (string member in new[] { "Mom", "Dad", "Grandma", "Grandpa", null })
		{
			GameObject go = member == null ? lesson.cowy : Obj(member, family.transform);
			go.AddComponent<Animator>();
			go.AddComponent<SpriteRenderer>();
		}
		lesson.laterBackground = new[] { Obj("Later1"), Obj("Later2"), Obj("Later3") };
		// y=-10 is twice the camera's half-height below the centre, well out of view.
		lesson.sceneObjectsToMove = new[] { new MFGameController.SceneObjectToMove { objectToMove = Obj("Table"), outsidePosition = new Vector3(0, -10, 0) } };
		PaintState paint = Find<PaintState>();
		paint.lettersName = new[] { "m", "d", "g", "p" };
		// One child per letter name, in the same order as lettersName, so letters[i] matches
		// lettersName[i].
		paint.letters = paint.lettersName.Select(l => Obj(l, paint.transform)).ToArray();
		PresentBox present = Find<PresentBox>();
		Obj("Particles", present.transform).AddComponent<ParticleSystem>();
	}

	// ---------- L22: the laundry ----------
	// Two clothes at (-6,-3) and (-4,-3), the soap at (-2,-3), the machine at (0,0) (clothes come out at (0,-2)),
	// a rope segment with a pin for each cloth at (4,3) and (6,3).

	static void Laundry()
	{
		Camera();
		LaundryController laundry = Find<LaundryController>();
		Find<WashingMachineListener>().LaundryManager = laundry;
		Find<LaundryWashingMachineManager>().OutPosition.position = new Vector3(0, -2, 0);
		string[] items = { "Shirt", "Sock", "Soap" };
		for (int i = 0; i < items.Length; i++)
		{
			// x = -6 + 2i puts Shirt at -6, Sock at -4 and Soap at -2; the first two get the cloth
			// tag and the third the soap tag.
			GameObject item = Obj(items[i], null, new Vector3(-6 + 2 * i, -3, 0), i < 2 ? "LaundryCloth" : "LaundrySoap");
			item.AddComponent<SpriteRenderer>().sprite = Sprite(items[i]);
			item.AddComponent<Rigidbody2D>().isKinematic = true;
			item.AddComponent<PolygonCollider2D>();
			item.AddComponent<AnimalsBlinking>();
			WashableModel model = item.AddComponent<WashableModel>();
			// Gives "Other/90", "Other/91" and "Other/92" for Shirt, Sock and Soap.
			model.Voice = "Other/9" + i;
			model.CleanedSprite = Sprite(items[i] + "Clean");
			model.HangedSprite = Sprite(items[i] + "Hanged");
		}
		for (int i = 0; i < 2; i++)
		{
			// Segments at x=4 and x=6, kinematic so they stay fixed.
			GameObject segment = Obj("Rope" + i, null, new Vector3(4 + 2 * i, 3, 0));
			segment.AddComponent<Rigidbody2D>().isKinematic = true;
			GameObject pin = Obj("Pin" + i, segment.transform, new Vector3(4 + 2 * i, 3, 0));
			Box(pin, 1).isTrigger = true;
			PinListener listener = pin.AddComponent<PinListener>();
			listener.LaundryManager = laundry;
			GameObject clip = Obj("Clip", pin.transform);
			clip.AddComponent<SpriteRenderer>();
			// The same clip is the listener's only pin and is also appended to the rope manager's
			// list, which gains two clips in rope order.
			listener.Pins = new[] { clip };
			Find<LaundryPinRopeManager>().Pins.Add(clip);
		}
	}
}
