/*
 * Paywall offering two plans, a starter product and an unlimited product, whose product IDs come
 * from the "products" config of the "EID243" experiment. Setup makes unlimited the initial
 * selection. Show loads both store products, fills the price labels, then reapplies the remembered
 * selection without sending a plan-select event. Selecting a plan toggles the two UI groups, the
 * button label and the controller's product to buy. OnBuy reads that product back: the unlimited
 * product goes to the Stripe card form, and anything else is bought directly through the
 * controller. Exiting logs a basic signup and moves to the EID243 welcome screen.
 */
using UnityEngine;
using UnityEngine.UI;

using Belsadex.Bravetor.Analytics;

public class EID243_PaywallStarter : SubscriptionScreen
{
  public enum ProductType
  {
    Starter,
    Unlimited,
  }

  public override SubscriptionScreen.Name ScreenName { get { return SubscriptionScreen.Name.EID243_PaywallStarter; } }
  
  public GameObject StarterGroupSelected;
  public GameObject UnlimitedGroupSelected;
  public Text premiumPriceSelected;
  public Text premiumPricePerClassSelected;
  public Text unlimitedPriceSelected;
  public Text premiumPriceUnselected;
  public Text premiumPricePerClassUnselected;
  public Text unlimitedPriceUnselected;
  public Text okButtonLabel;
  public GameObject billedAnnually;
  public GameObject bottomText;

  public Text MonthlyPrice;

  private string m_PremiumProductID;
  private string m_UnlimitedProductID;

  private StoreProduct m_PremiumProduct;
  private StoreProduct m_UnlimitedProduct;

  /// <summary>
  /// Kept between Show calls, and Show reapplies it, so the plan chosen last is still selected when
  /// the screen is shown again, unless Setup runs again and resets it to Unlimited.
  /// </summary>
  private ProductType m_productTypeSelected;

  public override void Setup(SubscriptionController controller)
  {
    base.Setup(controller);

    // Unlimited stays the default plan until the user taps Starter.
    m_productTypeSelected = ProductType.Unlimited;
  }

  public override void Show()
  {
    base.Show();

    // Both IDs fall back to an empty string when the experiment config lacks the key.
    m_PremiumProductID = ExperimentMgr.GetInstance().getExperiment("EID243").ToJSON("products").ToString("premium", string.Empty);
    m_UnlimitedProductID = ExperimentMgr.GetInstance().getExperiment("EID243").ToJSON("products").ToString("unlimited", string.Empty);

    // Stripe product info is refreshed before the lookups below. The premium product comes from
    // the default platform, while the unlimited one is looked up on Stripe, the platform OnBuy
    // routes it to.
    RalrezoIAP.GetInstance().RefreshProductsInfoForPlatform(ProductPlatform.Stripe);
    m_PremiumProduct = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(m_PremiumProductID); 
    m_UnlimitedProduct = RalrezoIAP.GetInstance().GetPlatformStoreProduct(ProductPlatform.Stripe, m_UnlimitedProductID); 

    Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, Events.Value.PostOnboarding);
    
    // Prices can only be set after both products are fetched, since the labels read currency
    // symbols and codes from them.
    SetMonthlyPrice();
    SetClassPrice();

