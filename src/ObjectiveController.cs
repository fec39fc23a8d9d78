	/*
	 * Generic base that holds the objective list and keeps one instance in a static field. Its
	 * start, correct, incorrect, next-objective and finish hooks only log here. It also stores a
	 * current objective through SetObjective and GetObjective. Start calls StartGame, which
	 * subclasses override.
	 */
	using System.Collections.Generic;
	using UnityEngine;
	using Belsadex.Bravetor.Activities.Games;
	

	public class ObjectiveController<T> : MonoBehaviour where T : Objective {

		public List<T> ObjectiveElements = new List<T> ();

		/// <summary>
		/// Statics in a generic class exist once per type argument, so each T gets its own
		/// Instance.
		/// </summary>
		protected static ObjectiveController<T> Instance;
		Objective actualObjective;

		protected virtual void Awake () {
			SetInstance ();
		}

		protected virtual void Start () {
			StartGame ();
		}

		public static ObjectiveController<T> GetInstance () {
			return Instance;
		}

		void SetInstance () {
			// The first instance is kept, and a later one destroys only its own component.
			if (Instance == null) {
				Instance = this;
			} else {
				Destroy (this);
			}
		}

		public virtual void StartGame () {
			Debug.Log ("Start Game");
		}

		public virtual void Correct () {
			Debug.Log ("Correct");
		}

		public virtual void Incorrect () {
			Debug.Log ("Incorrect");
		}

		protected virtual void NextObjective () {
			Debug.Log ("NextObjective");
		}

		/// <summary>
		/// This is not virtual, so subclasses hide it and call base.FinishGame to keep the log.
		/// </summary>
		public void FinishGame () {
			Debug.Log ("Finish Game");
		}


		public Objective GetObjective () {
			return actualObjective;
		}

		public void SetObjective (Objective newObjective) {
			actualObjective = newObjective;
		}

	}
