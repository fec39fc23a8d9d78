/*
 * Base for every manage-subscription screen. A subclass supplies its Name and Category, and Setup
 * binds it to the controller and registers it in the controller's screensDict under that Name, so
 * controller.GoTo can look it up. Show and Hide only toggle the GameObject. The helpers build the
 * current user's renewal date, price and plan name from localized text. ProcessCancel reads the
 * user's subscription platform and either opens a store-specific steps screen or cancels through
 * the backend, showing a wait screen until the callback returns.
 */
using System;
using UnityEngine;
using static Belsadex.Bravetor.Analytics.Events;

namespace Belsadex.Bravetor.UI.ManageSubscription {
    public abstract class MSScreen : MonoBehaviour {
        public enum Category {
            Manage_Subscription,
            Subscription_Details,
            Cancellation_Questionary,
            Cancellation_Teaser,
            Cancellation_Steps,
            Cancellation_Success
        }
        public enum Name {
            CancellationSuccessPremium,
            CancellationSuccessTrial,
            CancellationSuccessStripe,
            CancellationQuestionary,
            CancellationNotAllFeatures,
            CancellationPreferFree,
            CancellationTechnicalProblem,
            CancellationSaveMoney,
            CancellationNotEngaged,
            CancellationOther,
            CancellationStepsGoogle,
            CancellationStepsApple,
            CancellationStepsAmazon,
            MySubscriptionBasic,
            MySubscriptionTrial,
            MySubscriptionPremium,
            MySubscriptionTrialDetails,
            MySubscriptionPremiumDetails,
        }
        /// <summary>
        /// Assigned only in Setup, so ProcessCancel, the Stripe callback and AddToDictionary need
        /// Setup to have run first.
        /// </summary>
        [ReadOnly] public ManageSubscriptionController controller;
        public abstract Name ScreenName { get; }
        public abstract Category CategoryName { get; }

        /// <summary>
        /// Registration uses Dictionary.Add, so calling Setup twice on one screen, or on two
        /// screens with the same ScreenName, throws because the key already exists.
        /// </summary>
        public virtual void Setup(ManageSubscriptionController controller) {
            this.controller = controller;
            AddToDictionary();
        }
        public virtual void Show() {
            gameObject.SetActive(true);
        }
        public virtual void Hide() {
            gameObject.SetActive(false);
        }
        protected void Close() {
            ManageSubscriptionController.Close();
        }

        #region Helpers METHODS
        /// <summary>
        /// The month comes from the key date.month.short.{1-12}; e.g. an expiration of 5 March 2025
        /// reads date.month.short.3 and gives "&lt;that text&gt; 5, 2025".
        /// </summary>
        protected string GetRenewDate() {
            User user = RalrezoManager.GetInstance().user;
            DateTime dt = user.subscription_expiration_date;
            string date = "-";
            string month = Localization.GetText($"date.month.short.{dt.Month}");
            date = $"{month} {dt.Day}, {dt.Year}";
            return date;
        }
        /// <summary>
        /// A price of zero or below keeps the localized "free" text; only a positive price is
        /// formatted with the currency sign.
        /// </summary>
        protected string GetRenewPrice() {
            User user = RalrezoManager.GetInstance().user;
            decimal price = user.SubscriptionPrice;
            string currency = RalrezoIAP.GetCurrencySign(user.SubscriptionCurrency);
            string priceText = Localization.GetText("subscriptionManagement.mysubscription.free");
            if (price > 0) {
                priceText = PriceHelper.FormatPrice(price, currency);
            }
            return priceText;
        }
        /// <summary>
        /// A months-specific template planNames.months.{n} wins when localization has it, otherwise
        /// the default template is used. #MONTHS# becomes the number and #TIMES# the singular word
        /// only when months is 1; e.g. 6 with no specific key gives the default template with "6"
        /// and the plural word, and 0 also takes the plural.
        /// </summary>
        public string GetPlanName() {
            User user = RalrezoManager.GetInstance().user;
            int months = user.SubscriptionMonths;
            string singular = Localization.GetText("times.month.singular");
            string plural = Localization.GetText("times.month.plural");
            string times = plural;
            if (months == 1) {
                times = singular;
            }
            string str = Localization.GetText("planNames.months.default");
            if (Localization.HasText(string.Format("planNames.months.{0}", months))) {
                var key = string.Format("planNames.months.{0}", months);
                str = Localization.GetText(key);
            }
            str = str.Replace("#MONTHS#", months.ToString());
            str = str.Replace("#TIMES#", times);
            return str;
        }
        #endregion

        #region Cancelations Methods
        protected void ProcessCancel() {
            // The stored platform string is mapped to a ProductPlatform value that drives the
            // switch below.
            var platform = RalrezoIAP.GetInstance().GetPlatformFromString(RalrezoManager.GetInstance().user.SubscriptionPlatform);
            // Store platforms open a steps screen so the user cancels in that store. Galrotro and
            // Stripe are cancelled directly through the backend. Any other platform just closes.
            switch (platform) {
                case ProductPlatform.Google:
                    // The analytics event is sent before navigating, once per cancel tap.
                    ManagementSubscription.SendCancellationStepsEnter(); 
                    controller.GoTo(Name.CancellationStepsGoogle);
                    break;
                case ProductPlatform.IOs:
                    ManagementSubscription.SendCancellationStepsEnter();
                    controller.GoTo(Name.CancellationStepsApple);
                    break;
                case ProductPlatform.Amazon:
                    ManagementSubscription.SendCancellationStepsEnter();
                    controller.GoTo(Name.CancellationStepsAmazon);
                    break;
                case ProductPlatform.Galrotro:
                    // For backend platforms the success event is sent before the request runs, so
                    // it is recorded whatever the request's outcome.
                    ManagementSubscription.SendCancellationSuccessEnter();
                    CancelGalrotro();
                    break;
                case ProductPlatform.Stripe:
                    ManagementSubscription.SendCancellationSuccessEnter();
                    CancelStripe();
                    break;
                default:
                    Close();
                    break;
            }
        }
        private void CancelStripe() {
            WaitScreen.Show();
            RalrezoAPI.getInstance().CancelStripeSubscription(OnCancelStripeFinish);
        }
        /// <summary>
        /// Only a successful call moves on to the Stripe success screen; otherwise the wait screen
        /// is hidden and the current screen stays.
        /// </summary>
        private void OnCancelStripeFinish(bool success, string response, int[] mcodes) {
            WaitScreen.Hide();
            if (success) {
                controller.GoTo(Name.CancellationSuccessStripe);
            }
        }
        private void CancelGalrotro() {
            WaitScreen.Show();
            // Both outcomes show a text screen with the success or fail key, and dismissing it
            // closes the whole flow through Close.
            RalrezoAPI.getInstance().GalrotroCancelSubscription((success_galrotro, txt, errors) => {
                WaitScreen.Hide();
                string str = success_galrotro ? "APIResponse.success" : "APIResponse.fail";
                TextScreen.Create(str, () => {
                    Close();
                });
            });
        }

        #endregion
        /// <summary>
        /// Keyed by ScreenName, so each registered screen needs a distinct Name for GoTo to reach
        /// it.
        /// </summary>
        void AddToDictionary() {
            controller.screensDict.Add(ScreenName, this);
        }
    }
}
