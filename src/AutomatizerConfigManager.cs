/// <summary>
/// Settings for automated test runs, set by the test host: a fixed cohort instead of the one
/// derived from the device id.
/// </summary>
public static class AutomatizerConfigManager
{
	public class Data
	{
		public bool cohortTestEnable = false;
		public string cohortTestName = string.Empty;
	}

	public static Data data = new Data();
}
