/*
 * Base for video UI modules that act through the controller field.
 */
using UnityEngine;

public abstract class VideoModule : MonoBehaviour 
{
	#region VARIABLES
	[ReadOnly]
	public VideoController controller;
	#endregion

	#region GENERIC
	public abstract void Setup ();
	public abstract void ResetUI ();
	#endregion
}
