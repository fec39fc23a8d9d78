/*
 * Slides this object with iTween between positionVisible and positionInvisible, both in local
 * space. Each move takes one second. When a move completes, it can send a named message to a given
 * object.
 */
namespace Belsadex.Bravetor.Lessons.L3
{
	using System.Collections;
	using UnityEngine;

	public class MarkerMovement : MonoBehaviour
	{
		public Vector3 positionVisible;
		public Vector3 positionInvisible;

		public bool setValue = false;

		public void appear(GameObject go, string callback)
    {
			Hashtable itween = new Hashtable();
      itween["position"] = positionVisible;
      itween["time"] = 1f;
      itween["delay"] = 0.001f;
			itween["oncompletetarget"] = go;
			itween["oncomplete"] = callback;
			// With islocal set, both positions are read relative to the parent, not in world
			// space.
			itween["islocal"] = true;
      iTween.MoveTo(this.gameObject, itween);
    }

    public void disappear(GameObject go=null, string callback="")
    {
			Hashtable itween = new Hashtable();
      itween["position"] = positionInvisible;
      itween["time"] = 1f;
      itween["delay"] = 0.001f;
			itween["islocal"] = true;
			// The completion keys are added only when a target is passed, so disappear() with its
			// defaults just moves and notifies no one.
			if (go != null) {
				itween["oncompletetarget"] = go;
				itween["oncomplete"] = callback;
			}
			iTween.MoveTo(this.gameObject, itween);
    }
  }
}
