// Stand-in for the back-end's stored records: users, children and the requests it received.
using System;
using System.Collections.Generic;

namespace ServerStandIn
{
	/// <summary>One request as the server received it.</summary>
	public class Received
	{
		public string Method;
		public string Path;     // path with query, e.g. "/v1/users/login"
		public string Body;
		public string Cookie;   // the Cookie header, or an empty string

		public override string ToString() { return Method + " " + Path; }
	}

	public class ServerChild
	{
		public int Id;
		public string Name = string.Empty;
		public int Age;
		public string Gender = "unknown";   // unknown | male | female
		public int Level;
		public Dictionary<string, int> Knowledge = new Dictionary<string, int>();   // topic id -> level
		public List<string> Recommendations = new List<string>();
	}

	public class ServerUser
	{
		public string Id;
		public string Email = string.Empty;
		public string Password = string.Empty;   // empty: no password (Facebook, anonymous); logs in by its device's idfa only
		public string FullName = string.Empty;
		public string Provider = "email";        // email | facebook | anonymous
		public string AnonymousId = string.Empty;
		public string Cohort = string.Empty;
		public string Eid = string.Empty;
		public string Country = "US";
		public DateTime CreatedAt = DateTime.UtcNow;
		public int SignInCount;
		public bool TutorialPassed;
		public int AppState = -1;                // -1: PREMIUM for a customer, BASIC otherwise (the app resolves it)
		public long ChangeAppStateDate;
		public List<string> Idfas = new List<string>();
		public Dictionary<string, string> Attribution = new Dictionary<string, string>();   // tracker_token, network, adgroup, ...
		public string ReferralUserId = string.Empty;
		public string PromotionCampaign = string.Empty;
		public List<string> Rewards = new List<string>();   // each a reward as its JSON {id, promotion_id, expiration_at}
		public bool TrialEnjoyed;

		// Subscription: set only by an accepted receipt (POST /receipts) or by a test.
		public bool Customer;
		public string SubscriptionPlatform = string.Empty;
		public string SubscriptionStatus = string.Empty;
		public string SubscriptionProduct = string.Empty;
		public int SubscriptionMonths;
		public double SubscriptionPrice;
		public string SubscriptionCurrency = string.Empty;
		public DateTime? SubscriptionExpiration;
		public DateTime? SubscriptionOriginalDate;

		public List<ServerChild> Children = new List<ServerChild>();
	}
}
