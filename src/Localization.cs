/*
 * Resolves the user-facing text and fonts for the app's language from a static JSON table that the
 * localization reader fills. Start settles the device and app locales from PlayerPrefs, loads
 * fonts, and then asks LocalizationJSONReader for its table, whose cached file path depends on
 * those locales. GetText and HasText look a key up first in the current experiment's texts, then
 * in the user's ad group texts, and then along the dotted path in the main table, retrying product
 * keys under product.default. GetArray skips the experiment, ad group and fallback steps.
 */
using UnityEngine;
using System;

public class Localization : MonoBehaviour
{
	public string editorLanguage;
	public static string editorISOCode;
	public static string deviceISOCode;

	/*
	 * Variables needed to determine whether we should update the localization 
	 * if the language of the device has been changed since the last time
	*/
	public static string lastDeviceISOCode;
	private static string LAST_DEVICE_ISO_KEY = "LAST_DEVICE_ISO";
	private static string LOCALIZATION_ISO_KEY = "LOCALIZATION_ISO";

	public static string appLocale;

	public static string version = "device";
	public static Font boldFont;
	public static Font normalFont;

	public static bool loaded;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		editorISOCode = editorLanguage;
	}

	void Start () 
	{
		initLanguage();
		loadFonts();
		// Must come after initLanguage: getting the table can create the reader, which picks its
		// cached file from deviceISOCode and appLocale and may reset appLocale while parsing.
		localization = LocalizationJSONReader.getLocalization();
	}

	void initLanguage()
	{
		deviceISOCode = Locale.GetLanguage();

		// The saved locale wins over the device language, which is used only when nothing was
		// saved.
		appLocale = PlayerPrefs.GetString(LOCALIZATION_ISO_KEY, deviceISOCode);

		// Reads the previous run's device code before overwriting it, so HasDeviceISOChanged
		// compares this run with the last one and is true on the first run, when nothing was
		// stored.
		lastDeviceISOCode = PlayerPrefs.GetString(LAST_DEVICE_ISO_KEY, string.Empty);
		PlayerPrefs.SetString(LAST_DEVICE_ISO_KEY, deviceISOCode);
	}

	public static void SetLocale(string locale)
	{
		appLocale = locale;
		PlayerPrefs.SetString(LOCALIZATION_ISO_KEY, locale);
	}

	public static bool HasDeviceISOChanged()
	{
		if (deviceISOCode != lastDeviceISOCode)
		{
			return true;
		}

		return false;
	}

	private static void loadFonts()
	{
		// Only Thai gets its own font pair; every other locale uses the default pair.
		if (appLocale == "th")
		{
			normalFont = Resources.Load<Font>("Fonts/th/Garuda");
			boldFont = Resources.Load<Font>("Fonts/th/Garuda-Bold");
		}
		else
		{
			normalFont = Resources.Load<Font>("Fonts/GothamRnd-Light");
			boldFont = Resources.Load<Font>("Fonts/GothamRnd-Bold");
		}
	}

	public static void RefreshLocalization(JSON json)
	{
		localization = json;
		// version starts as "device" and becomes the table's version, or empty when the table has
		// none.
		version = json.ToString("version", string.Empty);
	}

	/// <summary>
	/// Starts as an empty object, so lookups made before any table arrives find nothing.
	/// </summary>
	private static JSON localization = new JSON();
	private static char[] delimiter = new char[]{'.'};
	
	public static bool HasText(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return false;
		}
		
		string output = string.Empty;

		output = TryGetKeyFromExperiment(key);
		if (!string.IsNullOrEmpty(output))
		{
			return true;
		}

		output = TryGetKeyFromAdGroup(key);
		if (!string.IsNullOrEmpty(output))
		{
			return true;
		}
		
		// If a path step throws, HasText answers false, whereas GetText logs the error and reads
		// from the last object reached.
		string[] keys = key.Split('.');
		JSON value = localization;
        try{
		    for (int i = 0; i < keys.Length - 1; i++)
		    {
			    value = value.ToJSON(keys[i]);
		    }
		}
		catch
		{
			return false;
		}


        output = value.ToString(keys[keys.Length - 1], string.Empty);

        if (string.IsNullOrEmpty(output))
        {
            // Check if exists a product adgroup and if that's the case, then get product.default
            key = AdGroupFallback(key);
            keys = key.Split('.');
            value = localization;
            try
            {
                for (int i = 0; i < keys.Length - 1; i++)
                {
                    value = value.ToJSON(keys[i]);
                }
            }
            catch
            {
                return false;
            }

            output = value.ToString(keys[keys.Length - 1], string.Empty);
        }

        if (string.IsNullOrEmpty(output))
        {
            return false;
        }

        return true;
	}

	public static string GetText(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			DebugSystem.LogError("Key_Empty", "Key cannot be empty");
			return null;
		}

		string output = string.Empty;

		output = TryGetKeyFromExperiment(key);
		if (!string.IsNullOrEmpty(output))
		{
			return output;
		}

		output = TryGetKeyFromAdGroup(key);
		if (!string.IsNullOrEmpty(output))
		{
			return output;
		}

		string[] keys = key.Split('.');
		JSON value = localization;
		try
		{
			for (int i = 0; i < keys.Length - 1; i++)
			{
				value = value.ToJSON(keys[i]);
			}
		}
		catch
		{
			DebugSystem.LogError("Key_NotFound", "Localization (1) - Can't be found: " + key);
		}
		
		output = value.ToString(keys[keys.Length - 1], string.Empty);
		// An empty result triggers one retry with the product fallback key; the method returns
		// whatever that last read gave and logs it when it is still empty.
		if (string.IsNullOrEmpty(output))
		{
			// Check if exists a product adgroup and if that's the case, then get product.default
			key = AdGroupFallback(key);
			keys = key.Split('.');
			value = localization;
			try
			{
				for (int i = 0; i < keys.Length - 1; i++)
				{
					value = value.ToJSON(keys[i]);
				}
			}
			catch
			{
				DebugSystem.LogError("Key_NotFound", "Localization (1) - Can't be found: " + key);
			}
			
			output = value.ToString(keys[keys.Length - 1], string.Empty);
		}

		if (string.IsNullOrEmpty(output))
		{
			DebugSystem.LogError("Key_NotFound", "Localization (2) - Can't be found: " + key);
		}
		return output;
	}
	
	public static string[] GetArray(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			DebugSystem.LogError("Key_Empty", "Key cannot be empty");
			return null;
		}
		
		string[] keys = key.Split(delimiter);
		JSON value = localization;
		try
		{
			for (int i = 0; i < keys.Length - 1; i++)
			{
				value = value.ToJSON(keys[i]);
			}
		}
		catch
		{
			DebugSystem.LogError("Key_NotFound", "Localization (1) - Can't be found: " + key);
		}
		
		// Arrays come only from the main table, through the same dotted walk and with no product
		// fallback.
		string[] valueString = value.ToArray<string>(keys[keys.Length - 1]);
		if (valueString == null)
		{
			DebugSystem.LogError("Key_NotFound", "Localization (2) - Can't be found: " + key);
		}
		return valueString;
	}

    private static string AdGroupFallback(string key)
    {
        // Example: "product.summer.title" becomes "product.default.title"; keys that don't start
        // with product are returned unchanged.
        if (key.Split('.')[0] == "product")
        {
            string[] keys = key.Split('.');
            string keyToReplace = keys[0] + '.' + keys[1];
            key = key.Replace(keyToReplace, "product.default");
        }

        return key;
    }
	
	private static string TryGetKeyFromAdGroup(string key)
	{
		if (!AdGroupController.InAdGroup())
		{
			return null;
		}
		
		string adgroupCode = RalrezoManager.GetInstance().user.adGroupCode;
		// Texts live under Adgroup[adGroupCode].texts[appLocale], and the whole dotted key is read
		// there as one flat name rather than walked as a path.
		JSON adGroup = ConfigJSONReader.Adgroup.ToJSON(adgroupCode).ToJSON("texts");
		
		// If in adgroup and no empty texts: Try to find on adgroup
		if (adGroup != null 
		    && adGroup.serialized != string.Empty
		    && adGroup.serialized != "{}")
		{
			JSON adgroupTexts = adGroup.ToJSON(appLocale);
			if (adgroupTexts != null 
			    && adgroupTexts.serialized != string.Empty
			    && adgroupTexts.serialized != "{}")
			{
				string output = adgroupTexts.ToString(key, string.Empty);
				if (!string.IsNullOrEmpty(output))
				{
					return output;
				}
			}
		}
		
		// If the key is not found in the adgroup texts we return null and jump to localization check
		return null;
	}
	
	private static string TryGetKeyFromExperiment(string key)
	{
		// If not in an experiment: skip
		if (!ExperimentMgr.GetInstance().IsInExperiment())
		{
			return null;
		}
		
		// If in experiment: check that experiment localization
		JSON experiment = ExperimentMgr.GetInstance().getExperiment(RalrezoManager.GetInstance().user.ExperimentName);
		// An empty or {} experiment is treated as having no texts.
		if (experiment != null && experiment.serialized != string.Empty && experiment.serialized != "{}")
		{
			// As with ad groups, the full key is read flat from texts[appLocale].
			JSON experimentTexts = experiment.ToJSON("texts").ToJSON(appLocale);
			if (experimentTexts != null 
			    && experimentTexts.serialized != string.Empty
			    && experimentTexts.serialized != "{}")
			{
				string output = experimentTexts.ToString(key, string.Empty);
				if (!string.IsNullOrEmpty(output))
				{
					return output;
				}
			}
		}
		
		// If in experiment and the key does not exist, we return null and jump to  adgroup check
		return null;
	}

    private static string FilterLanguageISOCode(string isoCode)
    {
        string returnValue = isoCode;
        // Keeps the part before the first hyphen, so "en-US" becomes "en"; null or empty input is
        // returned as given.
        if (!string.IsNullOrEmpty(isoCode))
        {
            string[] components = isoCode.Split('-');
            returnValue = components[0];
        }

        return returnValue;
    }
}
