/*
 * A Unity component, created on first access on its own persistent GameObject, that loads assets
 * from Resources, from AssetBundles kept in memory, and from URLs through DownloaderMgr.
 * BatchObject collects URL requests, starts them together and reports one completion callback,
 * recording errors and cancelling itself when the device goes offline. Bundles are first
 * downloaded with DownloadBundles, then loaded into the bundles dictionary by LoadBundles
 * coroutines. A load counter lets a newer LoadBundles call ignore the countdown of inner
 * coroutines left over from an earlier one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using Belsadex.Bravetor.Model;

public class ResourcesMgr : MonoBehaviour
{
	public delegate void LoadingBundles_End(bool success);

	/// <summary>
	/// Decimal megabytes: 2,500,000 bytes × 0.000001 gives 2.5, shown as "2.5" by the "0.##"
	/// format.
	/// </summary>
	public const float BYTES_TO_MB = 0.000001f;

	//singleton

	private static ResourcesMgr _instance = null;
	public static ResourcesMgr instance {
		get
		{
			// Setup runs only here, right after AddComponent. It creates the bundles dictionary
			// that the other members use.
			if(_instance == null)
			{
				GameObject go = new GameObject("ResourceMgr");
				_instance = go.AddComponent<ResourcesMgr>();
				_instance.Setup();
			}
			return _instance;
		}
	}

	void Setup()
	{
		// Keeps the instance, and every bundle it holds, alive across scene loads.
		DontDestroyOnLoad(this);
		bundles = new Dictionary<string,AssetBundle>();
	}

	public void Clean() {
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/**
	 *	Limpiamos de disco todos los recursos que no estén en uso
	 */
	public void CleanDownloaderManagerUnusedAssets()
	{
		DownloaderMgr.GetInstance().EraseUnusedAssets();
	}

	#region Private properties
	/// <summary>
	/// Filled by IE_LoadBundle under each Bundle's group name, but read by Bundle.Type name in
	/// LoadFromBundle, GetBundle and HasBundle. A lookup succeeds only when the two strings match.
	/// </summary>
	public Dictionary<string,AssetBundle> bundles;
	#endregion

	Coroutine Co_LoadBundles;

	#region Loaders methods

	public T LoadFromResources<T>(string path) where T : UnityEngine.Object {
		return Resources.Load<T>(path);
	}

	public T LoadFromBundle<T>(string path, Bundle.Type bundleType) where T : UnityEngine.Object {
		return LoadFromBundle<T>(path, bundleType.ToString());
	}

	public T LoadFromBundle<T>(string path, string extension, Bundle.Type bundleType) where T : UnityEngine.Object {
		// Example: path "icons/star" with extension "png" looks up "icons/star.png".
		string _path = string.Format("{0}.{1}",path,extension);
		return LoadFromBundle<T>(_path, bundleType.ToString());
	}

	public T LoadFromBundle<T>(string path, string bundleType) where T : UnityEngine.Object {
		T asset = null;

		// A bundle that is not loaded and an asset missing from a loaded bundle are both logged,
		// and null is returned.
		if (bundles.ContainsKey(bundleType))
		{
			asset =  bundles[bundleType].LoadAsset<T>(path);
		}
		else 
		{
			DebugSystem.LogError("ResourcesMgr.LoadFromBundle", string.Format("Bundle {0} is not loaded", bundleType));
		}

		if(asset == null) {
			DebugSystem.LogError("ResourcesMgr.LoadFromBundle", string.Format("Couldn't load {0} from bundle", path));
		}

		return asset;
	}

	public DownloadableObject LoadFromURL(string url, DownloaderMgr.TypeResource type, Action<DownloadableObject> onEnd = null, bool onlyDownload = false) {

		// Every early exit still calls onEnd with null, so a caller waiting on the callback is
		// always answered.
		if( string.IsNullOrEmpty(url) ) {
			if (onEnd != null) {
				onEnd(null);
			}
			return null;
		}

		if (onlyDownload && DownloaderMgr.GetInstance().IsFileUpToDate(url)) {
			if (onEnd != null) {
				onEnd(null);
			}
			return null;
		}

		// Offline requests go ahead only for files that are already on disk. Otherwise onEnd gets
		// null and no object is returned.
		if (NetworkMgr.GetInstance().HasInternetConnection() || DownloaderMgr.GetInstance().IsFileDownloaded(url)) {
			return DownloaderMgr.GetInstance().Download(url, type, onEnd, onlyDownload);
		} else {
			if (onEnd != null) {
				onEnd(null);
			}
			return null;
		}
	}
	#endregion

	#region Batch
	public BatchObject CreateBatch() {
		return new BatchObject();
	}

	public class BatchObject {
		public struct DownloadRequest {
			public string url;
			public DownloaderMgr.TypeResource type;
		}
		public List<DownloadRequest> requests = new List<DownloadRequest>();
		/// <summary>
		/// Only objects that LoadFromURL returned are kept here. Requests it ended at once with
		/// null have no entry.
		/// </summary>
		public List<DownloadableObject> downloads = new List<DownloadableObject>();

		Action<BatchObject> onEnd;

		bool canceled;
		bool hasErrors;
		bool starting;

		public BatchObject() {
		}

		public void AddURL(string url, DownloaderMgr.TypeResource type) {
			// Empty URLs are skipped, but duplicate URLs are added again.
			if(string.IsNullOrEmpty(url)) {
				return;
			}

			DownloadRequest request;
			request.url = url;
			request.type = type;
			requests.Add(request);
		}

		public void AddURLs(List<string> urls, DownloaderMgr.TypeResource type) {
			for(int i = 0; i < urls.Count; ++i) {
				if(string.IsNullOrEmpty(urls[i])) {
					continue;
				}
				AddURL(urls[i], type);
			}
		}

		public void AddURLs(string[] urls, DownloaderMgr.TypeResource type) {
			for(int i = 0; i < urls.Length; ++i) {
				if(string.IsNullOrEmpty(urls[i])) {
					continue;
				}
				AddURL(urls[i], type);
			}
		}

		public void AddBundles(List<Bundle> bundles) {
			for(int i = 0; i < bundles.Count; ++i) {
				AddURL(bundles[i].GetURL(), DownloaderMgr.TypeResource.BUNDLE);
			}
		}

		public void AddBatch(BatchObject batch) {
			if(batch != null) {
				// Copies the other batch's requests only, not its running downloads.
				requests.AddRange(batch.requests);
			}
		}

		public void Load(Action<BatchObject> onEnd = null, bool onlyDownload = false) {
			this.onEnd = onEnd;
			// Disposing first clears the downloads and the offline subscription from any earlier
			// Load, so a batch can be loaded again without subscribing twice.
			Dispose();
			SubscribeEvents();

			hasErrors = false;
			canceled = false;

			// A download that ends synchronously in this loop (already current, or offline and not
			// cached) waits for the loop's end, so onEnd runs once, with every download listed.
			starting = true;
			for(int i = 0; i < requests.Count; ++i) {
				DownloadRequest request = requests[i];
				DownloadableObject obj = ResourcesMgr.instance.LoadFromURL(request.url, request.type, OnDownloadEnd, onlyDownload);
				if(obj != null) {
					downloads.Add(obj);
				}
			}
			starting = false;
			// The final call with null fires onEnd when nothing is still pending. For example,
			// with no requests, IsDone on an empty list is true, so onEnd runs right away.
			OnDownloadEnd(null);
		}

		public void Download(Action<BatchObject> onEnd = null) {
			// The wrapper disposes the downloads and the offline subscription before handing the
			// batch to the caller.
			Load(obj => {
				Dispose();

				if(onEnd != null) {
					onEnd(obj);
				}
			}, true);
		}

		public void Cancel() {
			// After Dispose the downloads list is empty, so IsDone reports true and GetProgress
			// reports 1 for a cancelled batch.
			canceled = true;

			for(int i = 0; i < downloads.Count; ++i) {
				downloads[i].Cancel();
			}

			Dispose();
		}

		public void Delete() {
			Dispose();
			ResourcesMgr.instance.DeleteURLs(GetRequests());
		}

		public bool IsDone() {
			// Null entries and an empty list both count as done.
			return downloads.TrueForAll(obj => {
				if(obj == null) {
					return true;
				} else {
					return obj.IsDone;
				}
			});
		}

		public bool IsDownloaded() {
			// Checks every request against the disk rather than the downloads list, so it also
			// covers URLs that were never started.
			return requests.TrueForAll(obj => DownloaderMgr.GetInstance().IsFileDownloaded(obj.url));
		}

		public bool IsDownloading() {
			return downloads.Count > 0 && !IsDone();
		}

		public bool IsDownloadedAndUpdated() {
			return requests.TrueForAll(obj => DownloaderMgr.GetInstance().IsFileUpToDate(obj.url));
		}

		public bool CanDelete() {
			return requests.Exists(obj => DownloaderMgr.GetInstance().IsFileDownloaded(obj.url));
		}

		public bool HasErrors() {
			return hasErrors;
		}

		public bool IsCanceled() {
			return canceled;
		}

		public float GetProgress() {
			float progress = 0;

			for(int i = 0; i < downloads.Count; ++i) {
				if(!downloads[i].IsDownloadNull()) {
					progress += downloads[i].GetProgress();
				}
			}

			// Averages over all downloads, and an entry whose IsDownloadNull is true adds 0 but
			// still counts. For example, progresses 1 and 0.5 plus one such entry give 1.5 / 3 =
			// 0.5.
			if(downloads.Count > 0) {
				return progress / downloads.Count;
			} else {
				return 1.0f;
			}
		}

		public DownloadableObject GetDownloadingObject() {
			for(int i = 0; i < downloads.Count; ++i) {
				if(!downloads[i].IsDownloadNull()) {
					return downloads[i];
				}
			}

			return null;
		}

		public int GetTotalToDownload() {
			return downloads.Count;
		}

		public int GetDownloadsLeft() {
			int total = GetTotalToDownload();

			for(int i = 0; i < downloads.Count; ++i) {
				if(downloads[i].IsDone) {
					--total;
				}
			}

			return total;
		}

		public string GetSizeInMB() {
			float size = 0;

			for(int i = 0; i < requests.Count; ++i) {
				// Sums the sizes of every request, whatever its download state.
				size += DownloaderMgr.GetInstance().GetFileSize(requests[i].url);
			}

			return string.Format("{0:0.##}",size * BYTES_TO_MB);
		}

		public List<string> GetRequests() {
			List<string> list = new List<string>();

			for(int i = 0; i < requests.Count; ++i) {
				list.Add(requests[i].url);
			}

			return list;
		}

		void OnDownloadEnd(DownloadableObject download) {
			// hasErrors is reset only by the next Load.
			if(download != null && download.HasErrors()) {
				hasErrors = true;
			}

			// starting holds the callback back during Load's loop. After that, onEnd fires on the
			// call that finds every download done.
			if(onEnd != null && !starting && IsDone()) {
				onEnd(this);
			}
		}

		public void Dispose() {
			for(int i = 0; i < downloads.Count; ++i) {
				if(downloads[i] != null) {
					downloads[i].Dispose();
				}
			}

			downloads.Clear();
			UnsubscribeEvents();
		}

		void SubscribeEvents() {
			NetworkMgr.OnEnterOffline += OnOffline;
		}

		void UnsubscribeEvents() {
			NetworkMgr.OnEnterOffline -= OnOffline;
		}

		void OnOffline() {
			// Cancel runs first, so the batch passed to onEnd reports IsCanceled.
			Cancel();
			if(onEnd != null) {
				onEnd(this);
			}
		}
	}

	#endregion

	#region Utils
	public string GetLocalURL(string url) {
		return DownloaderMgr.GetInstance().GetFilePath(url,true);
	}

	public string GetFileSizeInMB(string url) {
		float size = DownloaderMgr.GetInstance().GetFileSize(url);
		return string.Format("{0:0.##}",size * BYTES_TO_MB);
	}

	public void DeleteURL(string url) {
		DownloaderMgr.GetInstance().RemoveURL(url);
	}

	public void DeleteURLs(List<string> urls) {
		DownloaderMgr.GetInstance().RemoveURLs(urls);
	}
	#endregion

	#region Bundles
	public void DownloadBundles( List<Bundle> bundleList, Action<bool> onEnd)
	{
		StartCoroutine(IE_DownloadBundles(bundleList, onEnd));
	}

	public IEnumerator IE_DownloadBundles( List<Bundle> bundleList, Action<bool> onEnd)
	{
		List<DownloadableObject> downloads = new List<DownloadableObject>();

		for(int i = 0; i < bundleList.Count; ++i) {
			// LoadFromURL gives null for an empty URL or an uncached file while offline.
			// AreAllDownloadsCompleted treats null as complete.
			downloads.Add(LoadFromURL(bundleList[i].GetURL(), DownloaderMgr.TypeResource.BUNDLE, null, false));
		}

		while(!AreAllDownloadsCompleted(downloads)) {
			yield return null;
		}

		DebugSystem.Log("All bundles downloaded");
		// Called with true once every entry is done or null.
		onEnd(true);
	}

	bool AreAllDownloadsCompleted( List<DownloadableObject> downloads)
	{
		return downloads.TrueForAll( download => download == null || download.IsDone);
	}

	public void LoadBundles(List<Bundle> bundleList, LoadingBundles_End onEnd)
	{
		// Only the outer coroutine is stopped. IE_LoadBundle coroutines already started keep
		// running, but count down bundlesToLoad only while their load is the current one.
		if (Co_LoadBundles != null)
		{
			StopCoroutine(Co_LoadBundles);
		}
		Co_LoadBundles = StartCoroutine(IE_LoadBundles(bundleList, onEnd));
	}

	int bundlesToLoad;
	int bundlesLoadId;

	public void UnloadBundles( List<Bundle> bundleList) {
		if( bundles == null ) {
			return;
		}

		for( int i = 0; i < bundleList.Count; ++i ) {
			string bundleGroup = bundleList[i].group;
			AssetBundle cacheBundle;
			if( bundles.TryGetValue( bundleGroup, out cacheBundle ) ) {
				// Unload(false) frees the bundle but keeps assets already loaded from it. The
				// overload without a list uses Unload(true), which destroys those assets as well.
				cacheBundle.Unload(false);
				bundles.Remove(bundleGroup);
			}
		}

		DebugSystem.Log( "<color=#8887e4>(UnloadBundles) Bundles remaining => " + bundles.Values.Count + "</color>" );
	}

	public void UnloadBundles() {
		if( bundles == null ) {
			return;
		}
		foreach( KeyValuePair<string, AssetBundle> values in bundles ) {
			AssetBundle bundle = values.Value;
			bundle.Unload(true);
		}

		bundles.Clear();
	}

	public AssetBundle GetBundle(Bundle.Type bundleType) {
		return GetBundle(bundleType.ToString());
	}

	public AssetBundle GetBundle(string bundleType) {
		AssetBundle temp = null;
		if (bundles.ContainsKey(bundleType))
		{
			temp = bundles[bundleType];
		}

		return temp;
	}

	public bool HasBundle(Bundle.Type bundleType) {
		return HasBundle(bundleType.ToString());
	}

	public bool HasBundle(string bundleType) {
		return bundles.ContainsKey(bundleType);
	}
	
	IEnumerator IE_LoadBundles(List<Bundle> bundleList, LoadingBundles_End onEnd)
	{
		bundlesToLoad = bundleList.Count;
		// Each call gets a new generation number. Inner coroutines decrement bundlesToLoad only
		// while their number is still the current one.
		int loadId = ++bundlesLoadId;

		for (int i = 0; i < bundleList.Count; ++i)
		{
			Bundle bundle = bundleList[i];

			// StartCoroutine runs IE_LoadBundle at once up to its first yield, so the
			// already-loaded branch counts down inside this loop.
			StartCoroutine(IE_LoadBundle(bundle, loadId));
		}

		while (bundlesToLoad > 0) {
			yield return null;
		}

		// Success means every group of the list is loaded.
		bool success = bundleList.TrueForAll(b => bundles.ContainsKey(b.group));
		onEnd(success);
	}

	IEnumerator IE_LoadBundle(Bundle bundle, int loadId)
	{
		string url = string.Empty;
		if (bundles.ContainsKey(bundle.group)) {
			// Already loaded (the same activity played again): nothing to load.
			bundlesToLoad--;
			yield break;
		}

		url = DownloaderMgr.GetInstance().GetFilePath(bundle.GetURL(),true);

		// The local file path is used as the URL, and DownloaderMgr's version number decides
		// whether Unity's cache copy is reused.
		WWW www = WWW.LoadFromCacheOrDownload(url, DownloaderMgr.GetInstance().GetVersion(bundle.GetURL()));
		yield return www;
		// A failed load is logged and its group is not added, so the TrueForAll check in
		// IE_LoadBundles reports false.
		AssetBundle tempBundle = string.IsNullOrEmpty(www.error) ? www.assetBundle : null;
		if (tempBundle != null) {
			bundles[bundle.group] = tempBundle;
		} else {
			DebugSystem.LogError("ResourcesMgr._LoadBundle", string.Format("Couldn't load bundle {0} - error={1}", bundle.name, www.error));
		}
		tempBundle = null;
		www.Dispose();
		// A load from an older generation still stores its bundle but leaves the current counter
		// alone.
		if (loadId == bundlesLoadId)
			bundlesToLoad--;
	}

	public bool IsDownloaded(string url) {
		return DownloaderMgr.GetInstance().IsFileDownloaded(url);
	}

	public bool IsDownloadedAndUpdated(string url) {
		return DownloaderMgr.GetInstance().IsFileUpToDate(url);
	}
	#endregion
}
