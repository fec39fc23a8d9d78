/*
 * Card form for Stripe purchases. While shown, it listens to SubscriptionController.OnBuyFailed
 * and stops listening on Hide, so purchase failures appear as a localized error popup. Buy parses
 * the expiry fields and asks StripeSDK to validate the card, then either buys on the Stripe
 * platform or shows the card error. Back logs an exit and returns to the EID243 paywall.
 */
using UnityEngine;

public class SubscriptionScreenStripe : SubscriptionScreen
{
  public override SubscriptionScreen.Name ScreenName { get { return SubscriptionScreen.Name.StripeForm; } }

  public Belsadex.Bravetor.Core.UI.InputField cardNumber;
  public Belsadex.Bravetor.Core.UI.InputField month;
  public Belsadex.Bravetor.Core.UI.InputField year;
  public Belsadex.Bravetor.Core.UI.InputField cvc;

  [Header("Error popup")]
  public GameObject errorPopup;
  public UnityEngine.UI.Text errorPopupText;

  public override void Show()
  {
    base.Show();

    // Each Show has to be matched by a Hide; a second Show without a Hide adds the handler twice.
    SubscriptionController.OnBuyFailed += OnBuyFailed;
  }

  public override void Hide()
  {
    base.Hide();

    SubscriptionController.OnBuyFailed -= OnBuyFailed;
  }

  private void Buy()
  {
    // A month or year that cannot be parsed stays 0 and is passed on to SetupCard as is.
    int monthValue = 0;
    int.TryParse(month.text, out monthValue);

    int yearValue = 0;
    int.TryParse(year.text, out yearValue);

    string cardError = StripeSDK.SetupCard(cardNumber.text, monthValue, yearValue, cvc.text);
    
    // A null or empty string from SetupCard is treated as an accepted card.
    if (string.IsNullOrEmpty(cardError))
    {
      controller.Buy(ProductPlatform.Stripe);
    }
    else
    {
      string localizationKey = StripeSDK.GetCardErrorLocalizationKey(cardError);
      ShowErrorPopup(Localization.GetText(localizationKey));
    }
  }

  private void Back()
  {
    Belsadex.Bravetor.Analytics.Events.Subscription.SendSubscriptionUnlimitedExit();
    AppController.RemoveBack(Back);

    controller.GoTo(SubscriptionScreen.Name.EID243_PaywallStarter);    
  }

  // VIEWS EVENTS

  public void ON_CLICK_BUY()
  {
    Buy();
  }

  public void ON_CLICK_BACK()
  {
    Back();
  }

  // ERROR POPUP

  public void ON_CLICK_ERROR_POPUP_OK()
  {
    CloseErrorPopup();
  }

  public void ShowErrorPopup(string description)
  {
    errorPopupText.text = description;
    errorPopup.SetActive(true);
  }

  public void CloseErrorPopup()
  {
    errorPopup.SetActive(false);
  }

  // EVENT HANDLERS

  private void OnBuyFailed(RalrezoIAP.ErrorResult error)
  {
    // StripeSDK maps the purchase error to a localization key, and that key's text is shown in the
    // popup.
    string localizationKey = StripeSDK.GetErrorLocalizationKey(error);
    ShowErrorPopup(Localization.GetText(localizationKey));
  }
}
