using System.Globalization;

/// <summary>
/// The device's language.
/// </summary>
public static class Locale
{
	/// <summary>When set (by the host), the language reported instead of the system's.</summary>
	public static string language = null;

	/// <summary>The two-letter ISO 639-1 code of the device language, e.g. "en"; "en" when unknown.</summary>
	public static string GetLanguage()
	{
		if (!string.IsNullOrEmpty(language))
			return language.ToLowerInvariant();
		string iso = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		if (string.IsNullOrEmpty(iso) || iso == "iv")
			return "en";
		return iso.ToLowerInvariant();
	}
}
