/// <summary>
/// A Stripe product: its plans from the config's "stripePlans" entries,
/// each {price, currency, subscription_id}.
/// </summary>
public class StripeProduct
{
	private readonly StripePlan[] m_plans;

	public StripeProduct(JSON[] plans)
	{
		plans = plans ?? new JSON[0];
		m_plans = new StripePlan[plans.Length];
		for (int i = 0; i < plans.Length; i++)
		{
			m_plans[i] = new StripePlan();
			m_plans[i].price = plans[i].ToDouble("price", 0);
			m_plans[i].currencyCode = plans[i].ToString("currency", string.Empty);
			m_plans[i].subscriptionId = plans[i].ToString("subscription_id", string.Empty);
		}
	}

	/// <summary>The plan in that currency (any case); else the first plan; null when there is none.</summary>
	public StripePlan GetPlan(string currency)
	{
		for (int i = 0; i < m_plans.Length; i++)
		{
			if (string.Equals(m_plans[i].currencyCode, currency, System.StringComparison.OrdinalIgnoreCase))
				return m_plans[i];
		}
		return m_plans.Length > 0 ? m_plans[0] : null;
	}
}
