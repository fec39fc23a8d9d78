using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Speech balloon that shows the wanted item as a hint. SetSprite picks the item and the balloon
	/// style; enabling the component shows it for showTime seconds, then it hides and disables
	/// itself.
	/// </summary>
	public class HintBubble : MonoBehaviour
	{
		public SpriteRenderer balloonRenderer;
		public SpriteRenderer contentRenderer;
		/// <summary>
		/// Balloon sprites, found by style name ("SkyBalloon", "OceanBalloon").
		/// </summary>
		public List<Sprite> styles = new List<Sprite>();
		public float showTime = 3f;

		private Sprite _content;
		private float _hideTime;

		public string Style { get; private set; }

		void Awake()
		{
			show(false);
		}

		void OnEnable()
		{
			// Nothing to show until SetSprite has named an item.
			if (_content == null)
			{
				enabled = false;
				return;
			}
			show(true);
			_hideTime = Time.time + showTime;
		}

		void OnDisable()
		{
			show(false);
		}

		void Update()
		{
			if (Time.time >= _hideTime)
			{
				enabled = false;
			}
		}

		public void SetSprite(Sprite sprite, string style)
		{
			_content = sprite;
			Style = style;
			if (contentRenderer != null)
			{
				contentRenderer.sprite = sprite;
			}
			if (balloonRenderer != null)
			{
				for (int i = 0; i < styles.Count; i++)
				{
					if (styles[i] != null && styles[i].name == style)
					{
						balloonRenderer.sprite = styles[i];
						break;
					}
				}
			}
		}

		private void show(bool visible)
		{
			if (balloonRenderer != null)
			{
				balloonRenderer.enabled = visible;
			}
			if (contentRenderer != null)
			{
				contentRenderer.enabled = visible;
			}
		}
	}
}
