/// <summary>
/// Build and host settings. The host (the example, a test) sets RalrezoApiDomain and platform
/// before the app starts; RalrezoAPI builds its URLs from RalrezoApiDomain when it is first used.
/// </summary>
public static class Config
{
	public enum Platform { Google, IOs, Amazon, Galrotro }

	public enum EnvironmentMode { Production, PreProduction, Development, Local }

	/// <summary>The store and device family the app is built for.</summary>
	public static Platform platform = Platform.Google;

	/// <summary>The server's address (scheme, host and port, no trailing slash). Empty until the host sets it.</summary>
	public static string RalrezoApiDomain { get; set; } = string.Empty;

	public const string APIVERSION = "v1";

	public static EnvironmentMode environmentMode = EnvironmentMode.Production;

	public static EnvironmentMode GetEnvironmentMode()
	{
		return environmentMode;
	}

	public static bool DevEnv()
	{
		return environmentMode == EnvironmentMode.Development || environmentMode == EnvironmentMode.Local;
	}

	/// <summary>
	/// Data of the stand-alone build: the name shown, the old products whose purchase is checked,
	/// and the store keys.
	/// </summary>
	public class StandaloneData
	{
		public class GoogleIAPData
		{
			public string googleProductionKey = string.Empty;
		}

		public static StandaloneData standalone = new StandaloneData();

		public string visibleAppName = "Bravetor";
		public string appCode = string.Empty;
		public string[] IAPProductsToCheck = new string[0];
		public GoogleIAPData androidData = new GoogleIAPData();

		public static StandaloneData GetStandaloneData()
		{
			return standalone;
		}
	}
}
