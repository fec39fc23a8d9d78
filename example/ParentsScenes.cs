using UnityEngine;

/// <summary>
/// What the parents' area ("ForParents") and the referral screen ("Referral") hold beyond the scene table: the referral
/// screen's two button sets (structs the table can't fill) and the LK Live teaser's screens (a list of plain entries).
/// Run by Host.SceneSetups once the table's objects are built, before their Awake.
/// </summary>
public static class ParentsScenes
{
	public const string LKLIVE = "Experiments/EID244 & EID245/UI - Teaser LK Live";
	public static readonly string[] ForParentsObjects = { "Actions: ForParentsActions", "Components: ForParentsComponents", "View: ForParentsView", "ForParents: ForParentsController" };
	public static readonly string[] ReferralObjects = { "Components: ReferralComponents", "Share: ReferralShare", "Referral: ReferralController" };

	public static void ForParents()
	{
		// The LK Live teaser's screens: the teaser first (back closes it), then learn more and scheduling (back to the teaser).
		LKLiveTeaserController lkLive = Resources.Load<LKLiveTeaserController>(LKLIVE);
		if (lkLive.screens.Count > 0) return;
		lkLive.firstScreen = LKLiveTeaserController.ScreenName.Teaser;
		foreach (LKLiveTeaserController.ScreenName name in new[] { LKLiveTeaserController.ScreenName.Teaser, LKLiveTeaserController.ScreenName.LearnMore, LKLiveTeaserController.ScreenName.Scheduling })
			lkLive.screens.Add(new LKLiveTeaserController.Screen { name = name, gameObject = lkLive.transform.Find(name + "Screen").gameObject, backScreen = name == LKLiveTeaserController.ScreenName.Teaser ? LKLiveTeaserController.ScreenName.None : LKLiveTeaserController.ScreenName.Teaser });
	}

	public static void Referral()
	{
		ReferralComponents c = Object.FindObjectOfType<ReferralComponents>();
		c.noRewardedButtons = Buttons(c.canvasNoRewarded);
		c.rewardedButtons = Buttons(c.canvasRewarded);
	}

	static ReferralComponents.Buttons Buttons(Component canvas)
	{
		ReferralComponents.Buttons b = new ReferralComponents.Buttons { buttonEmail = new GameObject("Email"), buttonFacebook = new GameObject("Facebook"), buttonWhatsApp = new GameObject("WhatsApp"), buttonOther = new GameObject("Other") };
		foreach (GameObject go in new[] { b.buttonEmail, b.buttonFacebook, b.buttonWhatsApp, b.buttonOther }) go.transform.SetParent(canvas.transform, false);
		return b;
	}
}
