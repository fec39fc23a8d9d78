using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the level functions that GameManager reads from levels_configuration on the lesson's
/// GameController (G1, G2, G3, E1, B1, B2: public, no parameters, returning a delay in seconds).
/// </summary>
public static class ExecutionUtils
{
	/// <summary>
	/// Calls the function at once and returns the delay it reports; 0 when the controller has no
	/// such public method or the method returns no float.
	/// </summary>
	public static float ExecuteFunctionWithNoDelay(MethodInfo mi, GameController target)
	{
		if (mi == null || target == null)
		{
			DebugSystem.Log("ExecutionUtils: level function not found on " + (target != null ? target.GetType().Name : "null"));
			return 0f;
		}
		object result = mi.Invoke(target, null);
		return result is float ? (float)result : 0f;
	}

	/// <summary>
	/// Calls the function by name after the delay through MonoBehaviour.Invoke, so the target's
	/// CancelInvoke (GameManager.Correct and Incorrect) cancels it. A negative delay runs it on the
	/// next frame.
	/// </summary>
	public static void ExecuteFunctionWithDelay(string methodName, float delay, GameController target)
	{
		if (target == null || string.IsNullOrEmpty(methodName))
			return;
		target.Invoke(methodName, Mathf.Max(0f, delay));
	}
}
