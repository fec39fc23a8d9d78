/*
 * Runs a conveyor-belt puzzle lesson in which the child drags pieces of the target color off a
 * moving belt into a puzzle outline, then earns a letter reward. Start enters a coroutine-driven
 * state machine: an intro with the Bobby character, a first round on puzzle 0, a celebration
 * animation, a second random puzzle, and then a letter stage before NextObjective starts further
 * rounds. Piece spawning, recycling and color assignment share the lists piecesInstantiated and
 * piecesLeftGood and the anchors lastPieceInstantiated and pieceRepositioned. The static
 * DragSystem.onMouseUp and PuzzleScheme.onCorrectPiece events feed drops back into the controller,
 * and results reach the game manager through SendMessage calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;
using System;
using Belsadex.Bravetor.Model;

namespace Belsadex.Bravetor.Lessons.L20
{
    /// <summary>
    /// Overrides the base class's lesson callbacks (B1, CO1, FA1, G1–G3 and the others) to drive
    /// Bobby's animator, voice clips and the belt. It also supplies the public hooks BobbyTouch,
    /// RepositionPiece and wrongColor, and the handler afterPuzzleAnimationEnded.
    /// </summary>
    public class MF3Controller : Belsadex.Bravetor.Lessons.MF.MFGameController
    {

        #region Booster
        /// <summary>
        /// Gap in seconds added after a voice clip's length before the next sound or step starts.
        /// </summary>
        public const float TIME_BETWEEN_SOUNDS = 0.3f;

        /// <summary>
        /// Set by playSoundPhonema and cleared by stopSoundPhonema. A running playChildVoice
        /// coroutine checks it before each repeat, so it can stop partway through.
        /// </summary>
        private bool soundPhonemaPlaying = false;
        /// <summary>
        /// Number of times the second-variant letter clip is played after the letter name in each
        /// playChildVoice cycle.
        /// </summary>
        private const short PHONICS_REPEATS = 3;
        #endregion


        public Animator bobbyAnimator;
        public FollowObjective bobbyFollowObjective;
        public GameObject bobbyCollision;

        [HeaderAttribute("Drag System")]
        public DragSystem dragSystem;
        /// <summary>
        /// Speed passed to belt.SetPlatformSpeed whenever the belt restarts. Dragging and FA1 set
        /// the speed to 0 in the meantime.
        /// </summary>
        public int beltSpeed = 4;
        /// <summary>
        /// Tags passed to DragSystem.DragRaycast, which limit what a press can pick up.
        /// </summary>
        public string[] dragSystemTag;

        [HeaderAttribute("Puzzles")]
        public Puzzle[] puzzles;
        [Serializable]
        public class Puzzle
        {
            /// <summary>
            /// The name also builds the voice path "Topics/&lt;name&gt;" in G1–G3, so the matching
            /// clip must exist.
            /// </summary>
            [Tooltip("Put here the puzzle name. [Important]: It need to match the folder name of the puzzles resource folder")]
            public string name = "MISSING NAME";
            /// <summary>
            /// Scene object that carries the PuzzleScheme and SVGRenderer used while this puzzle is
            /// active.
            /// </summary>
            public GameObject gameObject;
            /// <summary>
            /// Piece prefabs. Their array index is the piece identity stored in piecesLeftGood, and
            /// SetPieceColor relies on a prefab's starting graphic being found in bluePieces.
            /// </summary>
            public GameObject[] prefabs;
            public PieceColors pieceColors;
        }

        /// <summary>
        /// Four parallel arrays. Entry i of every color array is the same piece shape, so the index
        /// found in bluePieces picks the matching graphic in any other color.
        /// </summary>
        [Serializable]
        public class PieceColors
        {
            public SVGImporter.SVGAsset[] bluePieces;
            public SVGImporter.SVGAsset[] greenPieces;
            public SVGImporter.SVGAsset[] redPieces;
            public SVGImporter.SVGAsset[] yellowPieces;
        }

        [HeaderAttribute("Conveyor Belt")]
        public ConveyorBelt belt;

        /// <summary>
        /// Moved down 15 units together with the belt when the letter stage starts, and back up in
        /// later PLAY states.
        /// </summary>
        public GameObject[] rollers;

        [HeaderAttribute("Wood")]
        public GameObject wood;

        [HeaderAttribute("Animations After Construction")]
        public GameObject carAnimation;
        public GameObject ballAnimation;
        public GameObject teddyAnimation;
        public GameObject dollAnimation;

        /// <summary>
        /// Puzzle indices still available for GetRandomPuzzle. Index 0 is left out because the
        /// first round always uses puzzle 0.
        /// </summary>
        private List <int> puzzlesLeft;
        /// <summary>
        /// Colors not yet used. Each puzzle draws one without replacement, so four draws empty it.
        /// </summary>
        private List <ColorName> colorsLeft;
        /// <summary>
        /// Every piece currently on the belt, both good and bad. Spawning appends to it, and
        /// correct placements or recycling of bad pieces remove from it.
        /// </summary>
        public List<GameObject> piecesInstantiated;
        /// <summary>
        /// Most recently spawned piece. New spawns and the first recycle line up behind it.
        /// </summary>
        private GameObject lastPieceInstantiated;
        /// <summary>
        /// Parent for all belt pieces at z = -1. Pieces take its z so they draw in front of the
        /// belt.
        /// </summary>
        private GameObject conveyorParent;

        private PuzzleScheme puzzleScheme;

        /// <summary>
        /// Anchor for the next piece added at the back of the queue. Spawning and recycling both
        /// update it.
        /// </summary>
        private GameObject pieceRepositioned;
        /// <summary>
        /// World position of the piece when it was pressed. A rejected drop tweens back here.
        /// </summary>
        private Vector3 dragPiecePosition;

        /// <summary>
        /// Index into puzzles for the current round, from 0 to 3. It also chooses the after-puzzle
        /// animation.
        /// </summary>
        private int puzzleNumber;
        private ColorName selectedColor;

        /// <summary>
        /// Length of the return tween. disableAnimatorFA1 also waits this long before stopping the
        /// belt, so the piece is back before the belt halts.
        /// </summary>
        private float timeRecolocateInOriginalPosition = 0.25f;
        /// <summary>
        /// False until the first recycle. That first recycle anchors to lastPieceInstantiated, and
        /// later ones anchor to pieceRepositioned.
        /// </summary>
        private bool firstTime;
        /// <summary>
        /// Gap in world units left between the facing edges of neighbouring pieces.
        /// </summary>
        private float separationBetweenPieces = 3;

        /// <summary>
        /// Prefab indices of the current puzzle not yet spawned as target-color pieces. When a
        /// correct piece lands and the list is empty, the puzzle ends.
        /// </summary>
        private List<int> piecesLeftGood;
        /// <summary>
        /// The three colors other than the puzzle's. Distractor pieces draw their color from here.
        /// </summary>
        private List<ColorName> randomColors;

        /// <summary>
        /// Set when a correct placement spawns one extra bad piece. The next bad piece that reaches
        /// RepositionPiece is destroyed and the flag clears, which keeps the belt's piece count
        /// steady.
        /// </summary>
        private bool correct;

        public GameObject[] lettersRewards;

        private float timeOffset;

        void Awake()
        {
            // Static events are subscribed in Awake, so they are connected before Start runs and
            // before any drag.
            DragSystem.onMouseUp += OnMouseUp;
            PuzzleScheme.onCorrectPiece += OnCorrectPiece;
        }

        enum STATE_MACHINE
        {
            INITIAL_ENTER,
            INITIAL_PLAY,
            HAPPY,
            LETTER,
            ENTER,
            PLAY,
            PRE_LETTER
        }

        /// <summary>
        /// Updated in changeToState before the state's coroutine starts, and set early by
        /// BobbyTouch to block repeat touches.
        /// </summary>
        STATE_MACHINE m_actualState;

        public ParticleSystem m_particleSystem;

        protected override void Start()
        {
            // Hands 3 to the base controller's Register.
            Register (3);
            dragSystem.SetSpeed (300);
            dragSystem.SetDamping (15);
            // Puzzle 0 is missing here because toInitialPlayState always sets it up first.
            puzzlesLeft = new List<int> { 1, 2, 3 };
            colorsLeft = new List<ColorName> { ColorName.Blue, ColorName.Green, ColorName.Red, ColorName.Yellow };
            piecesInstantiated = new List<GameObject>();
            piecesLeftGood = new List<int>();
            // Created at runtime, so it exists before the first SetPieceTransform parents pieces
            // to it.
            conveyorParent = new GameObject("Conveyor Parent");
            conveyorParent.transform.position = new Vector3(0, 0, -1);
            _gameManager.SendMessage("StartLesson");
            changeToState(STATE_MACHINE.INITIAL_ENTER);
        }

        void Update()
        {
            Drag();
        }

        /// <summary>
        /// Polled each frame. On the frame the mouse is pressed over a "Piece", it stops the whole
        /// belt and remembers where the piece started, so a rejected drop can return there.
        /// </summary>
        private void Drag ()
        {
            RaycastHit2D hit = dragSystem.DragRaycast(dragSystemTag);
            if (hit.collider != null && Input.GetKeyDown(KeyCode.Mouse0))
            {
                if (hit.collider.tag == "Piece")
                {
                    belt.SetPlatformSpeed(0);
                    dragPiecePosition = hit.transform.position;
                }
            }
        }

        /// <summary>
        /// Handler for the drop event. If the puzzle outline does not accept the piece's collider,
        /// the piece tweens back and the belt restarts.
        /// </summary>
        private void OnMouseUp (GameObject objectDrag)
        {
            if (!puzzleScheme.tryColocatePiece(objectDrag.GetComponent<Collider2D>()))
                MoveObjectToOriginalPosition(objectDrag);
        }

        private void DeactivePuzzles()
        {
            for (int i = 0; i < puzzles.Length; i++)
            {
                puzzles[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift indices that are still to be visited.
        /// </summary>
        private void CleanPieces ()
        {
            for (int i = (piecesInstantiated.Count - 1); i >= 0; i--)
            {
                Destroy(piecesInstantiated[i].gameObject);
                piecesInstantiated.RemoveAt(i);
            }
        }

        /// <summary>
        /// Order matters here: startObjective tells the game manager the color first, then all
        /// puzzles are hidden and only the chosen one is shown. The outline graphic is loaded from
        /// "Puzzles/&lt;name&gt;/&lt;Color&gt;.asset". Every prefab index is added as a pending
        /// good piece, and randomColors is rebuilt without the target color. For example, with Red
        /// it becomes Blue, Green and Yellow.
        /// </summary>
        private void SetPuzzle (int number, ColorName color)
        {
            startObjective(color);
            DeactivePuzzles();
            selectedColor = color;
            puzzleNumber = number;
            puzzleScheme = puzzles[number].gameObject.GetComponent<PuzzleScheme>();
            puzzleScheme.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourcesMgr.instance.LoadFromBundle<SVGImporter.SVGAsset>("Assets/Images/Game/Graphics/Resources/Puzzles/" + puzzles[number].name + "/" + color.ToString() + ".asset", Bundle.Type.other);
            puzzleScheme.puzzleColor = color;
            puzzleScheme.controller = this;
            puzzleScheme.gameObject.SetActive(true);
            for (int i = 0; i < puzzles[number].prefabs.Length; i++)
            {
                piecesLeftGood.Add(i);
            }
            randomColors = new List<ColorName> { ColorName.Blue, ColorName.Green, ColorName.Red, ColorName.Yellow };
            randomColors.Remove(color);
        }

        /// <summary>
        /// Draws and removes an entry. With puzzlesLeft = {1,2,3} and Range returning 1, it yields
        /// puzzle 2 and leaves {1,3}.
        /// </summary>
        private int GetRandomPuzzle()
        {
            int index = UnityEngine.Random.Range(0, puzzlesLeft.Count);
            int result = puzzlesLeft[index];

            puzzlesLeft.RemoveAt(index);

            return result;
        }

        /// <summary>
        /// Same draw-without-replacement pattern as GetRandomPuzzle, applied to colors.
        /// </summary>
        private ColorName GetRandomColor()
        {
            int index = UnityEngine.Random.Range(0, colorsLeft.Count);

            ColorName result = colorsLeft[index];

            colorsLeft.RemoveAt(index);

            return result;
        }

        /// <summary>
        /// Starts a round with one target-color piece at the front of the belt and five distractors
        /// queued behind it.
        /// </summary>
        private void InstantiatePieces ()
        {
            CleanPieces ();
            GenerateGoodRandom();
            GenerateBadRandom (5);
        }

        /// <summary>
        /// Picks a random pending prefab index, removes it so that shape is spawned only once per
        /// puzzle, colors it with the puzzle's color, and makes Bobby follow it.
        /// </summary>
        private GameObject GenerateGoodRandom()
        {
            int index = UnityEngine.Random.Range(0, piecesLeftGood.Count);

            GameObject piece = Instantiate(puzzles[puzzleNumber].prefabs[piecesLeftGood[index]]);

            piecesLeftGood.RemoveAt(index);

            SetPieceColor(piece, puzzleScheme.puzzleColor);

            SetPieceTransform(piece);

            bobbyFollowObjective.target = piece;

            return piece;
        }
       
        /// <summary>
        /// Each distractor is a prefab from the current puzzle given a random color other than the
        /// target, so its shape may match while its color does not.
        /// </summary>
        private void GenerateBadRandom(int quantity)
        {
            for (int i = 0; i < quantity; i++)
            {
                int index = UnityEngine.Random.Range(0, piecesLeftGood.Count);
                GameObject piece = Instantiate(puzzles[puzzleNumber].prefabs[index]);
                int distinctColor = UnityEngine.Random.Range(0, randomColors.Count);
                ColorName puzzleColor = randomColors[distinctColor];

                SetPieceColor(piece, puzzleColor);

                SetPieceTransform(piece);
            }
        }

        /// <summary>
        /// Gravity is turned off so the piece rides the belt instead of falling. The y value, -5
        /// plus the half-height, sets the piece's bottom on the line y = -5.
        /// </summary>
        private void SetPieceTransform(GameObject piece)
        {
            Rigidbody2D rb2d = piece.GetComponent<Rigidbody2D>();
            
            rb2d.gravityScale = 0;
            piece.transform.SetParent(conveyorParent.transform);

            var conveyorZPos = conveyorParent.transform.position.z;
            // The first piece starts at x = -11.5. Each later piece goes to the left of its
            // anchor: anchor.x - 3 - piece.extents.x - anchor.extents.x. For example, an anchor at
            // -11.5 with half-width 1 and a new piece with half-width 0.5 gives x = -16.
            if (piecesInstantiated.Count == 0)
            {
                piece.transform.position = new Vector3(-11.5f, -5 + piece.GetComponent<MeshRenderer>().bounds.extents.y, conveyorZPos);
            }
            else
            {
                // Without a recent correct placement the anchor is the last spawn. Otherwise it is
                // the last repositioned piece, because recycling may have moved a different piece
                // to the back.
                if (!correct)
                {
                    piece.transform.position = new Vector3(lastPieceInstantiated.transform.position.x - separationBetweenPieces - piece.GetComponent<MeshRenderer>().bounds.extents.x - lastPieceInstantiated.GetComponent<MeshRenderer>().bounds.extents.x, -5 + piece.GetComponent<MeshRenderer>().bounds.extents.y, conveyorZPos);
                }

                else
                {
                    piece.transform.position = new Vector3(pieceRepositioned.transform.position.x - separationBetweenPieces - piece.GetComponent<MeshRenderer>().bounds.extents.x - pieceRepositioned.GetComponent<MeshRenderer>().bounds.extents.x, -5 + piece.GetComponent<MeshRenderer>().bounds.extents.y, conveyorZPos);
                }
            }
            piecesInstantiated.Add(piece);
            lastPieceInstantiated = piece;
            pieceRepositioned = piece;
        }

        /// <summary>
        /// Finds which shape the piece shows by matching its current graphic in bluePieces. If
        /// nothing matches, index stays 0, and if there are duplicates the last match wins. It then
        /// swaps in the same index from the requested color's array and records the color on
        /// PiecePlacement, which is what later color checks read.
        /// </summary>
        private void SetPieceColor(GameObject pieceObject, ColorName color)
        {
            int index = 0;
            for (int i = 0; i < puzzles[puzzleNumber].pieceColors.bluePieces.Length; i++)
            {
                if (puzzles[puzzleNumber].pieceColors.bluePieces[i] == pieceObject.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics)
                {
                    index = i;
                }
            }
            switch (color)
            {
                case ColorName.Blue:
                    pieceObject.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = puzzles[puzzleNumber].pieceColors.bluePieces[index];
                    break;

                case ColorName.Green:
                    pieceObject.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = puzzles[puzzleNumber].pieceColors.greenPieces[index];
                    break;

                case ColorName.Red:
                    pieceObject.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = puzzles[puzzleNumber].pieceColors.redPieces[index];
                    break;

                case ColorName.Yellow:
                    pieceObject.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = puzzles[puzzleNumber].pieceColors.yellowPieces[index];
                    break;
            }
            pieceObject.GetComponent<PiecePlacement>().pieceColor = color;
        }

        /// <summary>
        /// Velocity is cleared so physics does not fight the tween. The belt restarts only in
        /// OnComplete, once the piece is back in place.
        /// </summary>
        private void MoveObjectToOriginalPosition (GameObject piece)
        {
            Rigidbody2D rb2d = piece.GetComponent<Rigidbody2D>();
            rb2d.gravityScale = 0;
            rb2d.velocity = Vector2.zero;

            piece.transform.DOMove (dragPiecePosition, timeRecolocateInOriginalPosition).OnComplete(() =>
            {
                belt.SetPlatformSpeed(beltSpeed);
            });
        }

        /// <summary>
        /// Recycles a piece onto the back of the belt queue, keeping its y. Bad pieces go behind
        /// the current anchor. The target-color piece trades x with the nearest-to-screen
        /// off-screen piece, which then goes to the back, so the needed piece comes back into view
        /// sooner.
        /// </summary>
        public void RepositionPiece (GameObject piece)
        {
            var piecePlacement = piece.GetComponent<PiecePlacement>();

            // Removes the extra bad piece added by OnCorrectPiece instead of recycling it.
            if (correct && piecePlacement.pieceColor != selectedColor)
            {
                piecesInstantiated.Remove (piece);
                Destroy (piece);
                correct = false;
            }

            else
            {
                var conveyorZPos = conveyorParent.transform.position.z;
                if (piecePlacement.pieceColor != selectedColor)
                {
                    // The position only changes if the piece is in piecesInstantiated.
                    for (int i = 0; i < piecesInstantiated.Count; i++)
                    {
                        if (piecesInstantiated[i] == piece)
                        {

                            if (!firstTime)
                            {
                                piece.transform.position = new Vector3(lastPieceInstantiated.gameObject.transform.position.x - separationBetweenPieces - piece.GetComponent<MeshRenderer>().bounds.extents.x - lastPieceInstantiated.gameObject.GetComponent<MeshRenderer>().bounds.extents.x, piece.transform.position.y, conveyorZPos);
                                pieceRepositioned = piece;
                                firstTime = true;
                            }

                            else
                            {
                                piece.transform.position = new Vector3(pieceRepositioned.gameObject.transform.position.x - separationBetweenPieces - piece.GetComponent<MeshRenderer>().bounds.extents.x - pieceRepositioned.gameObject.GetComponent<MeshRenderer>().bounds.extents.x, piece.transform.position.y, conveyorZPos);
                                pieceRepositioned = piece;
                            }
                        }
                    }
                }

                else
                {
                    // Among pieces outside the camera view, other than this one, it keeps the one
                    // with the largest x, which is the one closest to the visible area of the
                    // leftward queue.
                    GameObject minorPiece = null;
                    var minorX = float.MinValue;
                    for (int i = 0; i < piecesInstantiated.Count; i++)
                    {
                        if (!pieceVisible(piecesInstantiated[i].gameObject, Camera.main))
                        {
                            if (piecesInstantiated[i] != piece)
                            {
                                if (piecesInstantiated[i].gameObject.transform.position.x > minorX)
                                {
                                    minorPiece = piecesInstantiated[i];
                                    minorX = piecesInstantiated[i].gameObject.transform.position.x;
                                }
                            }
                        }
                    }

                    // After the swap, piece refers to the displaced piece, so the anchoring below
                    // moves that piece to the back instead.
                    if (minorPiece != null)
                    {
                        var pos = minorPiece.transform.position;
                        pos.y = piece.transform.position.y;
                        piece.transform.position = pos;
                        piece = minorPiece;
                    }

                    if (!firstTime)
                    {
                        piece.transform.position = new Vector3(lastPieceInstantiated.gameObject.transform.position.x - separationBetweenPieces - piece.GetComponent<MeshRenderer>().bounds.extents.x - lastPieceInstantiated.gameObject.GetComponent<MeshRenderer>().bounds.extents.x, piece.transform.position.y, conveyorZPos);
                        pieceRepositioned = piece;
                        firstTime = true;
                    }

                    else
                    {
                        piece.transform.position = new Vector3(pieceRepositioned.gameObject.transform.position.x - separationBetweenPieces - piece.GetComponent<MeshRenderer>().bounds.extents.x - pieceRepositioned.gameObject.GetComponent<MeshRenderer>().bounds.extents.x, piece.transform.position.y, conveyorZPos);
                        pieceRepositioned = piece;
                    }

                }
            }
        }

        /// <summary>
        /// Tests the Collider2D bounds against the camera frustum, so a piece counts as visible if
        /// any part of its box is inside the view.
        /// </summary>
        private bool pieceVisible(GameObject go, Camera cam)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
            if (GeometryUtility.TestPlanesAABB(planes, go.GetComponent<Collider2D>().bounds))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A correct placement with good pieces still pending restarts the belt, drops the placed
        /// piece from the belt list and adds one good and one bad piece. If none are pending, the
        /// puzzle is complete.
        /// </summary>
        private void OnCorrectPiece (GameObject correctPiece)
        {
            if (piecesLeftGood.Count > 0)
            {
                belt.SetPlatformSpeed(beltSpeed);
                for (int i = 0; i < piecesInstantiated.Count; i++)
                {
                    if (piecesInstantiated[i] == correctPiece)
                    {
                        piecesInstantiated.RemoveAt(i);
                    }
                }

                correct = true;

                GenerateGoodRandom();
                GenerateBadRandom(1);
            }

            else
            {
                onPuzzleEnded();
            }
        }

        /// <summary>
        /// Editor context-menu action that orders each puzzle's prefabs by object name. It changes
        /// which prefab each index refers to.
        /// </summary>
        [ContextMenu("Sort Prefabs")]
        private void Sort()
        {
            for (int i = 0; i < puzzles.Length; i++)
            {
                puzzles[i].prefabs = puzzles[i].prefabs.OrderBy(go => go.name).ToArray();
            }
        }

        #region Utils

        private void backButton()
        {
            BackPressed();
        }

        /// <summary>
        /// Exits through the game manager first, then through AppController with true.
        /// </summary>
        public override void ExitGame()
        {
            _gameManager.Exit();
            AppController.GetInstance().ExitGame(true);
        }

        #endregion

        #region Lesson Functions
        public override float B1()
        {
            DebugSystem.Log("B1");
            return 0;
        }

        public override float B2()
        {
            DebugSystem.Log("B2");
            return 0;
        }

        /// <summary>
        /// Plays the happy trigger and one of four praise clips chosen at random, then enters
        /// HAPPY. The return value is the clip length in seconds, which tells the caller how long
        /// the feedback lasts.
        /// </summary>
        public override float CO1(int timesRight)
        {
            DebugSystem.Log("co1");
            bobbyAnimator.enabled = true;
            bobbyAnimator.SetTrigger("happy");
            int rnd = UnityEngine.Random.Range (0, 4);
			Belsadex.Bravetor.Core.Audio.Audio sound;
			switch (rnd)
			{
				case 0:
					sound = AudioEngine.Voice ("CO1/60", "", "").SetFormat (AudioFormat.mp3).Play (false);
					break;
				case 1:
					sound = AudioEngine.Voice ("CO1/61", "", "").SetFormat (AudioFormat.mp3).Play (false);
					break;
				case 2:
					sound = AudioEngine.Voice ("CO1/63", "", "").SetFormat (AudioFormat.mp3).Play (false);
					break;
				default:
					sound = AudioEngine.Voice ("CO1/64", "", "").SetFormat (AudioFormat.mp3).Play (false);
					break;
			}
			changeToState (STATE_MACHINE.HAPPY);
            return sound.settings.clip.length;
        }

        public override float CU1(int timesWrong)
        {
            DebugSystem.Log("cu1");
            return 0;
        }

        public override float E1()
        {
            DebugSystem.Log("E1");
            return 0;
        }

        /// <summary>
        /// Plays the "nono" trigger and returns the length of the clip named "BobbyNo_2", or 0 if
        /// the controller has no clip by that name. The coroutine stops the belt while the
        /// animation plays.
        /// </summary>
        public override float FA1(int timesWrong)
        {
            DebugSystem.Log("FA1");
            bobbyAnimator.enabled = true;
            bobbyAnimator.SetTrigger("nono");
            AnimationClip[] clips = bobbyAnimator.runtimeAnimatorController.animationClips;
            float timeToEnd = 0;

            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i].name == "BobbyNo_2")
                    timeToEnd = clips[i].length;
            }

            StartCoroutine(disableAnimatorFA1(timeToEnd));
            return timeToEnd;
        }

        /// <summary>
        /// The first wait equals the return tween, so the belt stops only after a rejected piece is
        /// back. The second wait covers the rest of the clip. After that the animator is disabled
        /// and the belt restarts.
        /// </summary>
        private IEnumerator disableAnimatorFA1(float time)
        {
            yield return new WaitForSeconds(timeRecolocateInOriginalPosition);
            belt.SetPlatformSpeed(0);
            yield return new WaitForSeconds(time - timeRecolocateInOriginalPosition);
            bobbyAnimator.enabled = false;
            belt.SetPlatformSpeed(beltSpeed);
        }

        /// <summary>
        /// Returns 0 at once, while the coroutine plays its clips in sequence.
        /// </summary>
        public override float G1()
        {
            DebugSystem.Log ("G1");
            StartCoroutine(G1_Ienumerator());
            return 0;
        }
        /// <summary>
        /// Each wait lasts as long as the clip just started, so the intro clip, the color name and
        /// the puzzle name play back to back with no overlap.
        /// </summary>
        private IEnumerator G1_Ienumerator()
        {
            yield return new WaitForSeconds(AudioEngine.Voice("Other/174", "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + selectedColor.ToString(), "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + puzzles[puzzleNumber].name, "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
        }

        public override float G2()
        {
            DebugSystem.Log("G2");
            StartCoroutine(G2_Ienumerator());
            return 0;
        }

        /// <summary>
        /// Same chaining as G1_Ienumerator, but with a different opening clip.
        /// </summary>
        private IEnumerator G2_Ienumerator()
        {
            yield return new WaitForSeconds(AudioEngine.Voice("Other/161", "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + selectedColor.ToString(), "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + puzzles[puzzleNumber].name, "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
        }

        public override float G3()
        {
            DebugSystem.Log("G3");
            StartCoroutine(G3_Ienumerator());
            return 0;
        }

        /// <summary>
        /// Five clips in sequence: two openers, the color, the puzzle name and a closing clip.
        /// </summary>
        private IEnumerator G3_Ienumerator()
        {
            yield return new WaitForSeconds(AudioEngine.Voice("Other/160", "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Other/161", "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + selectedColor.ToString(), "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + puzzles[puzzleNumber].name, "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
            yield return new WaitForSeconds(AudioEngine.Voice("Other/183", "", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length);
        }

        /// <summary>
        /// Stops the repeating letter sound first, so it does not carry into the next round. When
        /// round equals totalObjectives, the lesson exits after 3 seconds. Otherwise the next round
        /// starts in ENTER after 1.5 seconds.
        /// </summary>
        public override IEnumerator NextObjective()
        {
            stopSoundPhonema();
            var lastRound = round == totalObjectives;
            if(!lastRound)
            {
                yield return new WaitForSeconds (1.5f);
                changeToState(STATE_MACHINE.ENTER);
            }
            else
            {
                yield return new WaitForSeconds (3f);
                backButton ();
            }
        }

        /// <summary>
        /// Plays one of three praise clips, runs the base reward coroutine alongside it, then waits
        /// for the clip plus 0.3 seconds before starting the repeating letter sound.
        /// </summary>
        public override IEnumerator RewardEarned()
        {
            float delay = 0;

            int rnd = UnityEngine.Random.Range (0, 3);
            switch (rnd)
            {
                case 0:
                    delay = AudioEngine.Voice("CO1/60", "", "").SetFormat(AudioFormat.mp3).Play(false).GetLength();
                    break;
                case 1:
                    delay = AudioEngine.Voice("CO1/61", "", "").SetFormat(AudioFormat.mp3).Play(false).GetLength();
                    break;
                case 2:
                    delay = AudioEngine.Voice("CO1/63", "", "").SetFormat(AudioFormat.mp3).Play(false).GetLength();
                    break;
                default:
                    break;
            }

            StartCoroutine(base.RewardEarned ());

            yield return new WaitForSeconds(delay + TIME_BETWEEN_SOUNDS);

            playSoundPhonema();
        }

        /// <summary>
        /// CancelInvoke stops future ten-second repeats. Clearing the flag makes a cycle already
        /// running exit before its next repeat.
        /// </summary>
        private void stopSoundPhonema()
        {
            soundPhonemaPlaying = false;
            CancelInvoke("playChildVoiceWrapper");
        }
		
		/// <summary>
		/// Starts a cycle right away and then one every 10 seconds, until stopSoundPhonema runs.
		/// </summary>
		private void playSoundPhonema()
		{
			soundPhonemaPlaying = true;
			InvokeRepeating("playChildVoiceWrapper", 0, 10);
		}
		
		private void playChildVoiceWrapper()
		{
			StartCoroutine(playChildVoice());
		}
		
		/// <summary>
		/// Plays the letter name for the current round, waits its length plus 0.3 seconds, then
		/// plays the "&lt;letter&gt;2" clip up to three times, 0.6 seconds apart.
		/// </summary>
		private IEnumerator playChildVoice()
		{	
            yield return new WaitForSeconds(AudioEngine.Voice("Other/" + paintState.lettersName[round], "", "").SetFormat(AudioFormat.wav).Play(false).settings.clip.length + TIME_BETWEEN_SOUNDS);

            for (int i = 0; i < PHONICS_REPEATS; i++)
            {
                if (!soundPhonemaPlaying)
                    yield break;

                if (round < paintState.lettersName.Length)
                {
                    AudioEngine.Voice("Other/" + paintState.lettersName[round] + "2", "", "").SetFormat(AudioFormat.wav).Play(false);
                    yield return new WaitForSeconds(0.6f);
                }

            }
        }
        #endregion

        #region Lesson Utilities

        /// <summary>
        /// SendMessage is used only when a game manager is present. "Correct" is sent before
        /// "FinishObjective".
        /// </summary>
        private void onPuzzleEnded ()
        {
            if (_gameManager)
            {
                _gameManager.SendMessage ("Correct");
                _gameManager.SendMessage ("FinishObjective");
            }
        }

        /// <summary>
        /// Public hook that reports a wrong answer to the game manager, if one is present, and logs
        /// it.
        /// </summary>
        public void wrongColor ()
        {
            if (_gameManager)
            {
                _gameManager.SendMessage ("Incorrect");
            }
            Debug.Log ("wrong color");
        }

        /// <summary>
        /// Sends the color's enum name as the objective parameter.
        /// </summary>
        private void startObjective (ColorName c)
        {
            if (_gameManager)
            {
                _gameManager.SendMessage ("StartObjective", c.ToString () );
            }
        }

        #endregion

        #region State Machine

        /// <summary>
        /// Acts only in INITIAL_ENTER. The state is set at once, so a second call, whether a later
        /// tap or the timer in toInitialEnterState, does nothing. It also stops playInitialVoice
        /// from playing its second clip.
        /// </summary>
        public void BobbyTouch()
        {
            if (m_actualState == STATE_MACHINE.INITIAL_ENTER)
            {
                m_actualState = STATE_MACHINE.INITIAL_PLAY;
                bobbyAnimator.SetTrigger("idle");
                StartCoroutine(bobbyTouchEnumerator());
            }
        }

        /// <summary>
        /// The short wait lets the idle trigger start before play begins. Moving the collider to
        /// "Ignore Raycast" stops later taps from reaching Bobby.
        /// </summary>
        private IEnumerator bobbyTouchEnumerator()
        {
            yield return new WaitForSeconds(0.2f);
            changeToState(STATE_MACHINE.INITIAL_PLAY);
			bobbyCollision.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }

        /// <summary>
        /// Chooses the state's coroutine and records the new state before starting it, so the
        /// coroutine's code before its first yield already sees the new state. HAPPY, LETTER and
        /// PLAY get 0.5 seconds for their tweens, and PRE_LETTER gets 2 seconds.
        /// </summary>
        private void changeToState(STATE_MACHINE newState)
        {
            IEnumerator enumerator = null;
            float delay = 0.5f;

            switch (newState)
            {
                case STATE_MACHINE.INITIAL_ENTER:
                    enumerator = toInitialEnterState();
                    break;

                case STATE_MACHINE.INITIAL_PLAY:
                    enumerator = toInitialPlayState();
                    break;

                case STATE_MACHINE.HAPPY:
                    enumerator = toHappyState(delay);
                    break;

                case STATE_MACHINE.LETTER:
                    enumerator = toLetterState(delay);
                    break;

                case STATE_MACHINE.ENTER:
                    enumerator = toEnterState();
                    break;


                case STATE_MACHINE.PLAY:
                    enumerator = toPlay(delay);
                    break;

                case STATE_MACHINE.PRE_LETTER:
                    enumerator = toPreLetter(2f);
                    break;
            }

            m_actualState = newState;

            StartCoroutine(enumerator);
        }

        /// <summary>
        /// Starts the looping background sound, slides Bobby to y = 0 over 1 second and starts the
        /// intro voices. If no one has tapped Bobby after 8 seconds in total, it calls BobbyTouch
        /// itself.
        /// </summary>
        private IEnumerator toInitialEnterState()
        {
            var timeIntroBobby = 1.0f;

            AudioEngine.Sound("Game/GlobalSound", "GeneralSound", "").SetFormat(AudioFormat.wav).SetVolume(50.0f).Loop(true).Play(true);

            var movement = bobbyCollision.transform.position;
            movement.y = 0;
            bobbyCollision.transform.DOMove(movement, timeIntroBobby).OnComplete(() =>
            {
                bobbyAnimator.SetTrigger("standby");
                bobbyAnimator.enabled = true;
            });

            StartCoroutine(playInitialVoice());

            yield return new WaitForSeconds(timeIntroBobby);

            yield return new WaitForSeconds(7.0f);

            BobbyTouch();
        }

		/// <summary>
		/// The second clip plays only if Bobby has not been tapped during the first one.
		/// </summary>
		IEnumerator playInitialVoice()
		{
			yield return new WaitForSeconds(AudioEngine.Voice("Other/157", "Other/157", "").SetFormat(AudioFormat.mp3).Play(false).settings.clip.length + TIME_BETWEEN_SOUNDS);
            if (m_actualState == STATE_MACHINE.INITIAL_ENTER) AudioEngine.Voice("Other/158", "Other/158", "").SetFormat(AudioFormat.mp3).Play(false); 
		}
		
        /// <summary>
        /// Stops both intro clips in case they are still playing, then starts the first round:
        /// puzzle 0 with a random color, the pieces and the belt.
        /// </summary>
        private IEnumerator toInitialPlayState()
        {
            AudioEngine.StopVoice("Other/157");
            AudioEngine.StopVoice("Other/158");
            SetPuzzle(0, GetRandomColor());
            InstantiatePieces();
            bobbyFollowObjective.enabled = true;
            bobbyFollowObjective.colocateEyes(TIME_BETWEEN_SOUNDS);
            belt.SetPlatformSpeed(beltSpeed);
            yield return 0;
        }

        /// <summary>
        /// Sinks the pieces 15 units and grows the reward animation from scale 0 to 1, both over
        /// the particle system's duration. It then starts the animation and raises the wood and all
        /// puzzles 15 units over the given time. The animation's end event leads to
        /// afterPuzzleAnimationEnded.
        /// </summary>
        private IEnumerator toHappyState(float time)
        {
            conveyorParent.transform.DOMove(conveyorParent.transform.position + new Vector3(0, -15, 0), m_particleSystem.duration);
            bobbyFollowObjective.target = null;
            bobbyFollowObjective.enabled = false;
            bobbyAnimator.enabled = true;
            // Returns null when the matching animation prefab is not assigned.
            GameObject animation = instantiateAnimationAfterPuzzle();
            animation.GetComponent<AfterPuzzleAnimation>().setColor();
            animation.transform.localScale = Vector3.zero;
            animation.transform.DOScale(Vector3.one, m_particleSystem.duration);
            m_particleSystem.Play();
            AudioEngine.Sound("Animations/AfterPuzzle/stars", "", "").SetFormat(AudioFormat.aif).Play(false);
            Debug.Log("time is => " + Time.time);
            yield return new WaitForSeconds(m_particleSystem.duration);
            Debug.Log("time is => " + Time.time);
            animation.GetComponent<AfterPuzzleAnimation>().startAnimation();
            wood.transform.DOMove(wood.transform.position + new Vector3(0, 15, 0), time);

            for (int i = 0; i < puzzles.Length; i++)
            {
                puzzles[i].gameObject.transform.DOMove(puzzles[i].gameObject.transform.position + new Vector3(0, 15, 0), time);
            }
        }

        /// <summary>
        /// Puzzle index 0 maps to the ball animation, 1 to the car, 2 to the doll and 3 to the
        /// teddy. The instance gets the round's color and calls back when its animation ends.
        /// </summary>
        private GameObject instantiateAnimationAfterPuzzle ()
        {
            AfterPuzzleAnimation animationAfterPuzzle = null;
            GameObject animationDrop = null;
            switch (puzzleNumber)
            {
                case 0:
                    if (ballAnimation != null)
                        animationDrop = Instantiate(ballAnimation);
                    break;

                case 1:
                    if (carAnimation != null)
                        animationDrop = Instantiate(carAnimation);
                    break;

                case 2:
                    if (dollAnimation != null)
                        animationDrop = Instantiate(dollAnimation);
                    break;

                case 3:
                    if (teddyAnimation != null)
                        animationDrop = Instantiate(teddyAnimation);
                    break;
            }

            if (animationDrop != null)
            {
                animationAfterPuzzle = animationDrop.GetComponentInChildren<AfterPuzzleAnimation>();
                animationAfterPuzzle.color = selectedColor;
                animationAfterPuzzle.m_animationEnded += afterPuzzleAnimationEnded;
            }

            return animationDrop;
        }

        /// <summary>
        /// ballPlayed is set by the first PLAY state. So after the first puzzle's animation a
        /// second puzzle starts directly, and after the second puzzle's animation the flow goes to
        /// the letter reward.
        /// </summary>
        public void afterPuzzleAnimationEnded()
        {
            if (!ballPlayed)
            {
                SetPuzzle(GetRandomPuzzle(), GetRandomColor());
                InstantiatePieces();
                changeToState(STATE_MACHINE.PLAY);
            }
            else
            {
                changeToState(STATE_MACHINE.PRE_LETTER);
            }
        }

        /// <summary>
        /// Stops the background loop and sinks Bobby, the belt and the rollers 15 units while the
        /// round's reward letter rises 2 units. The letter then drops 17 units at once, 15 below
        /// where it started, before the paint stage begins.
        /// </summary>
        private IEnumerator toLetterState(float time)
        {
            AudioEngine.StopSound("GeneralSound");
            bobbyCollision.transform.DOMove(bobbyCollision.transform.position + new Vector3(0, -15, 0), time);
            belt.transform.DOMove(belt.transform.position + new Vector3(0, -15, 0), time);
            lettersRewards[round].transform.DOMove(lettersRewards[round].transform.position + new Vector3(0, 2.0f, 0), time);
            
                for (int i = 0; i < rollers.Length; i++)
                {
                    rollers[i].transform.DOMove(rollers[i].transform.position + new Vector3(0, -15, 0), time);
                }

                yield return new WaitForSeconds(time);

            lettersRewards[round].transform.position += new Vector3 (0, -17, 0);

            StartCoroutine(paintState.startStage());
        }

        /// <summary>
        /// Waits one frame after spawning the pieces before the PLAY transition moves things into
        /// view.
        /// </summary>
        private IEnumerator toEnterState()
        {
            SetPuzzle(GetRandomPuzzle(), GetRandomColor());
            InstantiatePieces();
            yield return new WaitForEndOfFrame();
            changeToState(STATE_MACHINE.PLAY);
        }

        /// <summary>
        /// Stays false until the first PLAY state. After that, PLAY also raises Bobby, the belt and
        /// the rollers, undoing the 15-unit drop from the letter stage.
        /// </summary>
        private bool ballPlayed;
        /// <summary>
        /// Restarts the background loop and lowers the wood and all puzzles 15 units, undoing
        /// toHappyState. Bobby's eyes are placed after one interval and the belt starts after a
        /// second one, so pieces move only once everything is in place.
        /// </summary>
        private IEnumerator toPlay(float time)
        {
            AudioEngine.Sound("Game/GlobalSound", "GeneralSound", "").SetFormat(AudioFormat.wav).SetVolume(50.0f).Loop(true).Play(true);
            wood.transform.DOMove(wood.transform.position - new Vector3(0, 15, 0), time);

            if (!ballPlayed)
            {
                ballPlayed = true;
            }
            else
            {
                // Subtracting a downward vector raises these objects by 15 units.
                bobbyCollision.transform.DOMove(bobbyCollision.transform.position - new Vector3(0, -15, 0), time);
                belt.transform.DOMove(belt.transform.position - new Vector3(0, -15, 0), time);

                for (int i = 0; i < rollers.Length; i++)
                {
                    rollers[i].transform.DOMove(rollers[i].transform.position - new Vector3(0, -15, 0), time);
                }
            }

            for (int i = 0; i < puzzles.Length; i++)
            {
                puzzles[i].gameObject.transform.DOMove(puzzles[i].gameObject.transform.position - new Vector3(0, 15, 0), time);
            }

            bobbyFollowObjective.enabled = true;
            yield return new WaitForSeconds(time);
            bobbyFollowObjective.colocateEyes(time);
            yield return new WaitForSeconds(time);
            belt.SetPlatformSpeed(beltSpeed);
        }

        /// <summary>
        /// Slides the round's reward letter to x = 0 with an elastic ease over 2 seconds, then
        /// enters LETTER. If no letter is assigned, it enters LETTER at once.
        /// </summary>
        private IEnumerator toPreLetter(float time)
        {
            GameObject rewardLetter = lettersRewards[round];
            if (rewardLetter != null)
            {
                var xPositions = rewardLetter.transform.position;
                xPositions.x = 0;

                rewardLetter.transform.DOMove(xPositions, time).SetEase(Ease.OutElastic).OnComplete(() =>
                {
                    changeToState(STATE_MACHINE.LETTER);
                });
            }
            else
            {
                changeToState(STATE_MACHINE.LETTER);
            }
            yield return 0;
        }
        #endregion
    }
}
