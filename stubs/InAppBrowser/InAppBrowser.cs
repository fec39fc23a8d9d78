// Stand-in for the InAppBrowser plug-in (InAppBrowser.DisplayOptions, OpenURL): records the pages asked for.
using System.Collections.Generic;

public static class InAppBrowser
{
	public struct DisplayOptions
	{
		public string pageTitle;
		public string backButtonText;
		public bool displayURLAsPageTitle;
		public bool hidesTopBar;
	}

	// Stand-in only: the URLs opened.
	public static readonly List<string> StandIn_Opened = new List<string>();

	public static void OpenURL(string url) { StandIn_Opened.Add(url); }
	public static void OpenURL(string url, DisplayOptions displayOptions) { StandIn_Opened.Add(url); }
	public static void CloseBrowser() { }
}
