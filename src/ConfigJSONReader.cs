/*
 * Holds the app's remote configuration as a single shared instance and hands its sections to the
 * rest of the game. Creating the instance runs the base reader's constructor, which reads the
 * cached file under the persistent data path and calls Parse; a later download goes through the
 * same Parse. Parse stores most top-level sections in private fields and pushes experiments, the
 * rate-us reward, promotions and referral data straight into their managers. The static accessors
 * read those fields or the raw JSON, so a section that no parse has supplied comes back as null.
 */
using System;
using System.IO;

public class ConfigJSONReader : JSONReader {

	private string _version;
	private JSON _features;
	private JSON[] _payment;
	private JSON _paymentDefaultProduct;
	private JSON _paymentDefaultProductFromInvitation;
	private JSON _levelsConfig;
	private JSON _adGroup;
	private JSON _downloaderMgrConfig;
	private JSON[] _topics;
	private JSON[] _words;
	private JSON _minimunVersion;
	private JSON _tutorialConfig;
	private JSON _scrollConfig;
	private JSON _forParentsConfig;

	/// <summary>
	/// Stays true unless a parsed config contains a facebook key; then it takes that key's boolean,
	/// read with false as the fallback.
	/// </summary>
	public bool facebookAllowed = true;
	
	public ConfigJSONReader()
	{
	}

	static ConfigJSONReader instance = null;
	/// <summary>
	/// Creates the instance on the first call, and that construction already loads and parses any
	/// cached config file, so the first call can read from disk.
	/// </summary>
	public static ConfigJSONReader getInstance()
	{
		if (ConfigJSONReader.instance == null)
		{
			ConfigJSONReader.instance = new ConfigJSONReader();
		}
		return ConfigJSONReader.instance;
	}

	protected override void Parse()
	{
		// Each section is assigned only when its key is present, so a config that lacks a key
		// keeps the value from any earlier parse of this instance.
		var json = m_jsonFile.fields;

		// Experiments are handed over before the user's experiment ID is computed, and this step
		// runs whether or not the config has an experiments key.
		ExperimentMgr.GetInstance().SetJSON(m_jsonFile.ToJSON("experiments"));
		RalrezoManager.GetInstance().user.calculateExperimentID();

		if (json.ContainsKey("version"))
		{
			this._version = m_jsonFile.ToString("version", string.Empty);
		}

		if (json.ContainsKey("features"))
		{
			this._features = m_jsonFile.ToJSON("features");

			// The rate-us reward block is read from inside features and passed on at once rather
			// than kept on this reader.
			JSON rateUsReward = this._features.ToJSON("rateUsReward");
			RateUsRewardController.GetData(rateUsReward);             
		}

		if (json.ContainsKey("payment"))
		{
			_payment = m_jsonFile.ToArray<JSON>("payment");
		}

		if (json.ContainsKey("paymentDefaultProduct"))
		{
			this._paymentDefaultProduct = m_jsonFile.ToJSON("paymentDefaultProduct");
			
		}

		if (json.ContainsKey("paymentDefaultProductFromInvitation"))
		{
			this._paymentDefaultProductFromInvitation = m_jsonFile.ToJSON("paymentDefaultProductFromInvitation");
			
		}

		if (json.ContainsKey("facebook"))
		{
			this.facebookAllowed = m_jsonFile.ToBoolean("facebook", false);
		}

		if (json.ContainsKey("levelsConfig"))
		{
			_levelsConfig = m_jsonFile.ToJSON("levelsConfig");
		}

		if (json.ContainsKey("topics"))
		{
			this._topics = m_jsonFile.ToArray<JSON>("topics");
		}

		if (json.ContainsKey("words"))
		{
			this._words = m_jsonFile.ToArray<JSON>("words");
		}

		if (json.ContainsKey("downloaderMgrConfig"))
		{
			_downloaderMgrConfig = m_jsonFile.ToJSON("downloaderMgrConfig");
		}
		if (json.ContainsKey("adgroup"))
		{
			_adGroup = m_jsonFile.ToJSON("adgroup");
		}
		if (json.ContainsKey("minimunVersion"))
		{
			_minimunVersion = m_jsonFile.ToJSON("minimunVersion");
		}
		if (json.ContainsKey("tutorialConfig"))
		{
			_tutorialConfig = m_jsonFile.ToJSON("tutorialConfig");
		}
		if (json.ContainsKey("scrollConfig"))
		{
			_scrollConfig = m_jsonFile.ToJSON("scrollConfig");
		}
		if (json.ContainsKey("forParents"))
		{
			_forParentsConfig = m_jsonFile.ToJSON("forParents");
		}

		if (json.ContainsKey("promotions"))
		{
			// Promotions and referral data go to ReferralMgr and are not cached on this reader.
			ReferralMgr.GetInstance().ParsePromotions(m_jsonFile.ToArray<JSON>("promotions"));
		}
		if (json.ContainsKey("referral"))
		{
			ReferralMgr.GetInstance().ParseReferral(m_jsonFile.ToJSON("referral"));
		}
	}

	protected override string GetJSONPath()
	{
		// The ticks value differs on every call, so no two request URLs are the same; game, app
		// version and device language go along as query parameters.
		string path = RalrezoAPI.MONKIAPIDOMAIN + string.Format("/configs/{0}?app_version={1}&t={2}&language_code={3}", ContextAPI.game, ContextAPI.versionCode, DateTime.Now.Ticks, Locale.GetLanguage());
		return path;
	}

