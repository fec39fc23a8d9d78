/// <summary>
/// Screen that UIMgr tracks as the current screen.
/// </summary>
public enum UIScreenName
{
	None
}
