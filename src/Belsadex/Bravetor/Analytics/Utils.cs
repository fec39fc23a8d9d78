namespace Belsadex.Bravetor.Analytics
{
	/// <summary>
	/// Analytics helpers.
	/// </summary>
	public static class Utils
	{
		/// <summary>The platform name sent with events: "android", "ios", "amazon" or "galrotro".</summary>
		public static string GetPlatform()
		{
			switch (Config.platform)
			{
				case Config.Platform.IOs: return "ios";
				case Config.Platform.Amazon: return "amazon";
				case Config.Platform.Galrotro: return "galrotro";
				default: return "android";
			}
		}
	}
}