	protected override string GetJSONSavePath()
	{
		// The cache lives at Config/config under the persistent data path; the base class reads it
		// at construction and overwrites it after each successful download.
		string path = System.IO.Path.Combine(AppController.GetPersistentDataPath(), "Config/config");

		return path;
	}

	public static JSON ConfigJson
	{
		get
		{
			return getInstance().m_jsonFile;
		}
	}

	public static string Version
	{
		get
		{
			return ConfigJSONReader.getInstance()._version;
		}
	}

	public static JSON Features
	{
		get
		{
			return ConfigJSONReader.getInstance()._features;
		}
	}

	public static JSON[] Payment
	{
		get
		{
			return ConfigJSONReader.getInstance()._payment;
		}
	}

	public static JSON Adgroup
	{
		get
		{
			return ConfigJSONReader.getInstance()._adGroup;
		}
	}

	public static JSON MinimunVersion
	{
		get
		{
			return ConfigJSONReader.getInstance()._minimunVersion;
		}
	}

	public static JSON getFeature(string feature)
	{
		// Throws if no features section has been parsed, because _features is then null.
		return ConfigJSONReader.getInstance()._features.ToJSON(feature);
	}

	public static JSON getPayment(int order)
	{
		// Indexes are zero-based: with three payment entries, order 2 returns the last one, and
		// order 3 or higher returns null.
		if (order >= ConfigJSONReader.getInstance()._payment.Length)
		{
			return null;
		}
		return ConfigJSONReader.getInstance()._payment[order];
	}

	public static JSON getDownloaderConfig()
	{
		return ConfigJSONReader.getInstance()._downloaderMgrConfig;
	}
	
	public static JSON getTutorialConfig()
	{
		return ConfigJSONReader.getInstance()._tutorialConfig;
	}

	public static JSON getScrollConfig()
	{
		return ConfigJSONReader.getInstance()._scrollConfig;
	}

	public static JSON getForParentsConfig()
	{
		return ConfigJSONReader.getInstance()._forParentsConfig;
	}
	
	/// <summary>
	/// Resolves the product key for the current store. Galrotro and any unlisted platform yield an
	/// empty string. Amazon and Google throw if paymentDefaultProduct was never loaded.
	/// </summary>
	public static string PaymentDefaultProduct
	{
		get
		{
			string storeKey = string.Empty;
			
			switch(Config.platform)
			{
			case Config.Platform.Amazon:
				storeKey = ConfigJSONReader.getInstance()._paymentDefaultProduct.ToString("amazon", string.Empty);
				break;
			case Config.Platform.Google:
				storeKey = ConfigJSONReader.getInstance()._paymentDefaultProduct.ToString("google", string.Empty);
				break;
			case Config.Platform.Galrotro:
				storeKey = string.Empty;
				break;
			}
			
			return storeKey;
		}
	}
	
	/// <summary>
	/// Like PaymentDefaultProduct, but without a Galrotro case, so Galrotro also falls through to
	/// an empty string.
	/// </summary>
	public static string PaymentDefaultProductFromInvitation
	{
		get
		{
			string storeKey = string.Empty;
			
			switch(Config.platform)
			{
			case Config.Platform.Amazon:
				storeKey = ConfigJSONReader.getInstance()._paymentDefaultProductFromInvitation.ToString("amazon", string.Empty);
				break;
			case Config.Platform.Google:
				storeKey = ConfigJSONReader.getInstance()._paymentDefaultProductFromInvitation.ToString("google", string.Empty);
				break;
			}
			
			return storeKey;
		}
	}

	public static JSON getLevelsConfig()
	{
		return ConfigJSONReader.getInstance()._levelsConfig;
	}

	public static JSON[] getTopics()
	{
		return ConfigJSONReader.getInstance()._topics; 
	}

	public static JSON[] GetWords()
	{
		return ConfigJSONReader.getInstance()._words;
	}

	public static string[] GetArray(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			DebugSystem.LogError("Key_Empty", "Key cannot be empty");
			return null;
		}
		
		// A dotted key walks nested objects: for "a.b.c" the loop descends into a, then into b,
		// and the final segment c is read as a string array.
		string[] keys = key.Split('.');
		// Reads the static field directly instead of calling getInstance, so the instance must
		// already exist.
		JSON value = ConfigJSONReader.instance.m_jsonFile;
		try
		{
			for (int i = 0; i < keys.Length - 1; i++)
			{
				value = value.ToJSON(keys[i]);
			}
		}
		catch
		{
			// A step that throws is logged, and the read below still runs on the last object
			// reached.
			DebugSystem.LogError("Key_NotFound", "Config - Can't be found (1): " + key);
		}

		string[] valueString = value.ToArray<string>(keys[keys.Length - 1]);
		if (valueString == null)
		{
			DebugSystem.LogError("Key_NotFound", "Config - Can't be found (2): " + key);
		}
		return valueString;
	}

	public static string GetString(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			DebugSystem.LogError("Key_Empty", "Key cannot be empty");
			return null;
		}
		
		// Uses the same path walk as GetArray, but the last segment is read as a string with an
		// empty fallback.
		string[] keys = key.Split('.');
		JSON value = ConfigJSONReader.instance.m_jsonFile;
		try
		{
			for (int i = 0; i < keys.Length - 1; i++)
			{
				value = value.ToJSON(keys[i]);
			}
		}
		catch
		{
			DebugSystem.LogError("Key_NotFound", "Config - Can't be found (1): " + key);
		}

		string valueString = value.ToString(keys[keys.Length - 1], string.Empty);
		if (valueString == null)
		{
			DebugSystem.LogError("Key_NotFound", "Config - Can't be found (2): " + key);
		}
		return valueString;
	}
}
