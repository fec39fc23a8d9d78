using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L20
{
	/// <summary>
	/// The puzzle board of one round. A piece dropped on the board is placed in its slot (the
	/// board's child named like the piece) when it has the puzzle's colour, which raises
	/// onCorrectPiece; a piece of another colour is refused and reported as a wrong answer.
	/// </summary>
	public class PuzzleScheme : MonoBehaviour
	{
		public delegate void PieceHandler(GameObject piece);

		public static event PieceHandler onCorrectPiece;

		public ColorName puzzleColor;
		public MF3Controller controller;

		public bool tryColocatePiece(Collider2D piece)
		{
			if (piece == null)
			{
				return false;
			}

			Collider2D board = GetComponent<Collider2D>();
			Vector2 point = piece.transform.position;
			if (board != null && !board.OverlapPoint(point))
			{
				return false;
			}

			PiecePlacement placement = piece.GetComponent<PiecePlacement>();
			if (placement == null || placement.placed)
			{
				return false;
			}
			if (placement.pieceColor != puzzleColor)
			{
				if (controller != null)
				{
					controller.wrongColor();
				}
				return false;
			}

			Transform slot = transform.Find(pieceName(piece.gameObject));
			if (slot != null)
			{
				piece.transform.position = slot.position;
				piece.transform.rotation = slot.rotation;
			}
			piece.transform.SetParent(transform, true);
			piece.enabled = false;
			placement.placed = true;
			Rigidbody2D body = piece.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.velocity = Vector2.zero;
				body.isKinematic = true;
			}
			AudioEngine.Sound("Game/PiecePlaced").Play(false);

			if (onCorrectPiece != null)
			{
				onCorrectPiece(piece.gameObject);
			}
			return true;
		}

		private static string pieceName(GameObject piece)
		{
			string name = piece.name;
			int clone = name.IndexOf("(Clone)");
			return clone >= 0 ? name.Substring(0, clone).Trim() : name;
		}
	}
}
