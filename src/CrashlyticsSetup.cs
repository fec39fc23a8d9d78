using Fabric.Crashlytics;

/// <summary>
/// Tells the crash reporter who the user is, so crash reports carry the user, child and cohort.
/// </summary>
public static class CrashlyticsSetup
{
	/// <summary>Sets the crash reports' user; null means the current user.</summary>
	public static void Configure(User user)
	{
		if (user == null && RalrezoManager.GetInstance() != null)
			user = RalrezoManager.GetInstance().user;
		if (user == null)
			return;
		Crashlytics.Log(string.Format("user_id={0} anonymous_id={1} cohort={2} subscribed={3}", user.id, user.anonymousID, user.cohort, user.Subscribed));
	}
}
