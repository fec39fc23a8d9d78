using System;
using System.Collections;
using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MF
{
	/// <summary>
	/// Base of the letter lessons (MF): rounds that each end with a paint stage. When the child has
	/// painted the round's letter, the reward runs (RewardEarned), the round count goes up and the
	/// next round starts (NextObjective). round is 0-based and reaches totalObjectives after the
	/// last round.
	/// </summary>
	public abstract class MFGameController : GameController
	{
		[Serializable]
		public class SceneObjectToMove
		{
			public GameObject objectToMove;
			public Vector3 outsidePosition;
			public Vector3 initialPosition;
		}

		/// <summary>
		/// Longest wait on the reward before the next round starts by itself.
		/// </summary>
		public float rewardTime = 12f;

		[HideInInspector]
		public int round;
		public PaintState paintState;
		/// <summary>
		/// Backgrounds that slide in from the second round on, one per later round.
		/// </summary>
		public GameObject[] laterBackground = new GameObject[0];
		public SceneObjectToMove[] sceneObjectsToMove = new SceneObjectToMove[0];

		private bool _nextPressed;

		protected virtual void Start()
		{
			round = 0;
			if (paintState == null)
			{
				paintState = FindObjectOfType<PaintState>();
			}
			if (paintState != null)
			{
				paintState.controller = this;
			}
			for (int i = 0; i < sceneObjectsToMove.Length; i++)
			{
				// An unset initial position is the object's place in the scene.
				if (sceneObjectsToMove[i] != null && sceneObjectsToMove[i].objectToMove != null && sceneObjectsToMove[i].initialPosition == Vector3.zero)
				{
					sceneObjectsToMove[i].initialPosition = sceneObjectsToMove[i].objectToMove.transform.position;
				}
			}
		}

		/// <summary>
		/// Starts the next round, or leaves after the last one.
		/// </summary>
		public virtual IEnumerator NextObjective()
		{
			yield break;
		}

		/// <summary>
		/// Shows the painted letter as the round's reward.
		/// </summary>
		public virtual IEnumerator RewardEarned()
		{
			AudioEngine.Sound("General/Reward").Play(false);
			if (paintState != null)
			{
				paintState.ShowReward(true);
			}
			yield break;
		}

		/// <summary>
		/// Called by the paint stage once the letter is painted.
		/// </summary>
		public void PaintFinished()
		{
			StartCoroutine(finishRound());
		}

		/// <summary>
		/// Tap on the reward: go on to the next round at once.
		/// </summary>
		public void NextPressed()
		{
			_nextPressed = true;
		}

		private IEnumerator finishRound()
		{
			_nextPressed = false;
			yield return StartCoroutine(RewardEarned());
			float time = 0f;
			while (!_nextPressed && time < rewardTime)
			{
				time += Time.deltaTime;
				yield return null;
			}
			if (paintState != null)
			{
				paintState.ShowReward(false);
			}
			round++;
			if (round == totalObjectives && _gameManager != null)
			{
				_gameManager.SendMessage("FinishLesson");
			}
			yield return StartCoroutine(NextObjective());
		}
	}
}
