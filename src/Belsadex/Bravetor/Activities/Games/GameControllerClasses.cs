/*
 * Defines a base for game controllers that announce their start and finish through static events
 * shared by every controller, plus a generic controller that serves objectives one at a time. On
 * Start, InstructionsGameController copies its editor list into objectivesRuntime, then picks the
 * current objective in order or at random and removes it from that pool. Correct and Incorrect
 * count answers on the current objective. A per-frame timer, armed by StartTimeout, calls Timeout
 * every m_timeoutLimit seconds while it runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belsadex.Bravetor.Activities.Games
{
    public abstract class GameController : MonoBehaviour
    {	
		
        /// <summary>
        /// Static, so a handler hears every controller's start and gets the sender as its argument.
        /// </summary>
        public delegate void OnStartDelegate(GameController controller);
        public static event OnStartDelegate OnStart;

        public delegate void OnFinishDelegate(GameController controller);
        public static event OnFinishDelegate OnFinish;
		
        public virtual List<Objective> GetObjectives()
        {
            return null;
        }


        protected virtual void Start()
        {
            if (OnStart != null)
            {
                OnStart(this);
            }
        }

        /// <summary>
        /// This class never calls Finish; derived classes call it themselves.
        /// </summary>
        protected virtual void Finish()
        {
            if (OnFinish != null)
            {
                OnFinish(this);
            }
        }

        public abstract bool IsCompleted();


    }

    public class InstructionsGameController<T> : GameController where T : Objective
    {
        public List<T> objectives = new List<T>();
        public bool shuffleObjectives = false;

        public bool chooseRandomly = false;

        protected bool m_completed = false;

        private T currentObjective = null;

        private int m_level = 0;

        private float m_timeoutLimit = 3f;
        private bool m_timeoutCounting = false;
        private float m_timeoutTimePassed = 0f;
        private int m_timeoutTimes = 0;

        [HideInInspector]
        public List<T> objectivesRuntime = new List<T>();

        protected override void Start()
        {
            base.Start();

            if (shuffleObjectives)
            {
                objectives.Shuffle();
            }

            // The copy is made after Shuffle runs, so the runtime pool takes whatever order
            // objectives has at that point.
            objectivesRuntime.AddRange(objectives);

            // The first objective is picked at once, so objectivesRuntime must not be empty when
            // Start runs.
            NextObjective();
        }

        public override bool IsCompleted()
        {
            return m_completed;
        }

        protected virtual void Update()
        {
            TimeoutTimer();
        }

        public virtual void NextObjective()
        {
            if (chooseRandomly)
            {
                currentObjective = objectivesRuntime.GetRandom();
            }
            else {
                currentObjective = objectivesRuntime[0];
            }
            // Remove drops only the first matching entry, so an objective listed twice can be
            // served again.
            objectivesRuntime.Remove(currentObjective);
        }

        public virtual void Instruction()
        {
            Debug.Log("Instruction");
        }

        public virtual void Correct()
        {
            Debug.Log("Correct");
            // NextObjective must have run first; before that the current objective is null.
            GetCurrentObjective().correctTimes++;
        }

        public virtual void Incorrect()
        {
            Debug.Log("Incorrect");
            GetCurrentObjective().incorrectTimes++;
        }

        public Objective GetCurrentObjective()
        {
            return currentObjective;
        }

        public int GetObjectivesLeft() {
            return objectivesRuntime.Count;
        }
			
		#region TIMEOUT_METHODS
		
		public virtual void Timeout() {
			// This also restarts the elapsed time. An override that skips base leaves the time at
			// the limit, so Timeout would then run every frame.
			m_timeoutTimes++;
			m_timeoutTimePassed = 0f;
		}
		
		public void StartTimeout() {
			m_timeoutCounting = true;
		}
		
		public void PauseTimeout() {
			m_timeoutCounting = false;
		}
		
		/// <summary>
		/// Clears the time and the count without changing whether the timer runs.
		/// </summary>
		public void ResetTimeout() {
			m_timeoutTimePassed = 0f;
			m_timeoutTimes = 0;
		}
		
		private void TimeoutTimer() {
			if (m_timeoutCounting) {
				// The check comes before deltaTime is added. With a limit of 3, Timeout fires on
				// the first frame the elapsed time reaches 3, and counting restarts from that
				// frame's deltaTime.
				if (m_timeoutTimePassed >= m_timeoutLimit) {
					Timeout();
				}
				m_timeoutTimePassed += Time.deltaTime;
			}
		}
		#endregion
    }

    public class Objective
    {
        public string name;

        [HideInInspector]
        public int correctTimes = 0;
        [HideInInspector]
        public int incorrectTimes = 0;

    }
}
