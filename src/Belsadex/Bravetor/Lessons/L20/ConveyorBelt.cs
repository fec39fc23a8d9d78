using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L20
{
	/// <summary>
	/// The belt that carries the pieces to the right. Pieces that pass rightLimit are handed back to
	/// the lesson (RepositionPiece), which queues them again at the left. The rollers turn with the
	/// belt.
	/// </summary>
	public class ConveyorBelt : MonoBehaviour
	{
		public MF3Controller controller;
		public float rightLimit = 13f;
		public float speedScale = 1f;
		public Transform[] rollers = new Transform[0];

		private int _speed;

		public int Speed { get { return _speed; } }

		void Awake()
		{
			if (controller == null)
			{
				controller = FindObjectOfType<MF3Controller>();
			}
		}

		public void SetPlatformSpeed(int speed)
		{
			_speed = speed;
		}

		void Update()
		{
			if (_speed == 0 || controller == null || controller.piecesInstantiated == null)
			{
				return;
			}

			float step = _speed * speedScale * Time.deltaTime;
			for (int i = 0; i < rollers.Length; i++)
			{
				if (rollers[i] != null)
				{
					rollers[i].Rotate(0f, 0f, -step * 90f);
				}
			}

			List<GameObject> pieces = new List<GameObject>(controller.piecesInstantiated);
			for (int i = 0; i < pieces.Count; i++)
			{
				GameObject piece = pieces[i];
				if (piece == null)
				{
					continue;
				}
				PiecePlacement placement = piece.GetComponent<PiecePlacement>();
				if (placement != null && placement.placed)
				{
					continue;
				}
				piece.transform.position += new Vector3(step, 0f, 0f);
				if (piece.transform.position.x > rightLimit)
				{
					controller.RepositionPiece(piece);
				}
			}
		}
	}
}
