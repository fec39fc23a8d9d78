/*
 * Confirmation screen in the Cancellation_Success category whose only action, continue, closes the
 * flow through the base Close.
 */
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.UI.ManageSubscription;

public class MSScreenCancellationSuccessStripe : MSScreen
{
	public override MSScreen.Name ScreenName
	{
		get
		{
			return MSScreen.Name.CancellationSuccessStripe;
		}
	}

	public override MSScreen.Category CategoryName
	{
		get
		{
			return MSScreen.Category.Cancellation_Success;
		}
	}

	public void ON_CLICK_CONTINUE()
	{
		base.Close();
	}
}
