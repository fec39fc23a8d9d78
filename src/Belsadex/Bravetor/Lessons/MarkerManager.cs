using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// The lesson's reward board: one slot per element to win, in a fixed order. Slots start faded
	/// and are marked (full colour) as the child earns them; the board shows for a moment on each
	/// reward and stays up after the final one.
	/// </summary>
	public class MarkerManager : MonoBehaviour
	{
		[Serializable]
		public class MarkerElement
		{
			public string name;
			public Sprite sprite;
		}

		private const float UNMARKED_ALPHA = 0.35f;
		private const float SHOW_TIME = 2.5f;

		/// <summary>
		/// The slots; each slot's name is what the lesson asks for (a food, a shape, a toy).
		/// </summary>
		public List<GameObject> elements = new List<GameObject>();
		/// <summary>
		/// Parent of the slots made by AssignMarkerElements; this object when unset.
		/// </summary>
		public Transform elementsParent;
		/// <summary>
		/// The board that ShowMarker shows; this object when unset.
		/// </summary>
		public GameObject board;

		private List<int> _markedIndexes = new List<int>();
		private int[] _order;
		private bool _final;
		private float _hideTime = -1f;

		void Start()
		{
			for (int i = 0; i < elements.Count; i++)
			{
				if (!_markedIndexes.Contains(i))
				{
					SetAlpha(i, UNMARKED_ALPHA);
				}
			}
		}

		void Update()
		{
			if (_hideTime >= 0f && !_final && Time.time >= _hideTime)
			{
				_hideTime = -1f;
				GetBoard().SetActive(false);
			}
		}

		public void ClearMarkerElements()
		{
			for (int i = 0; i < elements.Count; i++)
			{
				if (elements[i] != null)
				{
					Destroy(elements[i]);
				}
			}
			elements.Clear();
			_markedIndexes.Clear();
			_order = null;
		}

		public void AssignMarkerElements(MarkerElement[] markerElements)
		{
			Transform parent = elementsParent != null ? elementsParent : transform;
			for (int i = 0; i < markerElements.Length; i++)
			{
				GameObject slot = new GameObject(markerElements[i].name);
				slot.transform.SetParent(parent, false);
				Image image = slot.AddComponent<Image>();
				image.sprite = markerElements[i].sprite;
				elements.Add(slot);
				SetAlpha(elements.Count - 1, UNMARKED_ALPHA);
			}
		}

		/// <summary>
		/// The order in which the lesson asks for the slots: every slot index once, shuffled. Made
		/// once and kept, so GetOtherRandomIndex can tell which slot is current.
		/// </summary>
		public int[] GetElementIndexes()
		{
			if (_order == null || _order.Length != elements.Count)
			{
				List<int> pool = new List<int>();
				for (int i = 0; i < elements.Count; i++)
				{
					pool.Add(i);
				}
				_order = new int[pool.Count];
				for (int i = 0; i < _order.Length; i++)
				{
					int index = UnityEngine.Random.Range(0, pool.Count);
					_order[i] = pool[index];
					pool.RemoveAt(index);
				}
			}
			return _order;
		}

		/// <summary>
		/// A random slot index other than the one asked for at position current of the order.
		/// </summary>
		public int GetOtherRandomIndex(int current)
		{
			int[] order = GetElementIndexes();
			int wanted = order[Mathf.Clamp(current, 0, order.Length - 1)];
			if (elements.Count < 2)
			{
				return wanted;
			}
			int other;
			do
			{
				other = UnityEngine.Random.Range(0, elements.Count);
			} while (other == wanted);
			return other;
		}

		public Vector3 GetElementPos(int index)
		{
			return elements[index].transform.position;
		}

		public void ShowMarker()
		{
			GetBoard().SetActive(true);
			if (!_final)
			{
				_hideTime = Time.time + SHOW_TIME;
			}
		}

		public void ShowMarkerFinal()
		{
			if (_final)
			{
				return;
			}
			_final = true;
			_hideTime = -1f;
			GetBoard().SetActive(true);
			AudioEngine.Sound("General/FinalReward").Play(false);
		}

		public void MarkElement(int index)
		{
			if (index < 0 || index >= elements.Count || _markedIndexes.Contains(index))
			{
				return;
			}
			_markedIndexes.Add(index);
			SetAlpha(index, 1f);
			AudioEngine.Sound("General/Reward").Play(false);
		}

		public bool IsMarked(int index)
		{
			return _markedIndexes.Contains(index);
		}

		/// <summary>
		/// Shows the board and marks the slot after delay seconds; notFinal false ends with the final
		/// board.
		/// </summary>
		public void RewardEarned(int index, bool notFinal = true, float delay = 0f)
		{
			StartCoroutine(rewardEarned(index, notFinal, delay));
		}

		private IEnumerator rewardEarned(int index, bool notFinal, float delay)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			ShowMarker();
			MarkElement(index);
			if (!notFinal)
			{
				ShowMarkerFinal();
			}
		}

		private GameObject GetBoard()
		{
			return board != null ? board : gameObject;
		}

		private void SetAlpha(int index, float alpha)
		{
			if (elements[index] == null)
			{
				return;
			}
			Image image = elements[index].GetComponent<Image>();
			if (image != null)
			{
				Color color = image.color;
				color.a = alpha;
				image.color = color;
			}
		}
	}
}
