/*
 * Guides the tracing of one letter and checks the pointer against the letter's path. The letter
 * texture and the stroke points come from the launcher's bundle; a midpoint is added between every
 * pair of points, and the cameras are zoomed so the whole path fits. For each segment, guide dots
 * appear one by one, then Update follows the pointer from point to point, stamping brush objects
 * that the brush camera draws into a render texture used as the quad's mask. When the last segment
 * is passed, the guides and stamps are removed, the cameras zoom back and the launcher starts the
 * letter animation. Tracing state lives in fields shared by the per-frame methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using DG.Tweening;
using DG.Tweening.Core;
using System;
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.WordRecognition
{
	/// <summary>
	/// Read from the bundle's points XML: one list of points per stroke segment, plus a camera
	/// aspect that nothing here reads.
	/// </summary>
	public class FileMetaInformation
	{
		public List<List<Vector2>> listPoints;
		public float cameraAspect;

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to build the object.
		/// </summary>
		public FileMetaInformation ()
		{
		}

		public FileMetaInformation (List<List<Vector2>> points, float aspect)
		{
			this.listPoints = points;
			this.cameraAspect = aspect;
		}
	}

	public class WordRecognitionManager : MonoBehaviour {

		//	Prefab elements
		[Header("Elements from prefab")]
		public Renderer m_quad;
		public GameObject m_brushVisible;
		public GameObject m_brushPaint;

		public Camera m_cameraMain;
		public Camera m_cameraBrush;

		public float timeout = 4.0f;
		public AudioClip drawingClip;
		public AudioClip segmentFinishedClip;

		//	Paint brush color
		[Header("Color in shader")]
		public Color m_brushColor;

		//	Precission to finish segment and thow to next one
		[Header("Precision in recogniment")]
		public float m_allowedError = 0.3f;
		/// <summary>
		/// Largest number of path steps the target may advance in one frame.
		/// </summary>
		public int m_precissionPoints = 3;

		public float timeWaitPoints = 0.2f;
		public float timeWaitInitial = 0.5f;
		public float lastPointScale = 1.25f;


		//	To find the most left and the most right point
		private float minLeft = Mathf.Infinity;
		/// <summary>
		/// Bounding box of all interpolated points, used by AdjustCameras; the fields are only
		/// widened, never reset.
		/// </summary>
		private float maxRight = -Mathf.Infinity;

		private float maxTop = -Mathf.Infinity;
		private float minBottom = Mathf.Infinity;

		public float marginCamera = 0.5f;
		public float m_timeMovementCamera = 0.5f;

		[Header("Pre paint actions")]
		public GameObject m_pointPreAction;
		public Color normalPrePointColor;
		public Color lastPrePointColor;

		[Header("Animation")]
		public GameObject m_nextArrow;

		RenderTexture m_renderTexture;
		List<GameObject> m_pointsPreAction;
		/// <summary>
		/// A value of 0 or less keeps the prefab's own scale on each stamp.
		/// </summary>
		private float m_brushPaintScale = -1;

		//	List of points and actual position
		private List<List<Vector2>> m_listPoints;
		/// <summary>
		/// Points as read from XML, kept so original points can be told apart from added midpoints.
		/// </summary>
		private List<List<Vector2>> m_listPointsReaded;

		private bool inRecogniment;

		//	To recognize next point when arrive
		private int actualSegmentRecogniment;
		/// <summary>
		/// Segment and point index that the pointer must reach next; the segment index equals the
		/// segment count once tracing is complete.
		/// </summary>
		private int actualIndexRecogniment;

		GameObject m_brushInstanceVisible;
		GameObject m_brushInstancePaint;


		public delegate IEnumerator CallbackRecognitionTimeout();
		CallbackRecognitionTimeout m_callbackTimeout;

		public void SetBushSize(float value)
		{
			m_brushPaintScale = value;
		}

		public void SetCallbackTimeout(CallbackRecognitionTimeout callback)
		{
			m_callbackTimeout = callback;
		}

		/// <summary>
		/// Set on the first press after loading, which stops the timeout loop.
		/// </summary>
		bool _hasStartedDrawing = false;

		/// <summary>
		/// Distance in world units between the pointer and a path point, measured in the XY plane;
		/// the z of 10 is the depth passed to the camera conversion.
		/// </summary>
		float DistBetweenTouchAndPoint(int segment, int index)
		{
			Vector3 posMouse = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);

			Vector3 worldTouch = m_cameraMain.ScreenToWorldPoint(posMouse);

			return (m_listPoints[segment][index] - new Vector2(worldTouch.x, worldTouch.y)).magnitude;
		}

		string m_letter;

		int m_lastSegment;
		int m_lastIdx;
		int m_numIncPos;

		List<GameObject> m_brushesInstantiated;
		public GameObject m_pointsParent;

		float originalCameraSize;
		bool forceStop = false;


		/// <summary>
		/// Does nothing while guides are being revealed or after tracing ends.
		/// </summary>
		void Update ()
		{
			if(!inRecogniment) return;




			// USED TO MANAGE WHEN A USER SAY SOMETHING with peek, finish the recognition but don't trigger the mouse up or touch off

			if(forceStop)
			{
				// After a segment ends, drawing stays blocked until the press is over: a mouse
				// release, no touches at all, or the first touch ending clears the block.
				if (Input.GetMouseButtonUp(0))
				{
					forceStop = false;
				}

				if(Input.touchCount == 0)
				{			//	Reseteo forzado en caso de que no haya tocado nada. (falta de touch off y mouse up por interrupción - peek -)
					forceStop = false;
				}
				else
				{
					if(Input.GetTouch(0).phase == TouchPhase.Ended)
					{
						forceStop = false;
					}
				}
			}






			if(Input.GetMouseButton(0))
			{
				if (!_hasStartedDrawing)
				{
					_hasStartedDrawing = true;
				}

				float distMouseToPoint = DistBetweenTouchAndPoint(actualSegmentRecogniment, actualIndexRecogniment);

				// Progress is made only while the pointer stays within the allowed error of the
				// current target point; farther away the stroke pauses.
				if(distMouseToPoint < m_allowedError && !forceStop)
				{
					if(drawingClip != null){AudioEngine.Sound(drawingClip.name).SetClip(drawingClip).Play();}
					DrawLine();
				}
			}

		}

		/// <summary>
		/// The camera size is recorded before LoadPoints zooms in, so EndRecogniment can zoom back
		/// to it.
		/// </summary>
		public IEnumerator LoadLetterFromBundle()
		{
			m_nextArrow.SetActive(false);
			_hasStartedDrawing = false;


			m_letter = WordRecognitionLauncher.getInstance().Letter;

            originalCameraSize = m_cameraMain.orthographicSize;

			LoadMainTexture ();
			LoadPoints ();
			ResetMask();

			yield return StartCoroutine(ResetRecogniment());
		}

		void LoadMainTexture ()
		{
			LetterData data = WordRecognitionLauncher.getInstance().LetterData;

			string textureProperty = data.dataPath + "/" + data.letterName + "/" + data.fullLetterName + ".png";

            Debug.Log(textureProperty);

            Texture2D mainTexture = WordRecognitionLauncher.getInstance().LetterBundle.LoadAsset<Texture2D>(textureProperty);
			m_quad.material.SetTexture ("_MainTexture", mainTexture);
		}

		/// <summary>
		/// Reads the XML, interpolates it, widens the bounding box over every point and then fits
		/// the cameras to that box.
		/// </summary>
		void LoadPoints()
		{
			LetterData data = WordRecognitionLauncher.getInstance().LetterData;

			// With a data path "Letters" and letter name "a" this gives "Letters/a/points.xml",
			// with the platform's separator between the first two parts.
			string path = Path.Combine(data.dataPath, data.letterName + "/points.xml");

			TextAsset textAsset = WordRecognitionLauncher.getInstance().LetterBundle.LoadAsset<TextAsset>(path);

			MemoryStream stream = new MemoryStream(textAsset.bytes);

			XmlSerializer serializer = new XmlSerializer(typeof(FileMetaInformation)); 
			FileMetaInformation fileMetaInformation = (FileMetaInformation) serializer.Deserialize(stream);

            m_listPointsReaded = fileMetaInformation.listPoints;

            m_listPoints = InterpolatePoints(m_listPointsReaded);

			for (int i = 0; i < m_listPoints.Count; i++)
			{
				List<Vector2> aux = m_listPoints[i];
				for (int j = 0; j < aux.Count; j++)
				{
					minLeft = Mathf.Min (minLeft, aux[j].x);
					maxRight = Mathf.Max (maxRight, aux[j].x);

					minBottom = Mathf.Min (minBottom, aux[j].y);
					maxTop = Mathf.Max (maxTop, aux[j].y);
				}
			}
			AdjustCameras ();
		}


		/// <summary>
		/// Clears the new texture to black and sets it as the quad's mask, so nothing traced shows
		/// until brush stamps are rendered into it.
		/// </summary>
		public void ResetMask()
		{
			// A new screen-sized texture is created on every reset, and the old one is released
			// here.
			if (m_renderTexture != null) m_renderTexture.Release();
			m_renderTexture = new RenderTexture (Screen.width, Screen.height, 0);

			m_cameraBrush.targetTexture = m_renderTexture;
			RenderTexture.active = m_renderTexture;
			GL.Clear(false, true, Color.black);

			m_quad.material.SetTexture("_Mask", m_renderTexture);
			m_quad.material.color = m_brushColor;
		}




		#region recogniment

		/// <summary>
		/// Puts the target and the last stamped position on the first point of the first segment
		/// and creates the stamp list that FinishDrawing empties.
		/// </summary>
		IEnumerator ResetRecogniment()
		{
			actualIndexRecogniment = 0;
			actualSegmentRecogniment = 0;
			m_numIncPos = 0;

			m_brushesInstantiated = new List<GameObject>();
			m_lastSegment = actualSegmentRecogniment;
			m_lastIdx = actualIndexRecogniment;

			ResetMask ();
			StartPrePaint ();

			yield return StartCoroutine(PrePaintSegment(0));
		}

		/// <summary>
		/// The camera size tween also drives the brush camera; only when it finishes does the
		/// animation start and the active render texture get cleared.
		/// </summary>
		void EndRecogniment()
		{
			DeleteAllPrePoints ();
			m_cameraBrush.targetTexture = null;
			m_renderTexture.Release();
			m_renderTexture = null;

            WordRecognitionLauncher.getInstance().DispatchTraceFinished();
			Tweener tweener = DOTween.To(() => m_cameraMain.orthographicSize, (x) =>
			{ m_cameraMain.orthographicSize = x; m_cameraBrush.orthographicSize = x; }, originalCameraSize, m_timeMovementCamera);
			tweener.OnComplete (() => {
				WordRecognitionLauncher.getInstance().StartAnimation();
				RenderTexture.active = null;
			});

			AnimateLetterDisappear(m_timeMovementCamera);
		}

		/// <summary>
		/// Tweens the quad material's "_AlphaLerp" value from its current value to 1 over the given
		/// time.
		/// </summary>
		public void AnimateLetterDisappear(float time)
		{
			Renderer meshRenderer = m_quad.GetComponent<Renderer>();

			DOTween.To(() => (meshRenderer.material.GetFloat("_AlphaLerp")),
				(x) => { meshRenderer.material.SetFloat("_AlphaLerp", x); }, 1.0f, time);
		}

		/// <summary>
		/// Pre-points must be deleted before SetBrushToPosition, because both use the step count
		/// that SetBrushToPosition resets to zero. When a segment ends, the next one's guides are
		/// revealed; after the last segment that call returns at once.
		/// </summary>
		void DrawLine()
		{
			forceStop = UpdateActualPointToRecognize ();
			DeletePrePoints ();

			SetBrushToPosition ();
			RotateVisibleBrush ();

			if(HasFinishedDrawing()) FinishDrawing ();
			if(forceStop) StartCoroutine(PrePaintSegment(actualSegmentRecogniment));
		}

		/// <summary>
		/// Returns true when a segment boundary is crossed or tracing is already past the end, and
		/// false after the usual steps. The target moves on while the next point is at least as
		/// close to the pointer as the current one: with 3 steps, if point 5 is nearer than 4 and 6
		/// nearer than 5 but 7 is farther, the index goes from 4 to 6 and the step count rises by
		/// 2.
		/// </summary>
		bool UpdateActualPointToRecognize()
		{
			for (int i = 0; i < m_precissionPoints; i++)
			{
				if(actualSegmentRecogniment >= m_listPoints.Count)
				{
					return true;
				}

				int newIdx = actualIndexRecogniment + 1;

				// Stepping past a segment's last point moves to the next segment's first point and
				// counts as one step.
				if(newIdx >= m_listPoints[actualSegmentRecogniment].Count)
				{
					actualSegmentRecogniment ++;
					actualIndexRecogniment = 0;
					m_numIncPos ++;
					if(segmentFinishedClip != null){AudioEngine.Sound(segmentFinishedClip.name).SetClip(segmentFinishedClip).Play();}

					return true;
				}
				else
				{
					float distActualPoint = DistBetweenTouchAndPoint(actualSegmentRecogniment, actualIndexRecogniment);
					float distNextPoint = DistBetweenTouchAndPoint(actualSegmentRecogniment, newIdx);

					if(distNextPoint <= distActualPoint)
					{
						actualIndexRecogniment = newIdx;
						m_numIncPos ++;
					}

				}
			}
			return false;
		}

		/// <summary>
		/// Walks forward from the last stamped point by the counted steps, stamping each point
		/// passed and moving the visible brush along. With the last index 4 and 2 steps, points 5
		/// and 6 are stamped; from index 8 of a 9-point segment, one step wraps to point 0 of the
		/// next segment.
		/// </summary>
		public void SetBrushToPosition()
		{
			int idxAux = m_lastIdx;
			int segmentAux = m_lastSegment;
			
			for (int i = 0; i < m_numIncPos; i++)
			{
				idxAux ++;
				if(idxAux >= m_listPoints[segmentAux].Count)
				{
					segmentAux ++;
					idxAux = 0;
				}
				if(segmentAux >= m_listPoints.Count) break;

				Vector2 pointToShow = m_listPoints[segmentAux][idxAux];

				InstantiatePointPaint(pointToShow.x, pointToShow.y);
				m_brushInstanceVisible.transform.position = new Vector3( pointToShow.x,pointToShow.y ,0.0f );
			}

			m_lastIdx = actualIndexRecogniment;
			m_lastSegment = actualSegmentRecogniment;
			m_numIncPos = 0;
		}

		/// <summary>
		/// Every stamp is recorded so FinishDrawing can destroy it.
		/// </summary>
		void InstantiatePointPaint(float posX, float posY)
		{
			GameObject brushInstancePaint = Instantiate (m_brushPaint);
			brushInstancePaint.transform.position	= new Vector3(posX, posY,0.0f);
			if (m_pointsParent != null) {
				brushInstancePaint.transform.SetParent (m_pointsParent.transform);
			}
			if (m_brushPaintScale > 0) {
				brushInstancePaint.transform.localScale = Vector3.one * m_brushPaintScale;
			}
			m_brushesInstantiated.Add(brushInstancePaint);
		}

		/// <summary>
		/// Guide objects are kept in path order, so removing one from the front per step hides the
		/// guides the stroke has already passed.
		/// </summary>
		void DeletePrePoints()
		{
			for (int i = 0; i < m_numIncPos; i++)
			{
				if(m_pointsPreAction.Count == 0) return;
				Destroy(m_pointsPreAction[0]);
				m_pointsPreAction.RemoveAt(0);
			}
		}


		/// <summary>
		/// Points the visible brush from the current target toward the next point; at a segment's
		/// last point or past the end it is left as it is.
		/// </summary>
		void RotateVisibleBrush()
		{
			if(actualSegmentRecogniment >= m_listPoints.Count || (actualIndexRecogniment + 1) >= m_listPoints[actualSegmentRecogniment].Count)
			{
				return;
			}

			Vector2 p1 = m_listPoints[actualSegmentRecogniment][actualIndexRecogniment];
			Vector2 p2 = m_listPoints[actualSegmentRecogniment][actualIndexRecogniment + 1];

            float angle = AngleBetweenPoints(p1, p2);
			float angleActual = m_brushInstanceVisible.transform.rotation.eulerAngles.z;

            // Rotating by the difference sets the brush's z angle to the path angle: from (0,0) to
            // (0,1) the angle is 90 degrees.
            m_brushInstanceVisible.transform.Rotate(new Vector3(0.0f, 0.0f, angle - angleActual));
		}

		float AngleBetweenPoints(Vector2 p1, Vector2 p2)
		{
			Vector2 diff = p2 - p1;
			return Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		}



		#endregion

		#region pre
		void StartPrePaint()
		{
			m_pointsPreAction = new List<GameObject>();
            m_brushInstanceVisible = Instantiate(m_brushVisible);
            m_brushInstanceVisible.name = m_brushInstanceVisible.name.Replace("(Clone)", "");
            m_brushInstanceVisible.transform.position = new Vector3 ( m_listPoints[0][0].x, m_listPoints[0][0].y ,0.0f );
			forceStop = false;
		}

		/// <summary>
		/// Returns at once when the index is past the last segment.
		/// </summary>
		IEnumerator PrePaintSegment(int segmentIndex)
		{
			if(segmentIndex >= m_listPoints.Count)
			{
				yield break;
			}

			RotateVisibleBrush();



			// Recognition is off while the guides are revealed, so the pointer cannot advance
			// meanwhile.
			inRecogniment = false;

			List<Vector2> segment = m_listPoints[segmentIndex];

			int index = 0;
			for (index = 0; index < segment.Count - 1; index++)
			{
				Vector2 pos = segment[index];
				GameObject point;

				// Original points get a visible dot, a sound and a pause; added midpoints get an
				// empty object, so guide indices stay in step with the interpolated path.
				if(m_listPointsReaded[segmentIndex].Contains(pos))
				{
					point = Instantiate(m_pointPreAction);
					point.GetComponent<SpriteRenderer>().color = normalPrePointColor;
					point.transform.position = new Vector3(pos.x, pos.y , 0);

					if(drawingClip != null){AudioEngine.Sound(drawingClip.name).SetClip(drawingClip).Play();}
					yield return new WaitForSeconds(timeWaitPoints);
				}
				else
				{
					point = new GameObject("interpolated point");
					point.transform.position = new Vector3(pos.x, pos.y, 0);
				}


				if (m_pointsParent != null) {
					point.transform.SetParent (m_pointsParent.transform);
				}
				m_pointsPreAction.Add(point);

			}

			// The last point is scaled up and coloured differently to mark where the segment ends;
			// for a one-point segment this is its only point.
			GameObject lastPoint = Instantiate(m_pointPreAction);
			lastPoint.transform.position = new Vector3(segment[index].x, segment[index].y , 0);
			lastPoint.transform.localScale *= lastPointScale;
			if (m_pointsParent != null) {
				lastPoint.transform.SetParent (m_pointsParent.transform);
			}
			lastPoint.GetComponent<SpriteRenderer>().color = lastPrePointColor;
			m_pointsPreAction.Add(lastPoint);


			// Stamps the segment's start point before any pointer movement.
			InstantiatePointPaint (segment[0].x, segment[0].y);


			yield return new WaitForSeconds(timeWaitPoints);
			inRecogniment = true;
			// Recognition resumes only after a final pause, and a timeout loop starts for each
			// segment.
			StartCoroutine(TimeOutCheck ());
		}

		#endregion

		/// <summary>
		/// Inserts the midpoint between each pair of points, so n points become 2n - 1: (0,0),(2,0)
		/// gives (0,0),(1,0),(2,0). Every segment needs at least one point, since the last one is
		/// read unconditionally.
		/// </summary>
		List<List<Vector2>> InterpolatePoints(List<List<Vector2>> list)
		{
			List<List<Vector2>> res = new List<List<Vector2>>();
			for (int k = 0; k < list.Count; k++) {
				List<Vector2> seg = list [k];
				List<Vector2> res_seg = new List<Vector2>();
				for(int i = 0; i < seg.Count - 1; i++)
				{
					Vector2 pos1 = seg[i];
					Vector2 pos2 = seg[i+1];

					res_seg.Add(pos1);

					Vector2 pos3 = (pos1+pos2)/2;

					res_seg.Add(pos3);
				}
				res_seg.Add(seg [seg.Count - 1]);

				res.Insert (k, res_seg);
			}

			return res;
		}

		void DeleteAllPrePoints()
		{
			for (int i = 0; i < m_pointsPreAction.Count; i++)
			{
				Destroy(m_pointsPreAction[i]);
			}
			m_pointsPreAction.Clear();
		}

		/// <summary>
		/// Destroys the quad's Renderer component; its GameObject stays.
		/// </summary>
		public void DeleteQuad()
		{
			Destroy(m_quad);
		}

		bool HasFinishedDrawing()
		{
			return actualSegmentRecogniment >= m_listPoints.Count;
		}

		void FinishDrawing()
		{
			// Stops any pending guide reveal and the timeout loop before teardown.
			StopAllCoroutines();
            inRecogniment = false;
            EndRecogniment();
            Destroy(m_brushInstanceVisible);

            for (int i = 0; i < m_brushesInstantiated.Count; i++)
            {
                Destroy(m_brushesInstantiated[i]);
            }
            m_brushesInstantiated.Clear();
		}

		/// <summary>
		/// Spawns the arrow at 90% of the screen width and half its height, 10 units in front of
		/// the camera. With worldPositionStays set to false, that point becomes the arrow's local
		/// position under this object.
		/// </summary>
		public void EnableButtonNext()
		{
			Vector3 pointSeed = m_cameraMain.ScreenToWorldPoint(new Vector3 (Screen.width*0.9f, Screen.height*0.5f, 10));
			GameObject ins = Instantiate(m_nextArrow);
			ins.SetActive(true);
			ins.transform.position = pointSeed;
			ins.transform.SetParent(transform, false);
		}


		/// <summary>
		/// While the user has not pressed yet, runs the callback every timeout seconds and waits
		/// for it to finish; pressing once, or recognition ending, stops the loop.
		/// </summary>
		IEnumerator TimeOutCheck()
		{

			while(inRecogniment && !_hasStartedDrawing && m_callbackTimeout != null)
			{
				yield return new WaitForSeconds(timeout);
				yield return StartCoroutine(m_callbackTimeout());
			}
		}
		/// <summary>
		/// Scales the current size by how far each extreme point lies relative to the matching
		/// screen edge in world space, then keeps the largest result plus a margin. With size 5, a
		/// left edge at x = -8.9 and a leftmost point at -10, sizeLeft is 5 * -10 / -8.9, about
		/// 5.62. The ratios use raw coordinates, so each measures extent from the world origin.
		/// </summary>
		void AdjustCameras ()
		{
			float actualSize = m_cameraMain.orthographicSize;

			Vector3 posLeftBottom = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, m_cameraMain.nearClipPlane));
			Vector3 posRightTop = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, m_cameraMain.nearClipPlane));

			float sizeLeft = actualSize * minLeft / posLeftBottom.x;
			float sizeBottom = actualSize * minBottom / posLeftBottom.y;

			float sizeRight = actualSize * maxRight / posRightTop.x;
			float sizeTop = actualSize * maxTop / posRightTop.y;

			float aux = Mathf.Max (Mathf.Max (sizeLeft, sizeRight), Mathf.Max(sizeBottom, sizeTop));

			aux += marginCamera;

			m_cameraMain.orthographicSize = aux;
			m_cameraBrush.orthographicSize = aux;
		}

	}
}
