/*
 * Builds the BP1, HAS2 and SI2 lesson scenes: each routine makes an orthographic camera, then
 * finds the scene's components by object name or type and fills their references, arrays, child
 * objects, tags and engine components. Child creates an object with its components already
 * attached under a parent, and Marker appends named Image slots to the scene's MarkerManager.
 * Camera and Child are internal and are reused by the tracing setups. Lookups by name come before
 * any deactivation in the same routine, because GameObject.Find does not see inactive objects.
 */
using System.Linq;
using Belsadex.Bravetor.Lessons;
using Belsadex.Bravetor.Lessons.BP;
using Belsadex.Bravetor.Lessons.Context;
using Belsadex.Bravetor.Lessons.L1;
using Belsadex.Bravetor.Lessons.L3;
using UnityEngine;

/// <summary>
/// What the lesson scenes (BP1, HAS2, SI2) hold beyond the scene table: the camera, the editor's
/// references between their objects, arrays, children, tags and engine components. Run by
/// Host.SceneSetups once the table's objects are built, before their Awake.
/// </summary>
public static class LessonScenes
{
	/// <summary>
	/// A missing object makes GameObject.Find return null, and the GetComponent call on it throws.
	/// </summary>
	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	internal static GameObject Child(Component parent, string name, params System.Type[] types) { return Child(parent.gameObject, name, types); }
	internal static GameObject Child(GameObject parent, string name, params System.Type[] types)
	{
		// Passing false to SetParent keeps the local zero transform, so the child sits at the
		// parent's position.
		GameObject go = new GameObject(name, types);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// The scene's main camera, orthographic (the game and tracing scenes have one too).
	internal static void Camera()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.GetComponent<Camera>().orthographic = true;
	}

	/// <summary>
	/// Slots are appended after any existing elements, in argument order, each with an Image.
	/// </summary>
	static MarkerManager Marker(params string[] slots)
	{
		MarkerManager marker = Object.FindObjectOfType<MarkerManager>();
		foreach (string slot in slots) marker.elements.Add(Child(marker, slot, typeof(UnityEngine.UI.Image)));
		return marker;
	}

