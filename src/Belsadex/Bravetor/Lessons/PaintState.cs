using System.Collections;
using System.Collections.Generic;
using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MF
{
	/// <summary>
	/// Paint stage of the letter lessons: shows the round's letter (lettersName[round]) on its
	/// canvas and lets the child paint it with the finger. When enough of the letter is covered the
	/// stage closes and tells the controller (PaintFinished).
	/// </summary>
	public class PaintState : MonoBehaviour
	{
		/// <summary>
		/// Letter of each round; also the name of its voices ("Other/&lt;letter&gt;").
		/// </summary>
		public string[] lettersName = new string[0];
		/// <summary>
		/// One letter shape per round, each with a Collider2D that the painting must cover.
		/// </summary>
		public GameObject[] letters = new GameObject[0];
		public GameObject canvas;
		public GameObject brushPrefab;
		/// <summary>
		/// Painted dots needed on the letter before it counts as painted.
		/// </summary>
		public int dotsToFinish = 40;
		public float dotSpacing = 0.25f;

		[HideInInspector]
		public MFGameController controller;

		private bool _painting;
		private int _dots;
		private Vector3 _lastDot;
		private bool _hasLastDot;
		private List<GameObject> _strokes = new List<GameObject>();

		public bool Painting { get { return _painting; } }
		public int Dots { get { return _dots; } }

		void Awake()
		{
			showCanvas(false);
		}

		public IEnumerator startStage()
		{
			if (controller == null)
			{
				controller = FindObjectOfType<MFGameController>();
			}
			clearStrokes();
			_dots = 0;
			_hasLastDot = false;
			showCanvas(true);
			AudioEngine.Voice("Other/Paint").Play(false);
			yield return new WaitForSeconds(0.5f);
			_painting = true;
		}

		void Update()
		{
			if (!_painting || Camera.main == null)
			{
				return;
			}
			if (!Input.GetMouseButton(0))
			{
				_hasLastDot = false;
				return;
			}

			Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			point.z = 0f;
			if (_hasLastDot && Vector3.Distance(point, _lastDot) < dotSpacing)
			{
				return;
			}
			_lastDot = point;
			_hasLastDot = true;
			paintDot(point);
		}

		/// <summary>
		/// Paints one dot; dots on the letter count towards finishing it.
		/// </summary>
		public void paintDot(Vector3 point)
		{
			if (!_painting)
			{
				return;
			}
			GameObject dot = brushPrefab != null ? Instantiate(brushPrefab) : new GameObject("Paint");
			dot.transform.position = point;
			if (canvas != null)
			{
				dot.transform.SetParent(canvas.transform, true);
			}
			_strokes.Add(dot);

			Collider2D shape = currentLetterShape();
			if (shape == null || shape.OverlapPoint(point))
			{
				_dots++;
			}
			if (_dots >= dotsToFinish)
			{
				finishStage();
			}
		}

		/// <summary>
		/// Shows or hides the painted letter as the round's reward.
		/// </summary>
		public void ShowReward(bool show)
		{
			GameObject letter = currentLetter();
			if (letter != null)
			{
				letter.SetActive(show);
			}
			if (!show)
			{
				clearStrokes();
			}
		}

		public void finishStage()
		{
			if (!_painting)
			{
				return;
			}
			_painting = false;
			AudioEngine.Sound("General/Finish").Play(false);
			showCanvas(false);
			if (controller != null)
			{
				controller.PaintFinished();
			}
		}

		private GameObject currentLetter()
		{
			int round = controller != null ? controller.round : 0;
			return round >= 0 && round < letters.Length ? letters[round] : null;
		}

		private Collider2D currentLetterShape()
		{
			GameObject letter = currentLetter();
			return letter != null ? letter.GetComponent<Collider2D>() : null;
		}

		private void showCanvas(bool show)
		{
			if (canvas != null)
			{
				canvas.SetActive(show);
			}
			GameObject letter = currentLetter();
			if (letter != null)
			{
				letter.SetActive(show);
			}
		}

		private void clearStrokes()
		{
			for (int i = 0; i < _strokes.Count; i++)
			{
				if (_strokes[i] != null)
				{
					Destroy(_strokes[i]);
				}
			}
			_strokes.Clear();
		}
	}
}
