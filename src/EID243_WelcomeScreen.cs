/*
 * Welcome screen after the EID243 paywall that activates one of three windows. The starter window
 * shows if the user is not subscribed; the premium window shows if the user is subscribed and the
 * product to buy has the experiment's premium ID; otherwise the unlimited window shows. Back logs
 * a subscription entry and returns to the paywall, and Continue logs the welcome and ends the
 * subscription flow through the controller.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;

public class EID243_WelcomeScreen : SubscriptionScreen
{
  public override SubscriptionScreen.Name ScreenName { get { return SubscriptionScreen.Name.EID243_Welcome; } }

  public GameObject starterWindow;
  public GameObject premiumWindow;
  public GameObject unlimitedWindow;

  public override void Show()
  {
    base.Show();

    if (RalrezoManager.GetInstance().user.Subscribed)
    {
      string productIDPremium = ExperimentMgr.GetInstance().getExperiment("EID243").ToJSON("products").ToString("premium", string.Empty);

      // Relies on the product to buy still being the one set on the paywall, compared by
      // InternalID against the premium ID from config.
      if (controller.payment.GetProductToBuy().InternalID == productIDPremium)
      {
        premiumWindow.SetActive(true);
      }
      else
      {
        unlimitedWindow.SetActive(true);
      }
    }
    else
    {
      starterWindow.SetActive(true);
    }
  }

  public void ON_CLICK_BACK()
  {
    OnBack();
  }

  public void ON_CLICK_CONTINUE()
  {
    Continue();
  }

  private void OnBack()
  {
    Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "payment_welcome");
    Events.Subscription.SendSubscriptionEnter();

    controller.GoTo(SubscriptionScreen.Name.EID243_PaywallStarter);
  }

  private void Continue()
  {    
    Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "postonboarding");
    Events.Subscription.SendSubscriptionWelcome();

    controller.CallOnFinishSubscription();
  }
}
