using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Makes a tappable object pulse while the component is enabled; disabling it restores the size.
	/// </summary>
	public class BouncingButton : MonoBehaviour
	{
		public float amplitude = 0.06f;
		public float speed = 4f;

		private Vector3 _scale;
		private bool _scaleKept;
		private float _time;

		void OnEnable()
		{
			if (!_scaleKept)
			{
				_scale = transform.localScale;
				_scaleKept = true;
			}
			_time = 0f;
		}

		void OnDisable()
		{
			if (_scaleKept)
			{
				transform.localScale = _scale;
			}
		}

		void Update()
		{
			_time += Time.deltaTime;
			transform.localScale = _scale * (1f + amplitude * Mathf.Sin(_time * speed));
		}
	}
}