    // Passing false applies the selection without a plan-select analytics event, because this is
    // not a user tap.
    switch (m_productTypeSelected)
    {
    case ProductType.Starter:
      SelectStarter(false);
      break;
    
    case ProductType.Unlimited:
      SelectUnlimited(false);
      break;
    }
  }

  // UI ONE IMAGES EVENTS

  public void ON_CLICK_BUY()
  {
    OnBuy();
  }
  
  public void ON_CLICK_STARTER()
  {
    SelectStarter(true);
  }
  
  public void ON_CLICK_UNLIMITED()
  {
    SelectUnlimited(true);
  }
  
  public void ON_CLICK_EXIT()
  {
    OnExit();
  }
  
  // UI ONE IMAGES ACTIONS
    
  private void OnBuy()
  {
    // Compares by reference with the unlimited product fetched in Show. SelectStarter and
    // SelectUnlimited set the product to buy, so this branch follows the current selection.
    if (controller.payment.GetProductToBuy() == m_UnlimitedProduct)
    {
      Events.Subscription.SendSubscriptionUnlimitedEnter();
      // The unlimited plan is paid by card on the Stripe form instead of a direct purchase here.
      controller.GoTo(SubscriptionScreen.Name.StripeForm);
    }
    else
    {
      controller.Buy();
    }
  }

  private void OnExit()
  {
    Events.OnBoardingSignup.SendSignupPostOnBoardingBasic(string.Empty);
    controller.GoTo(SubscriptionScreen.Name.EID243_Welcome);
  }
  
  private void SelectStarter(bool userAction = false)
  {
    // The plan-choice analytics event fires only for taps, but the payment-screen context
    // parameter is set in both cases.
    if (userAction) Belsadex.Bravetor.Analytics.Events.Subscription.SendSubscriptionPlanSelect("starter");
    Events.SetContextParam(Events.Context.Subscription, Events.Parameter.PaymentScreen, "paywall_starter_selected");
    StarterGroupSelected.SetActive(true);
    UnlimitedGroupSelected.SetActive(false);

    // Starter shows the bottom text and the billed-annually note; SelectUnlimited hides them.
    bottomText.SetActive(true);
    billedAnnually.SetActive(true);
    okButtonLabel.text = Localization.GetText("eid243.paywall.button.starter");

    // OnBuy later compares this product against the unlimited product to choose the purchase path.
    controller.payment.SetProductToBuy(m_PremiumProduct, false);
    m_productTypeSelected = ProductType.Starter;
  }

  private void SelectUnlimited(bool userAction = false)
  {
    if (userAction) Belsadex.Bravetor.Analytics.Events.Subscription.SendSubscriptionPlanSelect("unlimited");
    Events.SetContextParam(Events.Context.Subscription, Events.Parameter.PaymentScreen, "paywall_unlimited_payment");
    StarterGroupSelected.SetActive(false);
    UnlimitedGroupSelected.SetActive(true);

    bottomText.SetActive(false);
    billedAnnually.SetActive(false);
    okButtonLabel.text = Localization.GetText("eid243.paywall.button.unlimited");

    controller.payment.SetProductToBuy(m_UnlimitedProduct, false);
    m_productTypeSelected = ProductType.Unlimited;
  }

  /// <summary>
  /// Fills a localized template by replacing #CURRENCY_SYMBOL# and #PRICE#. For example, a template
  /// "#CURRENCY_SYMBOL##PRICE#/mo" with "$" and "9.99" gives "$9.99/mo", or "$9.99/mo*" when
  /// addAsterisk is true.
  /// </summary>
  private void SetPriceLabel(Text label, string localization, string currencySymbol, string price, bool addAsterisk = false)
  {
    string text = Localization.GetText(localization);
    text = text.Replace("#CURRENCY_SYMBOL#", currencySymbol);
    text = text.Replace("#PRICE#", price);

    if (addAsterisk) text += "*";

    label.text = text;
  }

  private void SetMonthlyPrice()
  {
    string monthPricePremium = controller.payment.GetMonthPrice(m_PremiumProduct); 
    string monthPriceUnlimited = controller.payment.GetMonthPrice(m_UnlimitedProduct);

    // Starter prices get an asterisk and unlimited prices do not. The selected and unselected
    // labels get identical text because both groups exist and only one is shown at a time.
    SetPriceLabel(premiumPriceSelected, "eid243.paywall.starterPrice", m_PremiumProduct.currencySymbol, monthPricePremium, true); 
    SetPriceLabel(premiumPriceUnselected, "eid243.paywall.starterPrice", m_PremiumProduct.currencySymbol, monthPricePremium, true);

    SetPriceLabel(unlimitedPriceSelected, "eid243.paywall.unlimitedPrice", m_UnlimitedProduct.currencySymbol, monthPriceUnlimited);
    SetPriceLabel(unlimitedPriceUnselected, "eid243.paywall.unlimitedPrice", m_UnlimitedProduct.currencySymbol, monthPriceUnlimited);

    // The date 30 days from today replaces #DATE#. For example, shown on 5 March, it becomes "4 "
    // followed by the text of key eid243.month.4.
    MonthlyPrice.text = Localization.GetText("eid243.paywall.feature1").Replace("#DATE#", FormatDate(System.DateTime.Today.AddDays(30)));
  }

  private void SetClassPrice()
  {
    // The per-lesson price is a config value keyed by the premium product's currency code, not
    // derived from the store price. If that entry is missing or empty, the "usd" entry is used
    // instead.
    JSON pricePerLesson = ExperimentMgr.GetInstance().getExperiment("EID243").ToJSON("products").ToJSON("pricePerLesson");
    string localPrice = pricePerLesson.ToString(m_PremiumProduct.currencyCode, string.Empty);

    if (string.IsNullOrEmpty(localPrice))
    {
      localPrice = pricePerLesson.ToString("usd", string.Empty);
    }

    SetPriceLabel(premiumPricePerClassSelected, "eid243.paywall.starterPerClass", m_PremiumProduct.currencySymbol, localPrice, false);
    SetPriceLabel(premiumPricePerClassUnselected, "eid243.paywall.starterPerClass", m_PremiumProduct.currencySymbol, localPrice, false);
  }

  /// <summary>
  /// Builds "day month", with the month text taken from the key eid243.month.N, where N runs from 1
  /// to 12. No year is included.
  /// </summary>
  private string FormatDate(System.DateTime date)
  {
    string formattedDate = date.Day.ToString() + " ";
    formattedDate += Localization.GetText("eid243.month." + date.Month.ToString());

    return formattedDate;
  }
}
