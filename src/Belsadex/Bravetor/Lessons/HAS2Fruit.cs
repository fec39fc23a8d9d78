/*
 * Makes a hanging fruit drop when it is clicked or when a falling body hits it. Awake turns its
 * collider off. A click drops the fruit, gives it a small random sideways push and asks the
 * CountElements controller to play a voice. A gravityScale of 1 marks a fruit that is already
 * falling, and collisions play a bump sound and pass the fall on to hanging fruits they strike.
 */
namespace Belsadex.Bravetor.Lessons
{
using UnityEngine;
using Belsadex.Utilities;
	
	public class HAS2Fruit : MonoBehaviour {
		public CountElements controller;

		private Collider2D shapeCollider;

		private void Awake()
		{
			// The collider must be cached before Setup, which disables it.
			CacheCollider();
			Setup();
		}

		void CacheCollider()
		{
			if (shapeCollider == null)
			{
				shapeCollider = GetComponent<Collider2D>();
			}
		}
		
		void Setup()
		{
			// The collider stays off while the fruit hangs so it does not collide before it
			// falls.
			shapeCollider.enabled = false;
		}

		private void clickButton()
		{
			Belsadex.Bravetor.Core.Audio.AudioEngine.Sound("Game/fallingObject", "FallingObject", string.Empty).SetFormat(Core.Audio.AudioFormat.mp3).Play();
			
			Fall();

			shapeCollider.enabled = true;
			
			// The x force, between -1 and 1, is applied at world point (0, -3), so it can add some
			// spin as well as a sideways push.
			GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector3(Random.Range(-1f, 1f), 0, 0), new Vector3(0, -3, 0));
			
			controller.playVoice();
		}
		
		private void Fall()
		{
			// A gravityScale of 1 means the fruit is already falling, so repeat calls do nothing.
			if(GetComponent<Rigidbody2D>().gravityScale == 1)
			{
				return;
			}
			
			Belsadex.Utilities.Button button = GetComponentInChildren<Belsadex.Utilities.Button>();
			if(button)
			{
				// Removes the child button object before the fruit starts to fall.
				Destroy(button.gameObject);
			}
			
			GetComponent<Rigidbody2D>().gravityScale = 1;
			shapeCollider.enabled = true;
		}

		void OnCollisionEnter2D(Collision2D coll) {
			
			bool isFruit = coll.gameObject.GetComponent<HAS2Fruit>() != null;
			// Checks only the other body's gravityScale, so any body with gravityScale 1 counts
			// here, fruit or not.
			bool isRigidFruit = coll.rigidbody && (coll.rigidbody.gravityScale == 1);
			
			// Plays the bump for contacts with anything that is not a fruit and with falling
			// fruits, but not with hanging fruits.
			if(isFruit == false || (isFruit && isRigidFruit))
			{
				float mag = (coll.relativeVelocity.x + coll.relativeVelocity.y);
				mag = Mathf.Abs(mag);
				mag /= 5;
				//Audio Bump
				Belsadex.Bravetor.Core.Audio.AudioEngine.Sound("Game/fallingFruit", "FallingFruit", string.Empty).SetFormat(Core.Audio.AudioFormat.aif).Play();
			}

			// A hanging fruit hit by a falling body starts to fall itself, which can pass on down
			// a chain of fruits.
			if (isRigidFruit) { 
				Fall();
			}
		}
	}

}
