using UnityEngine;

namespace Belsadex.Bravetor.WordRecognition
{
	/// <summary>
	/// The hint hand: while enabled, its children show after timeout seconds without a touch and
	/// hide again on the next touch; disabling it hides them. The prefab has it disabled;
	/// WordRecognitionLauncher.showHand turns it on and off.
	/// </summary>
	public class HandTimeout : MonoBehaviour
	{
		public float timeout = WordRecognitionLauncher.TIME_SHOWING_HAND;

		private float m_idle;

		void OnEnable()
		{
			m_idle = 0f;
			Show(false);
		}

		void OnDisable()
		{
			Show(false);
		}

		void Update()
		{
			if (Input.GetMouseButton(0))
			{
				m_idle = 0f;
				Show(false);
				return;
			}
			m_idle += Time.deltaTime;
			if (m_idle >= timeout)
				Show(true);
		}

		private void Show(bool show)
		{
			for (int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).gameObject.SetActive(show);
		}
	}
}
