/// <summary>
/// Ad groups: users who came from an ad group that the remote config lists get its texts.
/// </summary>
public static class AdGroupController
{
	/// <summary>True when the user has an ad group code and the config's "adgroup" section has it.</summary>
	public static bool InAdGroup()
	{
		RalrezoManager manager = RalrezoManager.GetInstance();
		if (manager == null || manager.user == null)
			return false;
		string code = manager.user.adGroupCode;
		if (string.IsNullOrEmpty(code))
			return false;
		JSON adGroups = ConfigJSONReader.Adgroup;
		return adGroups != null && adGroups.fields.ContainsKey(code);
	}
}
