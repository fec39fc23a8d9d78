using Belsadex.Bravetor.Lessons.SI;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L3
{
	/// <summary>
	/// A toy of the toy-drop lesson. restart sets it on the left or right platform; once its
	/// platform opens it falls and the child can steer it (allowMove). Landing in a finish trigger
	/// (tag "Collision Finish Desert", named with its spot number last, e.g. "Finish2") reports the
	/// toy and the spot to SI2Controller.finish.
	/// </summary>
	public class Toy : MonoBehaviour
	{
		public const string FINISH_TAG = "Collision Finish Desert";
		private static readonly Vector3 PLATFORM_OFFSET = new Vector3(0f, 1f, 0f);

		public EToys type;
		public bool isCorrect;
		public bool allowMove;

		private bool _finished;

		public void restart(bool left)
		{
			SI2Controller controller = SI2Controller.instance;
			if (controller != null)
			{
				GameObject platform = left ? controller.platformLeft0 : controller.platformRight1;
				if (platform != null)
				{
					transform.position = platform.transform.position + PLATFORM_OFFSET;
				}
			}

			Rigidbody2D body = GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.isKinematic = true;
				body.velocity = Vector2.zero;
			}
			allowMove = true;
			_finished = false;
			// Switched on by SI2Controller.platformButton when its platform opens.
			enabled = false;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (_finished || !enabled || other.tag != FINISH_TAG)
			{
				return;
			}
			SI2Controller controller = SI2Controller.instance;
			if (controller == null || controller.toy != this || controller.state != SI2Controller.EState.playing)
			{
				return;
			}
			_finished = true;
			controller.finish(isCorrect, finishPosition(other.gameObject.name));
		}

		/// <summary>
		/// The spot number written last in the trigger's name; -1 when it has none.
		/// </summary>
		public static int finishPosition(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return -1;
			}
			char last = name[name.Length - 1];
			return char.IsDigit(last) ? last - '0' : -1;
		}
	}
}
