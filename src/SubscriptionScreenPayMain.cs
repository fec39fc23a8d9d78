/*
 * Pay screen variant that only reports the PayMain screen name; all other behaviour comes from
 * SubscriptionScreenPay.
 */
using UnityEngine;

public class SubscriptionScreenPayMain : SubscriptionScreenPay
{
	public override SubscriptionScreen.Name ScreenName { get { return SubscriptionScreen.Name.PayMain; } }
}
