using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Small helpers shared by the lesson games.
	/// </summary>
	public static class Util
	{
		private static List<int> _noRepeatPool = new List<int>();

		/// <summary>
		/// Returns a value in 0..count-1 that was not returned since the last restart; restart (or an
		/// empty pool) refills the pool, so count calls after a restart give a permutation.
		/// </summary>
		public static int getNoRepeatRandomInt(int count, bool restart)
		{
			if (restart || _noRepeatPool.Count == 0)
			{
				_noRepeatPool.Clear();
				for (int i = 0; i < count; i++)
				{
					_noRepeatPool.Add(i);
				}
			}

			if (_noRepeatPool.Count == 0)
			{
				return 0;
			}

			int index = Random.Range(0, _noRepeatPool.Count);
			int value = _noRepeatPool[index];
			_noRepeatPool.RemoveAt(index);
			return value;
		}

		/// <summary>
		/// World point under a screen position, at the camera's depth, so a ray cast along +z from it
		/// crosses every object in front of the camera.
		/// </summary>
		public static Vector3 getRaicastStartPosition(Vector3 screenPos)
		{
			Camera camera = Camera.main;
			Vector3 position = camera.ScreenToWorldPoint(screenPos);
			position.z = camera.transform.position.z;
			return position;
		}
	}
}
