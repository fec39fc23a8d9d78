/// <summary>
/// Popups that UIMgr tracks as the current popup.
/// </summary>
public enum UIPopupName
{
	None,
	Confirmation,
	ParentalControl,
	Offline,
	Premium,
	Referral,
	Notification,
	NewContent,
	MinigameTest,
	LKLiveScheduling
}
