using UnityEngine;

/// <summary>
/// The in-app purchase hub on the "RalrezoManager" object. Init prepares it at start and
/// InitOnline once the server session is up; the store side is written separately.
/// </summary>
public class RalrezoIAP : MonoBehaviour
{
	/// <summary>Why a purchase failed; code is a store error key ("" when unknown).</summary>
	public class ErrorResult
	{
		public string code;

		public ErrorResult()
		{
			code = string.Empty;
		}
	}

	public bool initialized { get; private set; }
	public bool initializedOnline { get; private set; }

	public void Init()
	{
		initialized = true;
	}

	public void InitOnline()
	{
		initializedOnline = true;
	}
}
