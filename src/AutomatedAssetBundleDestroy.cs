using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Asset bundles are built for one app version. After an update, the bundles downloaded by an
/// older version are deleted from disk; the downloader drops their index entries and fetches them
/// again when they are next needed.
/// </summary>
public static class AutomatedAssetBundleDestroy
{
	private const string PLAYERPREF_KEY_BUNDLES_VERSION = "BUNDLES_APP_VERSION";

	public static void DeleteOldBundles(string currentVersion)
	{
		if (PlayerPrefs.GetString(PLAYERPREF_KEY_BUNDLES_VERSION, string.Empty) == currentVersion)
			return;

		string dir = Path.Combine(DownloaderMgr.GetInstance().GetDownloadsDirPath(), DownloaderMgr.TypeResource.BUNDLE.ToString().ToLower());
		if (Directory.Exists(dir))
		{
			foreach (string file in Directory.GetFiles(dir))
			{
				try
				{
					File.Delete(file);
				}
				catch (Exception e)
				{
					DebugSystem.LogError("AutomatedAssetBundleDestroy", "Cannot delete " + file + ": " + e.Message);
				}
			}
			DebugSystem.Log("Old bundles deleted for version " + currentVersion);
		}
		PlayerPrefs.SetString(PLAYERPREF_KEY_BUNDLES_VERSION, currentVersion);
	}
}
