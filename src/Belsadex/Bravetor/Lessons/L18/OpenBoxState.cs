/*
 * Links the controller and the present: startStage shows the present and returns only once the
 * present is ready to be tapped, and finishStage is called by PresentBox after opening to hand
 * control to the paint stage.
 */
using UnityEngine;
using System.Collections;
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.Lessons.L18
{
    public class OpenBoxState : MonoBehaviour
    {
        [HideInInspector]
        public MF1Controller _controller;
        private PresentBox _present;

        void Start()
        {
            _controller = FindObjectOfType<MF1Controller>();
            _present = FindObjectOfType<PresentBox>();
        }

        /// <summary>
        /// The controller waits on this before it clears the family members away.
        /// </summary>
        public IEnumerator startStage()
        {
            DebugSystem.Log("Showing box");
            yield return StartCoroutine(_present.showPresent(true));
        }

        public IEnumerator finishStage()
        {
            DebugSystem.Log("Finish box part");
            _controller.changeToPaintState();
            yield return null;
        }
    }

}
