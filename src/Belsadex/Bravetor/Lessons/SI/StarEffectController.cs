using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.SI
{
	/// <summary>
	/// Burst of stars where the controller has been placed.
	/// </summary>
	public class StarEffectController : MonoBehaviour
	{
		public void makeStars()
		{
			ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < systems.Length; i++)
			{
				systems[i].Play();
			}
			AudioEngine.Sound("Game/stars").Play(false);
		}
	}
}
