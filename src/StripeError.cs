/// <summary>
/// A Stripe purchase error: the Stripe error code, its description and, for card errors, the
/// card error code.
/// </summary>
public class StripeError : RalrezoIAP.ErrorResult
{
	public string description;
	private string m_cardErrorCode;

	public StripeError(string code, string description, string cardErrorCode)
	{
		this.code = code ?? string.Empty;
		this.description = description ?? string.Empty;
		m_cardErrorCode = cardErrorCode ?? string.Empty;
	}

	public string GetCardErrorCode()
	{
		return m_cardErrorCode;
	}
}
