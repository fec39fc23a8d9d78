/*
 * Loads the localization table for the device language into Localization, caching one file per
 * locale and switching to English paths when tryWithDefaultLanguage is set.
 */
using System.IO;

public class LocalizationJSONReader : JSONReader
{
	private static LocalizationJSONReader _instance;

	private bool tryWithDefaultLanguage = false;

	public LocalizationJSONReader()
	{

	}

	public static LocalizationJSONReader getInstance()
	{
		if (LocalizationJSONReader._instance == null)
		{
			LocalizationJSONReader._instance = new LocalizationJSONReader();
		}
		return LocalizationJSONReader._instance;
	}

	protected override void Parse()
	{
		// Each parse clears the English flag, hands the table to Localization and adopts its
		// locale key as the app locale. A table without a locale key sets an empty locale, which
		// makes later save paths use the device code.
		this.tryWithDefaultLanguage = false;
		Localization.RefreshLocalization(this.m_jsonFile);
		var isoCode = this.m_jsonFile.ToString ("locale", string.Empty);
		Localization.SetLocale(isoCode);
	}

	protected override string GetJSONPath()
	{
		string path = RalrezoAPI.MONKIAPIDOMAIN + "/languages/";
		if (tryWithDefaultLanguage)
		{
			path += "en";
		}
		else
		{
			path += Localization.deviceISOCode;
		}

		path += string.Format("?app_version={0}&app_code={1}", ContextAPI.versionCode, ContextAPI.game);
		
		return path;
	}

	protected override string GetJSONSavePath()
	{
		string path;

		if (tryWithDefaultLanguage)
		{
			path = System.IO.Path.Combine(AppController.GetPersistentDataPath(), "Localization/en");
		}
		else
		{
			var isoCode = Localization.deviceISOCode;
			if (!string.IsNullOrEmpty(Localization.appLocale))
			{
				isoCode = Localization.appLocale;
			}

			path = System.IO.Path.Combine(AppController.GetPersistentDataPath(), "Localization/" + isoCode);
		}
		return path;
	}

	public static JSON getLocalization()
	{
		return getInstance().m_jsonFile;
	}
}
