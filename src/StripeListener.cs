using UnityEngine;

/// <summary>
/// Receives the native Stripe plug-in's messages on the "StripeListener" object.
/// </summary>
public class StripeListener : MonoBehaviour
{
	/// <summary>The card token answer: {token, error{code, description, cardErrorCode}}.</summary>
	public void OnCreateToken(string json)
	{
		StripeSDK.ProcessStripeResponse(json);
	}
}
