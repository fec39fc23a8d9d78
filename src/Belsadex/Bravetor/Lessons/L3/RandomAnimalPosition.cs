/*
 * Moves the controller's animal to the x of the given entry in posiblePositions, keeping its y and
 * z.
 */
namespace Belsadex.Bravetor.Lessons.L3
{
	using UnityEngine;

	public class RandomAnimalPosition : MonoBehaviour
	{
		public Transform[] posiblePositions;

		public void setPosition(int position) {
			var p = SI2Controller.instance.animal.transform.position;
			p.x = posiblePositions[position].position.x;
			SI2Controller.instance.animal.transform.position = p;
		}

	}
}