	public static void BP1()
	{
		Camera();
		Marker("triangle", "square", "circle", "heart");
		BP1Controller game = Find<BP1Controller>("Game");
		game.cowy = Find<PinataAnimal>("Cowy"); game.billy = Find<PinataAnimal>("Billy"); game.lisa = Find<PinataAnimal>("Lisa");
		// Pre-incremented by 4, x runs -4, 0 and 4 for cowy, billy and lisa.
		float x = -8f;
		foreach (PinataAnimal animal in new[] { game.cowy, game.billy, game.lisa })
		{
			animal.transform.position = new Vector3(x += 4f, -2f, 0f);
			animal.gameObject.AddComponent<Animator>();
			Child(animal, "Bubble").AddComponent<HintBubble>();
			// Deactivated after the name lookups above, which could not find it afterwards.
			animal.gameObject.SetActive(false);
		}
		BreakPinataState pinataState = game.GetComponent<BreakPinataState>();
		pinataState.pinata = Child(game, "Pinata");
		Child(pinataState.pinata, "Sprite", typeof(SpriteRenderer));
		pinataState.particle = Child(game, "Particle", typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
		pinataState.objects = Child(game, "Objects");
		pinataState.objects.SetActive(false);
		// Each of the four figures is named after its EGame2Figure value and gets a Food of that
		// same type, with renderer, animator, collider and body.
		for (int i = 0; i < 4; i++)
			Child(pinataState.objects, ((EGame2Figure)i).ToString(), typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(Rigidbody2D)).AddComponent<Food>().type = (EGame2Figure)i;
		PinataMover mover = game.GetComponent<PinataMover>();
		mover.pinata = pinataState.pinata;
		mover.firstRopePoint = Child(game, "RopeFirst", typeof(HingeJoint2D)).transform;
		mover.lastRopePoint = Child(game, "RopeLast", typeof(Rigidbody2D), typeof(BoxCollider2D)).transform;
		// The held element is runtime state: empty in the scene.
		ElementMover elementMover = game.GetComponent<ElementMover>();
		elementMover.enabled = false;
		elementMover.elementTaken = null; elementMover.elementTakenRigidbody = null;
		// The topic is set on the EatFoodState component, not on the controller.
		game.GetComponent<EatFoodState>()._gameTopic = "BP1";
	}

	public static void HAS2()
	{
		Camera();
		HAS2Controller controller = Object.FindObjectOfType<HAS2Controller>();
		controller._gameTopic = "HAS2";
		// The array is indexed by the enum's cast value, so animals[i] has type (EAnimalsHAS2)i.
		controller.animals = new AnimalHAS2[5];
		for (int i = 0; i < 5; i++)
		{
			EAnimalsHAS2 type = (EAnimalsHAS2)i;
			GameObject go = Child(controller, type.ToString(), typeof(Animator), typeof(BoxCollider2D));
			// Cowy gets an extra "Animation" child before its animation component; Elliot gets its
			// own animation component.
			if (type == EAnimalsHAS2.Cowy) { Child(go, "Animation"); go.AddComponent<HAS2CowyAnimations>(); }
			if (type == EAnimalsHAS2.Elliot) go.AddComponent<HAS2ElliotAnimations>();
			AnimalHAS2 animal = go.AddComponent<AnimalHAS2>();
			animal.type = type;
			// Eight spots per animal, named e.g. "Place1Cowy" to "Place8Cowy"; they hang under the
			// controller, not under the animal.
			animal.places = Enumerable.Range(1, 8).Select(p => Child(controller, "Place" + p + type).transform).ToArray();
			go.AddComponent<Belsadex.Utilities.Button>();
			controller.animals[i] = animal;
		}
		controller.markerV2 = Child(controller, "Marker").AddComponent<MarkerV2>();
		controller.m_jai = Child(controller, "Jai", typeof(Animator)).AddComponent<JaiHAS2>();
	}

	// The toy drop: platforms at x -2 and 2 high up, the three finish spots below, the animal at one of them.
	public static void SI2()
	{
		Camera();
		// One marker slot for every EToys name.
		Marker(System.Enum.GetNames(typeof(Belsadex.Bravetor.Lessons.SI.EToys)));
		SI2Controller game = Find<SI2Controller>("Game");
		game._gameTopic = "SI2";
		game.lisa = Find<Game2Animal>("Lisa"); game.billy = Find<Game2Animal>("Billy"); game.cowy = Find<Game2Animal>("Cowy");
		game.lisa.animalName = Character.Lisa; game.billy.animalName = Character.Billy; game.cowy.animalName = Character.Cowy;
		foreach (Game2Animal animal in new[] { game.lisa, game.billy, game.cowy }) animal.gameObject.AddComponent<Animator>();
		game.m_jai.gameObject.AddComponent<Animator>();
		game.platformLeft0.transform.position = new Vector3(-2f, 10f, 0f);
		game.platformRight1.transform.position = new Vector3(2f, 10f, 0f);
		game.walls = new[] { Child(game, "WallLeft", typeof(BoxCollider2D)), Child(game, "WallRight", typeof(BoxCollider2D)) };
		RandomAnimalPosition positions = game.GetComponent<RandomAnimalPosition>();
		positions.posiblePositions = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject finish = Child(game, "Finish" + i, typeof(BoxCollider2D));
			finish.tag = Toy.FINISH_TAG;
			finish.GetComponent<BoxCollider2D>().isTrigger = true;
			// x = 3i - 3 places the finish spots at -3, 0 and 3 on y=-1; each is a trigger
			// carrying the tag Toy checks.
			finish.transform.position = new Vector3(i * 3f - 3f, -1f, 0f);
			positions.posiblePositions[i] = finish.transform;
		}
		// Sets the type on each loaded toy prefab asset, whose name must equal the enum name;
		// instances made from it later in the run carry that type.
		foreach (Belsadex.Bravetor.Lessons.SI.EToys toy in System.Enum.GetValues(typeof(Belsadex.Bravetor.Lessons.SI.EToys)))
			Resources.Load<GameObject>(toy.ToString()).GetComponent<Toy>().type = toy;
	}
}
