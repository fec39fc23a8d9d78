/*
 * Loads an asset bundle by reading its whole file into memory. By default the path sits under an
 * AssetBundle folder in the persistent data path. For streaming assets, a platform folder is put
 * after the first path segment and the result is placed under the streaming assets path.
 */
using UnityEngine;
using System.IO;

public class AssetBundleManager : MonoBehaviour {

	public static AssetBundle GetBundle(string bundlePath, bool useStreamingAssets = false)
	{
		string tempPath = string.Empty;

		if (!useStreamingAssets)
		{
			tempPath = Path.Combine(AppController.GetPersistentDataPath(), "AssetBundle");
			tempPath = Path.Combine(tempPath, bundlePath);
		}
		else
		{
			// The path is split at its first segment. For example, "Bundles/ui/menu" gives
			// "Bundles" and "/ui/menu", which becomes "Bundles/Android/ui/menu" on Android.
			string AssetBundlesFolder = bundlePath.Split (new char[]{ '/' })[0];
			string restOfPath = bundlePath.Replace (AssetBundlesFolder, string.Empty);
			switch(Application.platform)
			{
				case RuntimePlatform.Android:
					tempPath = AssetBundlesFolder + "/Android" + restOfPath;
					break;
				case RuntimePlatform.IPhonePlayer:
					tempPath =  AssetBundlesFolder + "/iOS" + restOfPath;
					break;
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
					tempPath =  AssetBundlesFolder + "/Editor" + restOfPath;
					break;
			}

			tempPath = Path.Combine (Application.streamingAssetsPath, tempPath);
		}

		return AssetBundle.LoadFromMemory( File.ReadAllBytes( tempPath ) );
	}
}
