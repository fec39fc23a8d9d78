/*
 * Fills in the MF3 conveyor-puzzle scene after Host.BuildScene has built its table objects,
 * through an entry registered in Host.SceneSetups when the module loads. Puzzle sets up a camera,
 * then finds the scene's MF3Controller and PaintState and gives them their values. For each of the
 * four puzzles it builds a board, a set of colour graphics and the piece prefabs that use them.
 * The toy animations and letter rewards are then matched to the same puzzle and letter order.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Belsadex.Bravetor.Lessons.MF;
using Belsadex.Bravetor.Lessons.L20;
using SVGImporter;

/// <summary>
/// What the scene file of the conveyor puzzle (MF3) holds beyond Host's table: the four puzzle boards with
/// their piece prefabs and colour graphics, the toys built from them, Bobby's animator, the letters.
/// </summary>
public static class ConveyorPuzzleLessonScene
{
	/// <summary>Puzzle names, in the order of MF3Controller's toy animations (0 ball, 1 car, 2 doll, 3 teddy).</summary>
	public static readonly string[] Puzzles = { "Ball", "Car", "Doll", "Teddy" };
	/// <summary>
	/// Every colour array and the prefab array of a puzzle have this length; piece i sits at x = -1
	/// + 2i, so two pieces land at x -1 and 1.
	/// </summary>
	public const int PiecesPerPuzzle = 2;

	/// <summary>
	/// The module initializer adds the entry before any scene can be built, so MF3 never loads
	/// without its setup.
	/// </summary>
	[ModuleInitializer]
	internal static void Register()
	{
		// BuildScene runs this only after the table's MF3 objects exist, which the
		// FindObjectOfType calls below rely on.
		Host.SceneSetups["MF3"] = Puzzle;
	}

	static GameObject Obj(string name, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		// This is set after parenting, so it is a world position whether or not there is a parent.
		go.transform.position = position;
		return go;
	}

	static SVGAsset Svg(string name)
	{
		SVGAsset a = ScriptableObject.CreateInstance<SVGAsset>();
		a.name = name;
		return a;
	}

	// Camera at the origin; the boards at (0,2) (4 x 6, a slot for each piece), the belt along y = -4.5.
	static void Puzzle()
	{
		GameObject cam = Obj("Main Camera", null, new Vector3(0, 0, -10));
		cam.tag = "MainCamera";
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 5;

		MF3Controller lesson = UnityEngine.Object.FindObjectOfType<MF3Controller>();
		lesson._gameTopic = "MF3";
		lesson.dragSystemTag = new[] { "Piece" };
		lesson.bobbyAnimator.runtimeAnimatorController = new RuntimeAnimatorController { clips = new[] { new AnimationClip { name = "BobbyNo_2", length = 1f } } };
		ParticleSystem.MainModule stars = lesson.m_particleSystem.main;
		stars.duration = 1f;
		lesson.puzzles = Puzzles.Select(name =>
		{
			GameObject board = Obj(name, null, new Vector3(0, 2, 0));
			board.AddComponent<PuzzleScheme>();
			board.AddComponent<SVGRenderer>();
			board.AddComponent<BoxCollider2D>().size = new Vector2(6, 4);
			MF3Controller.PieceColors colors = new MF3Controller.PieceColors
			{
				bluePieces = Enumerable.Range(0, PiecesPerPuzzle).Select(i => Svg(name + "Blue" + i)).ToArray(),
				greenPieces = Enumerable.Range(0, PiecesPerPuzzle).Select(i => Svg(name + "Green" + i)).ToArray(),
				redPieces = Enumerable.Range(0, PiecesPerPuzzle).Select(i => Svg(name + "Red" + i)).ToArray(),
				yellowPieces = Enumerable.Range(0, PiecesPerPuzzle).Select(i => Svg(name + "Yellow" + i)).ToArray(),
			};
			GameObject[] prefabs = Enumerable.Range(0, PiecesPerPuzzle).Select(i =>
			{
				// Slot i on the board for piece i: the slots sit at x -1 and 1, y 2.
				Obj("Piece" + i, board.transform, new Vector3(-1 + 2 * i, 2, 0));
				GameObject piece = Host.Prefab("MF3/" + name + "/Piece" + i, typeof(PiecePlacement), typeof(MeshRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SVGRenderer));
				piece.tag = "Piece";
				// Pieces start with their blue graphic.
				piece.GetComponent<SVGRenderer>().vectorGraphics = colors.bluePieces[i];
				return piece;
			}).ToArray();
			return new MF3Controller.Puzzle { name = name, gameObject = board, prefabs = prefabs, pieceColors = colors };
		}).ToArray();
		// The indices follow the Puzzles order, so toys[0] is the ball and toys[3] the teddy.
		GameObject[] toys = Puzzles.Select(name => Host.Prefab("MF3/" + name + "Animation", typeof(AfterPuzzleAnimation), typeof(SpriteRenderer), typeof(Animator))).ToArray();
		lesson.ballAnimation = toys[0];
		lesson.carAnimation = toys[1];
		lesson.dollAnimation = toys[2];
		lesson.teddyAnimation = toys[3];

		PaintState paint = UnityEngine.Object.FindObjectOfType<PaintState>();
		paint.lettersName = new[] { "b", "c", "t" };
		paint.letters = paint.lettersName.Select(l => Obj(l, paint.transform, Vector3.zero)).ToArray();
		// One reward per letter, all placed at (6, 3).
		lesson.lettersRewards = paint.lettersName.Select(l => Obj("Reward" + l, null, new Vector3(6, 3, 0))).ToArray();
	}
}
