/*
 * Runs letter tracing as a state machine stepped by Update. The public StartRecognition clears the
 * previous attempt, loads the letter asset from a bundle and times the instruction audio; when it
 * ends, the private StartRecognition builds the letter prefab, point paths, camera framing, brush
 * and guide markers. While the button is held, the touch point advances an index along the current
 * segment, and DrawLine fills that segment's shader, moves the brush and steps to the next
 * segment. After the last segment the camera zooms back, the animation and explanation audio play,
 * and two static events mark each ending.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using DG.Tweening;
using FTRuntime;

/// <summary>
/// Manages the letter recognition process
/// </summary>
public class LetterRecognitionController : MonoBehaviour
{
    /// <summary>
    /// Both events share this parameterless signature; being static, their handlers hear every
    /// controller without holding a reference to one.
    /// </summary>
    public delegate void OnEndRecognitionStepDelegate();

    public static event OnEndRecognitionStepDelegate OnEndRecognitionSegments;
    public static event OnEndRecognitionStepDelegate OnEndRecognitionAnimation;

    /// <summary>
    /// States of the recognition controller
    /// </summary>
    private enum RecognitionState
    {
        NONE = -1,
        /// <summary>
        /// As the zero value, this is also what m_curState holds before Init first assigns it.
        /// </summary>
        PLAYING_INSTRUCTIONS,
        RECOGNITION_SEGMENTS,
        PLAYING_ANIMATION
    }

    //--- EDITOR PARAMETERS ---//

    /// <summary>
    /// Camera Reference
    /// </summary>
    public Camera CameraMain;
    /// <summary>
    /// GameObject Reference
    /// </summary>
    public GameObject PrePoint;
    /// <summary>
    /// GameObject Reference
    /// </summary>
    public GameObject Brush;
    /// <summary>
    /// Distance between pre sel points
    /// </summary>
    public float DistanceBetweenPrepoints;

    /// <summary>
    /// Willingness Detection
    /// </summary>
    public float AllowedError = 0.5f;
    /// <summary>
    /// Seconds without a press during tracing before the instructions and letter sound replay; the
    /// count restarts after each replay.
    /// </summary>
    public float InstructionTimeout = 8f;

    /// <summary>
    /// Spriterenderer Reference
    /// </summary>
    public SpriteRenderer LetterBackground;
    /// <summary>
    /// Writing audio clips
    /// </summary>
    public AudioClip RecognitionSound;
    /// <summary>
    /// Played each time a segment is completed, while RecognitionSound plays for each guide marker
    /// passed.
    /// </summary>
    public AudioClip RecognitionSoundFinish;
    /// <summary>
    /// Margin camera
    /// </summary>
    public float CameraMargin;

    //---------------- PRIVATE PARAMETERS ------------------//
    // Recognition data
    List<List<Vector2>> 					m_points;
    /// <summary>
    /// Holds one list per segment with one value per path point. DrawLine divides an entry by the
    /// segment's total, so the entries act as the distance along the path up to each point.
    /// m_points, m_distances and m_totalDistances are all indexed by m_actualSegment and must line
    /// up.
    /// </summary>
    List<List<float>> 						m_distances;
    List<float> 							m_totalDistances;
    List<MeshRenderer> 						m_segments;
    /// <summary>
    /// m_prePoints and m_prePointsPos are kept in step, with index 0 being the next marker to
    /// reach; every removal drops both entries.
    /// </summary>
    List<GameObject>						m_prePoints;
    /// <summary>
    /// Holds one parent per segment, holding that segment's markers; destroying the parents in Init
    /// also removes any markers still alive under them.
    /// </summary>
    List<GameObject>						m_prePointsParents;
    List<Vector2>							m_prePointsPos;

    /// <summary>
    /// The absolute brush angle last applied, so RotateBrush can turn by the difference only.
    /// </summary>
    float									m_lastBrushAngles = 0f;

    int 									m_actualSegment = 0;
    int 									m_actualIndex	= 0;

    /// <summary>
    /// Seconds of instruction audio still to play, counted down in UpdatePlayingInstructions.
    /// </summary>
    float									m_instructionTime = 0f;

    /// <summary>
    /// Set in AdjustCamera before resizing and restored by ReturnCamera.
    /// </summary>
    float									m_originalCameraSize;

    float                                   m_timeWithoutTouch = 0f;

    GameObject 								m_brushGo;
    GameObject 								m_letterPrefab;

    LetterScObject							m_letterData;

    /// <summary>
    /// Bounds of all the segments
    /// </summary>
    Bounds 									m_traceableBounds;

    RecognitionState 						m_curState;

    #region UNITY_METHODS
    void Update()
    {
        // PLAYING_ANIMATION does nothing here; the rest of the flow runs from tween and animation
        // callbacks.
        switch (m_curState)
        {
            case RecognitionState.PLAYING_INSTRUCTIONS:
                UpdatePlayingInstructions();
                break;
            case RecognitionState.RECOGNITION_SEGMENTS:
                UpdateRecognitionSegments();
                break;
            case RecognitionState.PLAYING_ANIMATION:
                break;
        }
    }
    #endregion
    /// <summary>
    /// Begin letter recognition
    /// </summary>
    public void StartRecognition(AssetBundle bundle)
    {
        // Init runs first so objects from a previous attempt are destroyed before new data is
        // loaded.
        Init();
        m_letterData = bundle.LoadAsset<LetterScObject>("letter.asset");
        // The instruction clip's length becomes the countdown, so tracing starts when the
        // instructions end.
        m_instructionTime = Belsadex.Bravetor.Core.Audio.AudioEngine.Voice("instruction", string.Empty, string.Empty).SetClip(m_letterData.Instructions).Play(false).GetLength();
    }

    public void PlayWordSound()
    {
        if (m_letterData != null && m_letterData.LetterSound != null)
        {
            Belsadex.Bravetor.Core.Audio.AudioEngine.StopVoice("Phrase");
            Belsadex.Bravetor.Core.Audio.AudioEngine.Voice("Word", string.Empty, string.Empty).SetClip(m_letterData.LetterSound).Play(false);
        }
    }

    /// <summary>
    /// Resets the parameters of recognition, in the cases that the user wants to try again
    /// </summary>
    private void Init()
    {
        m_points 				= new List<List<Vector2>>();
        m_distances 			= new List<List<float>>();
        m_totalDistances 		= new List<float>();
        m_segments 				= new List<MeshRenderer>(); 
        m_prePoints 			= new List<GameObject>();
        m_prePointsPos 			= new List<Vector2>();
        m_lastBrushAngles 		= 0f;
        m_actualSegment			= 0;
        m_actualIndex			= 0;
        m_timeWithoutTouch      = 0f;
        m_curState				= RecognitionState.PLAYING_INSTRUCTIONS;

        // This is null only before the first run; on later runs the previous segments' marker
        // parents are destroyed along with their children.
        if (m_prePointsParents != null)
        {
            for (int i = 0; i < m_prePointsParents.Count; i++)
            {
                Object.DestroyImmediate(m_prePointsParents[i]);
            }
        }

        m_prePointsParents 		= new List<GameObject>();



        // Restores full opacity, which ReturnCamera lowers to half.
        LetterBackground.color  = new Color(LetterBackground.color.r, LetterBackground.color.g, LetterBackground.color.b, 1f);

        // Destroy child gameobjects
        if (m_letterPrefab != null)
        {
            Object.DestroyImmediate(m_letterPrefab);
        }

        if (m_brushGo != null)
        {
            Object.DestroyImmediate(m_brushGo);
        }

    }

    private void UpdatePlayingInstructions()
    {
        m_instructionTime -= Time.deltaTime;

        // Once the countdown reaches zero, StartRecognition switches the state, so this branch
        // runs a single time.
        if (m_instructionTime <= 0f)
        {
            PlayWordSound();
            StartRecognition();
        }
    }

    /// <summary>
    /// Updates the recognition process
    /// </summary>
    void UpdateRecognitionSegments()
    {
        if (Input.GetMouseButton(0))
        {
            // Any frame with the button held resets the idle count used for replaying the
            // instructions.
            m_timeWithoutTouch = 0f;

            // m_actualSegment equals m_points.Count once DrawLine has finished the last segment.
            if (m_actualSegment < m_points.Count)
            {
                // Reading index + 1 requires each segment to have at least two points; the index
                // never rests on the last distance index because DrawLine moves to the next
                // segment when it gets there.
                float firstDist 			= DistBetweenTouchAndPoint(m_points[m_actualSegment][m_actualIndex]);
                float secondDist 			= DistBetweenTouchAndPoint(m_points[m_actualSegment][m_actualIndex + 1]);

                int iterations              = 0;
                bool jump                   = false;
                // Advances while the next point is no farther than the current one and within
                // AllowedError, at most 5 points per frame, stopping at the last distance index.
                // Past the last point the next distance counts as infinite.
                while (iterations < 5 && secondDist <= firstDist && secondDist < AllowedError && m_actualIndex < m_distances[m_actualSegment].Count - 1)
                {
                    iterations++;
                    jump                    = true;
                    m_actualIndex++;
                    firstDist               = secondDist;
                    secondDist              = m_actualIndex + 1 < m_points[m_actualSegment].Count ? DistBetweenTouchAndPoint(m_points[m_actualSegment][m_actualIndex + 1]) : float.MaxValue;
                }

                // Shader, brush and markers are updated only on frames where the index moved. For
                // example, with AllowedError 0.5, a finger 0.3 from the current point and 0.2 from
                // the next moves the index one step.
                if (jump)
                {
                    // Draw line
                    DrawLine();

                    // Runs after DrawLine, which may already have cleared the markers and built
                    // the next segment's.
                    CheckPrePoints();
                }
            }
            else
            {
                // This is reached on the next frame the button is held after the last segment, not
                // on the frame that segment was finished.
                m_curState 				= RecognitionState.PLAYING_ANIMATION;
                Object.DestroyImmediate(m_brushGo);

                // The animation and explanation start from the camera tween's completion callback.
                ReturnCamera();
                HideMeshes();

                if (OnEndRecognitionSegments != null)
                {
                    OnEndRecognitionSegments();
                }
            }
        }
        else
        {
            m_timeWithoutTouch += Time.deltaTime;

            // Because the count restarts here, the replay repeats every InstructionTimeout seconds
            // while the screen stays untouched.
            if (m_timeWithoutTouch >= InstructionTimeout)
            {
                m_timeWithoutTouch = 0f;

                Belsadex.Bravetor.Core.Audio.AudioEngine.VoiceSequence("ExplanationSequence").
                   Add(Belsadex.Bravetor.Core.Audio.AudioEngine.Voice("instruction", string.Empty, string.Empty).SetClip(m_letterData.Instructions), 0f)
                   .Add(Belsadex.Bravetor.Core.Audio.AudioEngine.Voice("Word", string.Empty, string.Empty).SetClip(m_letterData.LetterSound), 0f) 
                   .Play();
            }
        }
    }

    /// <summary>
    /// Checks pre points to destroy
    /// </summary>
    void CheckPrePoints()
    {
        // With a single marker left nothing is removed, so the segment's last marker stays until
        // DrawLine clears it at the segment's end.
        if (m_prePoints.Count > 1)
        {
            float firstDist             = DistBetweenTouchAndPoint(m_prePointsPos[0]);
            float secondDist            = DistBetweenTouchAndPoint(m_prePointsPos[1]);
            // Uses the same rule as the path advance, but with no per-frame limit; each removed
            // marker plays RecognitionSound once.
            while (secondDist <= firstDist && secondDist < AllowedError && m_prePoints.Count > 1)
            {
				Object.DestroyImmediate(m_prePoints[0]);
                m_prePoints.RemoveAt(0);
                m_prePointsPos.RemoveAt(0);

                // Distances are refreshed only while two markers remain; otherwise the loop
                // condition ends the loop.
                if (m_prePoints.Count > 1)
                {
                    firstDist           = DistBetweenTouchAndPoint(m_prePointsPos[0]);
                    secondDist          = DistBetweenTouchAndPoint(m_prePointsPos[1]);
                }

                if (RecognitionSound != null)
                {
                    Belsadex.Bravetor.Core.Audio.AudioEngine.Sound(RecognitionSound.name, string.Empty, string.Empty).SetClip(RecognitionSound).Play(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns the distance between finger and point
    /// </summary>
    /// <returns>The between touch and point.</returns>
    /// <param name="point">Point.</param>
    float DistBetweenTouchAndPoint(Vector2 point)
    {
        // The z of 10 sets the depth of the converted point; only x and y are compared with the 2D
        // point.
        Vector3 actualPointOnScreen = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f);
        Vector3 actualFingerPos 	= CameraMain.ScreenToWorldPoint(actualPointOnScreen);
        return (point - new Vector2(actualFingerPos.x, actualFingerPos.y)).magnitude;
    }

    /// <summary>
    /// Updates the segments image mask and brush
    /// </summary>
    void DrawLine()
    {
        // Update fill image mask
        float value 				= (m_distances[m_actualSegment][m_actualIndex] / m_totalDistances[m_actualSegment]) - 0.5f;

        // The fill is the segment fraction shifted by -0.5, so it runs from -0.5 at the start to
        // 0.5 at the end; for example, 1.5 of a total of 3 gives 0. Each segment has its own
        // material from StartRecognition, so this changes only that segment.
        m_segments[m_actualSegment].sharedMaterial.SetFloat("_Fill", value);

        // Move Brush
        MoveBrush(m_points[m_actualSegment][m_actualIndex]);

        // Check segment end, move index and segment
        if (m_actualIndex >= m_distances[m_actualSegment].Count - 1)
        {
            // Reached on the segment's last distance index; the index restarts at 0 for the next
            // segment.
            m_actualSegment++;
            m_actualIndex 				= 0;

            // Destroys whatever markers remain, including the last one that CheckPrePoints keeps;
            // the empty parent stays until Init.
            while (m_prePoints.Count > 0)
            {
                Object.DestroyImmediate(m_prePoints[0]);
                m_prePoints.RemoveAt(0);
                m_prePointsPos.RemoveAt(0);
            }

            // Builds the next segment's markers and snaps the brush there; does nothing after the
            // last segment.
            DrawNextSegment();

            if (RecognitionSoundFinish != null)
            {
                Belsadex.Bravetor.Core.Audio.AudioEngine.Sound(RecognitionSoundFinish.name, string.Empty, string.Empty).SetClip(RecognitionSoundFinish).Play(false);
            }
        }

        // Rotate next segment
        if (m_actualSegment < m_points.Count)
        {
            // Guarded because RotateBrush reads m_points at m_actualSegment, which is out of range
            // once all segments are done.
            RotateBrush();
        }
    }

    /// <summary>
    /// Moves the brush to the desired position
    /// </summary>
    /// <param name="newPosition">New position.</param>
    /// <param name="instant">Animation or not</param>
    void MoveBrush(Vector2 newPosition, bool instant = false)
    {
        if (instant)
        {
            // CompleteAll finishes every running DOTween tween, not just the brush's, so a pending
            // move cannot carry the brush away after the snap.
            DG.Tweening.DOTween.CompleteAll();
            // The brush is instantiated without a parent, so its local position matches the world
            // position that DOMove uses.
            m_brushGo.transform.localPosition 	= new Vector3(newPosition.x, newPosition.y, 0f);
        }
        else
        {
            m_brushGo.transform.DOMove(new Vector3(newPosition.x, newPosition.y, 0f), 0.1f);
        }
    }

    /// <summary>
    /// Draws the next segment and his pre points
    /// </summary>
    void DrawNextSegment()
    {
        if (m_actualSegment < m_points.Count)
        {
            // The spacing is the total divided by a whole count, so the markers divide the segment
            // evenly: a total of 5 with DistanceBetweenPrepoints 2 gives floor 2.5 = 2 and a
            // spacing of 2.5. A total shorter than the setting gives floor 0 and an infinite
            // spacing, so only the end markers are made.
            float distBetweenPoints		= m_totalDistances[m_actualSegment] / Mathf.Floor(m_totalDistances[m_actualSegment] / DistanceBetweenPrepoints);
            CreatePrePoints(m_points[m_actualSegment], distBetweenPoints);

            MoveBrush(m_points[m_actualSegment][m_actualIndex], true);
        }
    }

    /// <summary>
    /// Rotates the brush depending on the direction
    /// </summary>
    void RotateBrush()
    {
        // Direction from the current path point to the next; the next point must exist.
        Vector2 originalDir 		= m_points[m_actualSegment][m_actualIndex + 1] - m_points[m_actualSegment][m_actualIndex];
        originalDir.Normalize();
        var angle 					= Vector2.Angle(new Vector2(0, 1), originalDir);
        // Vector2.Angle is unsigned, from 0 to 180. The cross with up has z = -dir.x, so leftward
        // directions map to 360 - angle, giving a clockwise angle from up: right is 90, down 180
        // and left 270.
        var cross 					= Vector3.Cross(new Vector2(0, 1), originalDir);

        if (cross.z > 0)
        {
            angle 					= 360 - angle;
        }

        // Rotate is relative, so only the change since the last angle is applied, and a negative z
        // turns the brush clockwise.
        m_brushGo.transform.Rotate(new Vector3(0, 0, -(angle - m_lastBrushAngles)));
        m_lastBrushAngles 			= angle;
    }

    /// <summary>
    /// Creates the pre points
    /// </summary>
    /// <param name="pathPoints">Path points.</param>
    /// <param name="distanceBetweenPoints">Distance between points.</param>
    void CreatePrePoints(List<Vector2> pathPoints, float distanceBetweenPoints)
    {
        // Holds one parent per segment, kept so HideMeshes can hide and Init can destroy that
        // segment's markers.
        GameObject prePointsParent      = new GameObject("PrePointsParent");
        m_prePointsParents.Add(prePointsParent);

        // First point
        CreatePrePoint(pathPoints[0], prePointsParent.transform);

        // Middle points
        Vector2 prevPoint 				= pathPoints[0];
        // Path length covered since the last marker. With a spacing of 1 and edges of 0.6, the
        // first edge leaves 0.6; the second reaches 1.2, puts a marker 0.4 past its start and
        // leaves 0.2.
        float remainderDistance 		= 0f;

        // At most one marker is placed per edge; the last point is skipped here because it gets
        // its own marker below.
        for (int i = 1; i < pathPoints.Count - 1; ++i)
        {
            float dist 					= Vector2.Distance(prevPoint, pathPoints[i]);

            if (dist + remainderDistance >= distanceBetweenPoints)
            {
                float d 				= distanceBetweenPoints - remainderDistance;
                Vector2 direction 		= pathPoints[i] - prevPoint;
                direction.Normalize();
                CreatePrePoint(prevPoint + direction * d, prePointsParent.transform);
                remainderDistance 		+= dist - distanceBetweenPoints;
            }
            else
            {
                remainderDistance 		+= dist;
            }

            prevPoint = pathPoints[i];
        }

        // Last point
        CreatePrePoint(pathPoints[pathPoints.Count - 1], prePointsParent.transform);
    }

    /// <summary>
    /// Creates the pre point and saves it
    /// </summary>
    /// <param name="position">Position.</param>
    void CreatePrePoint(Vector2 position, Transform parent)
    {
        // The position is set before parenting, and assigning parent keeps the world position, so
        // the value acts as world coordinates.
        GameObject newPrePoint 			= Object.Instantiate(PrePoint);
        newPrePoint.transform.localPosition 	= new Vector3(position.x, position.y, 0f);
        newPrePoint.transform.parent 	= parent;
        m_prePoints.Add(newPrePoint);
        m_prePointsPos.Add(position);
    }

    /// <summary>
    /// Adjust the camera for the screen resolution
    /// </summary>
    void AdjustCamera()
    {
        // If the screen is at least as wide as the letter's aspect, height decides and the size is
        // half the height. Otherwise the size grows by the ratio of the aspects so the width fits:
        // a screen of 1.5 and a letter of 4 by 2 give 1 × 2/1.5 ≈ 1.33, a visible width of 4.
        float screenRes 				= (float)Screen.width / Screen.height;
        float letterRes 				= m_traceableBounds.size.x / m_traceableBounds.size.y;

        m_originalCameraSize 			= CameraMain.orthographicSize;

        if (screenRes >= letterRes)
        {
            CameraMain.orthographicSize = m_traceableBounds.size.y / 2;
        }
        else
        {
            float differenceInSize 		= letterRes / screenRes;
            CameraMain.orthographicSize = (m_traceableBounds.size.y / 2) * differenceInSize;
        }

        // CameraMargin scales the fitted size; for example, 1.2 leaves 20% extra view.
        CameraMain.orthographicSize 	*= CameraMargin;
    }

    /// <summary>
    /// Returns the camera size to his original value
    /// </summary>
    void ReturnCamera()
    {
        // Everything in the callback runs only when the one-second zoom back has finished.
        CameraMain.DOOrthoSize(m_originalCameraSize, 1f).OnComplete(() => 
                {
                    LetterBackground.color  = new Color(LetterBackground.color.r, LetterBackground.color.g, LetterBackground.color.b, 0.5f);

                    // Play animation
                    m_letterPrefab.GetComponent<LetterAudio>().Animation.gameObject.SetActive(true);
                    m_letterPrefab.GetComponentInChildren<LetterAnimationController>().StartAnimation();
                    m_letterPrefab.GetComponent<LetterAudio>().Init();

                    // Subscribed here and removed in EndAnimation, so each finished animation
                    // raises OnEndRecognitionAnimation once per subscription.
                    LetterAnimationController.OnFinishAnimation     += EndAnimation;

                    var sequence    = Belsadex.Bravetor.Core.Audio.AudioEngine.VoiceSequence("ExplanationSequence").
                        Add(Belsadex.Bravetor.Core.Audio.AudioEngine.Voice(m_letterData.Explanation.name, string.Empty, string.Empty).SetClip(m_letterData.Explanation), 0f);

                    // Phonema is optional; when set, it is added three times after the
                    // explanation, each with 0.3 where the explanation has 0.
                    if (m_letterData.Phonema != null)
                    {
                        sequence.Add(Belsadex.Bravetor.Core.Audio.AudioEngine.Voice(m_letterData.Phonema.name, string.Empty, string.Empty).SetClip(m_letterData.Phonema), 0.3f)
                                .Add(Belsadex.Bravetor.Core.Audio.AudioEngine.Voice(m_letterData.Phonema.name, string.Empty, string.Empty).SetClip(m_letterData.Phonema), 0.3f)
                                .Add(Belsadex.Bravetor.Core.Audio.AudioEngine.Voice(m_letterData.Phonema.name, string.Empty, string.Empty).SetClip(m_letterData.Phonema), 0.3f);
                    }

                    sequence.Play();
        });
    }

    /// <summary>
    /// Hides the segment meshes and the pre points
    /// </summary>
    void HideMeshes()
    {
        // The renderers are only disabled; the prefab holding them is destroyed in the next Init.
        for (int i = 0; i < m_segments.Count; ++i)
        {
            m_segments[i].enabled 		= false;
        }

        for (int i = 0; i < m_prePointsParents.Count; ++i)
        {
            m_prePointsParents[i].SetActive(false);
        }
    }

    /// <summary>
    /// Recognition process
    /// </summary>
    void StartRecognition()
    {
        // Instance letter prefab
        m_letterPrefab 					= Instantiate(m_letterData.LetterPrefab as GameObject);
        // Parented to this controller; m_segments comes from the prefab's LetterRecognitionData,
        // so the segment renderers change with each letter.
        m_letterPrefab.transform.parent 	= this.transform;
        m_segments						= m_letterPrefab.GetComponent<LetterRecognitionData>().Segments;

        m_curState						= RecognitionState.RECOGNITION_SEGMENTS;

        // Set image
        LetterBackground.sprite			= m_letterData.LetterImage;

        // Get points and distances lists
        for (int i = 0; i < m_letterData.Points.Count; ++i)
        {
            // Init emptied m_points and m_distances, so after these loops they hold only this
            // letter's paths.
            m_points.Add(m_letterData.Points[i].Points);
        }

        for (int i = 0; i < m_letterData.Distances.Count; ++i)
        {
            m_distances.Add(m_letterData.Distances[i].Distances);
        }

        m_totalDistances				= m_letterData.TotalDistances;

        // Set bounds
        m_traceableBounds 				= new Bounds(transform.position, Vector3.one);

        // Set mask shader
        for (int i = 0; i < m_segments.Count; ++i)
        {
            // Each run gives every segment a fresh material with the Belsadex/Traceable shader,
            // which DrawLine feeds through _Fill. The bounds start as a unit box at the controller
            // and grow to cover every segment.
            m_segments[i].sharedMaterial = new Material(Shader.Find("Belsadex/Traceable"));
            m_traceableBounds			.Encapsulate(m_segments[i].GetComponent<Renderer>().bounds);
        }

        // Adjusting camera
        AdjustCamera();

        // Instance brush
        m_brushGo						= Instantiate(Brush);
        // The brush starts at the first point of the first segment; RotateBrush then aims it at
        // the second point using the indices that Init reset.
        m_brushGo.transform.localPosition 		= new Vector3(m_points[0][0].x, m_points[0][0].y, 0f);
        RotateBrush();

        // Creates the first segment's markers and snaps the brush there.
        DrawNextSegment();
    }

    private void EndAnimation()
    {
        // Unsubscribes first so a later animation finish does not call this again.
        LetterAnimationController.OnFinishAnimation     -= EndAnimation;
        if (OnEndRecognitionAnimation != null)
        {
            OnEndRecognitionAnimation();
        }
    }
}
