/*
 * Turns a press into a SendMessage call on a listener. The onButtonDown flag picks whether
 * buttonDown or buttonUpInside fires it, so each press sends only once. Awake falls back to the
 * button's own GameObject and to "click".
 */
using UnityEngine;

namespace Belsadex.Utilities {
	public class Button : MonoBehaviour {

		public GameObject listener = null;
		public string message = "click";
		public int[] intParameters = null;
		public bool allowMultitouch = true;
		public bool onButtonDown = false;
		public bool sendFingerId = false;

		public void Awake()
		{
			if(listener == null)
			{
				listener = gameObject;
			}

			if(string.IsNullOrEmpty(message))
			{
				message = "click";
			}
		}

		public void buttonDown(int fingerId) {

			if(onButtonDown == false) {
				return; 
			}

			action(fingerId);
		}
		
		public void buttonUpInside(int fingerId) {

			if(onButtonDown == true) {
				return; 
			}

			action(fingerId);
		}

		private void action(int fingerId)
		{
			// The listener may have been set to null after Awake.
			if(listener == null)
			{
				return;
			}

			if(sendFingerId)
			{
				listener.SendMessage(message, fingerId);
				return;
			}

			// The argument depends on the array's length. An empty or null array sends nothing,
			// {3} sends 3, and {3,4} sends the whole array.
			if(intParameters == null || intParameters.Length == 0)
			{
				listener.SendMessage(message);
			}
			else if(intParameters.Length == 1)
			{
				listener.SendMessage(message, intParameters[0]);
			}
			else
			{
				listener.SendMessage(message, intParameters);
			}
		}
	}
}
