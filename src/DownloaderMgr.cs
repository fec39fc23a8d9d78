/*
 * Queues resource downloads per type, runs them under per-type concurrency limits, and keeps an
 * on-disk cache described by a JSON index file under the persistent Downloads folder. Download
 * only queues a request; each Update then starts queued requests, finishes disk loads, launches
 * header checks and polls network downloads. A queued request is served from disk when fresh, sent
 * to a HEAD check when cached but stale, or fetched. Finished downloads are charged to a per-type
 * size budget that evicts the oldest-created files, then recorded and written to the index. Start
 * must run first, as it builds every collection.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class DownloaderMgr : ILogicMgr
{
	/// <summary>
	/// The lowercase name of each type from IMAGE to VIDEO is the subfolder its files live in;
	/// loops run from IMAGE up to RESOURCES_TYPES, and GetTypeFromURL returns NOT_VALID for unknown
	/// URLs.
	/// </summary>
	public enum TypeResource
	{
		NOT_VALID = -1,
		IMAGE = 0,
		SOUND,
		BUNDLE,
		VIDEO,
		RESOURCES_TYPES
	}

	/// <summary>
	/// Requests waiting to start, per type; a linked list so EnqueueDownload can add at either end.
	/// </summary>
	private Dictionary<TypeResource, LinkedList<DownloadableObject>> m_remainDownloads;
	/// <summary>
	/// Network downloads in flight, per type; the count is compared with m_maxDownloadsByType to
	/// cap concurrency.
	/// </summary>
	private Dictionary<TypeResource, List<DownloadableObject>> m_currentDownloads;
	/// <summary>
	/// Requests being served from a cached file, polled by CheckDiskDownloads until loaded.
	/// </summary>
	private List<DownloadableObject> m_diskDownloads;
	/// <summary>
	/// Stale cached requests awaiting a HEAD check; CheckHeaders moves them to
	/// m_currentHeadersDownloads, and HeaderFound removes them from there.
	/// </summary>
	private Queue<DownloadableObject> m_pendingHeadersDownloads;
	private List<DownloadableObject> m_currentHeadersDownloads;
	/// <summary>
	/// m_isDownloading and m_hasDownloads let CheckCurrentDownloads and CheckRemainingDownloads
	/// skip idle frames; each pass clears its flag and sets it again while work remains.
	/// </summary>
	private bool m_isDownloading;
	private bool m_hasDownloads;
	/// <summary>
	/// When true, requests from Download go to the front of their queue, so the newest starts
	/// first.
	/// </summary>
	private bool m_newDownloadsPriority;
	//CONSTANTS
	private Dictionary<TypeResource, int> m_maxDownloadsByType;
	/// <summary>
	/// Per-type cache budget, compared with the byte totals in m_curDirectorySizeByType.
	/// </summary>
	private Dictionary<TypeResource, int> m_maxDirectorySizeByType;
	//TIMESTAMP
	private long m_maxTimeInCache;
	/// <summary>
	/// m_maxTimeInCache is added to a record's timestampMark to judge freshness of URLs without a
	/// '?' mark; m_lastTSResetCache, unless -1, triggers a one-time cache wipe in InitFileCache.
	/// </summary>
	private long m_lastTSResetCache;

	//CACHE SYSTEM
	private int m_downloadsWithoutCache;
	/// <summary>
	/// Non-video downloads recorded since the last index write; the index is rewritten once this
	/// exceeds m_maxDownloadsWithoutCache.
	/// </summary>
	private int m_maxDownloadsWithoutCache;
	/// <summary>
	/// Running byte total per type folder, measured at Start and adjusted on each add, eviction and
	/// delete.
	/// </summary>
	private Dictionary<TypeResource, long> m_curDirectorySizeByType;
	/// <summary>
	/// Cache records keyed by the full URL including any '?' part; UpdateFileCache serializes
	/// exactly this map.
	/// </summary>
	private Dictionary<string, FileDownloaded> m_filesDownloaded;
	/// <summary>
	/// Per-type URL lists searched for eviction victims; UpdateFileCache rebuilds them from
	/// m_filesDownloaded.
	/// </summary>
	private Dictionary<TypeResource, List<string>> m_filesIndexByType;
	/// <summary>
	/// Local paths listed in the index at start-up; EraseUnusedAssets deletes folder files missing
	/// from it.
	/// </summary>
	private List<string> m_allFilesDownloaded;

	/// <summary>
	/// Raised after CheckDirectorySize had to evict at least one file.
	/// </summary>
	public static event Action OnCacheOverloaded;

	public static DownloaderMgr GetInstance()
	{
		return AppMgr.GetInstance().GetDownloaderMgr();
	}

	/// <summary>
	/// InitConstants runs before InitFileCache because the latter reads m_lastTSResetCache; folder
	/// sizes are measured last so that a cache reset that deleted the folder yields zero.
	/// </summary>
	public override void Start()
	{
		m_remainDownloads = new Dictionary<TypeResource, LinkedList<DownloadableObject>>();
		for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; type++)
		{
			m_remainDownloads[type] = new LinkedList<DownloadableObject>();
		}

		m_currentDownloads = new Dictionary<TypeResource, List<DownloadableObject>>();
		for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; type++)
		{
			m_currentDownloads[type] = new List<DownloadableObject>();
		}

		m_diskDownloads = new List<DownloadableObject>();
		m_pendingHeadersDownloads = new Queue<DownloadableObject>();
		m_currentHeadersDownloads = new List<DownloadableObject>();
		m_filesDownloaded = new Dictionary<string, FileDownloaded>();

		InitConstants();
		InitFileCache();

		m_curDirectorySizeByType = new Dictionary<TypeResource, long>();
		for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; type++)
		{
			m_curDirectorySizeByType[type] = GetDirSize(type);
		}
	}

	/// <summary>
	/// Queued requests are dispatched first, so downloads, disk loads and header checks started
	/// this frame are polled in the same Update.
	/// </summary>
	public override void Update()
	{
		CheckRemainingDownloads();
		CheckDiskDownloads();
		CheckHeaders();
		CheckCurrentDownloads();
	}

	public void SetNewDownloadsPriority(bool newPriority)
	{
		m_newDownloadsPriority = newPriority;
	}

	/// <summary>
	/// Returns the request handle at once; the work starts on a later Update, and onFinish is
	/// attached only when given. With onlyDownload, a request whose file is already fresh finishes
	/// without loading it.
	/// </summary>
	public DownloadableObject Download(string url, TypeResource type, Action<DownloadableObject> onFinish = null, bool onlyDownload = false)
	{
		DownloadableObject downloadableObj = new DownloadableObject(url, type, 3, onlyDownload);
		if (onFinish != null)
		{
			downloadableObj.SetOnFinish(onFinish);
		}

		EnqueueDownload(downloadableObj, type, false);

		m_hasDownloads = true;

		return downloadableObj;
	}

	/// <summary>
	/// True when the URL has a record and, if it carries a '?' suffix, that suffix equals the
	/// recorded timestampMark: "a.png?200" is true with mark 200 and false with mark 150. The text
	/// after the first '?' must parse as a long.
	/// </summary>
	public bool IsFileDownloaded(string url)
	{
		string[] urlParameters = url.Split(new char[] { '?' });

		if (!m_filesDownloaded.ContainsKey(url))
		{
			return false;
		}

		if (urlParameters.Length > 1)
		{
			long urlTSMark = long.Parse(urlParameters[1]);
			return urlTSMark == m_filesDownloaded[url].timestampMark;
		}

		return true;
	}

	/// <summary>
	/// Adds two checks to IsFileDownloaded: the file must still exist, else its record and index
	/// entry are dropped; and an unmarked URL must be younger than m_maxTimeInCache, so mark 1000
	/// with a limit of 500 stays fresh until the current timestamp reaches 1500.
	/// </summary>
	public bool IsFileUpToDate(string url)
	{
		if (!IsFileDownloaded(url))
		{
			return false;
		}

		if (!File.Exists(GetFilePath(url, false)))
		{
			m_filesIndexByType[m_filesDownloaded[url].typeResource].Remove(url);
			m_filesDownloaded.Remove(url);
			return false;
		}

		bool upToDate = false;

		string[] urlParameters = url.Split(new char[] { '?' });

		if (urlParameters.Length > 1)
		{
			long urlTSMark = long.Parse(urlParameters[1]);
			upToDate = urlTSMark == m_filesDownloaded[url].timestampMark;
		}
		else
		{
			upToDate = m_filesDownloaded[url].timestampMark + m_maxTimeInCache > ExtendedMethods.DateToTimeStamp(DateTime.Now);
		}

		return upToDate;
	}

	/// <summary>
	/// Returns 0 for a URL with no record.
	/// </summary>
	public long GetTimestampMark(string url)
	{
		if (m_filesDownloaded.ContainsKey(url))
		{
			return m_filesDownloaded[url].timestampMark;
		}

		return 0;
	}

	/// <summary>
	/// AddFileToCache raises the version by one each time IsFileDownloaded is already true for the
	/// URL; unknown URLs give 0.
	/// </summary>
	public int GetVersion(string url)
	{
		if (m_filesDownloaded.ContainsKey(url))
		{
			return m_filesDownloaded[url].version;
		}

		return 0;
	}

	public string GetFilePath(string url, bool appendHeader = true)
	{
		if (!IsFileDownloaded(url))
		{
			return string.Empty;
		}

		string pathVars = m_filesDownloaded[url].typeResource.ToString().ToLower();
		string fileName = m_filesDownloaded[url].fileName;
		string header = appendHeader ? "file://" : string.Empty;
		return string.Format("{0}{1}/{2}/{3}", header, GetDownloadsDirPath(), pathVars, fileName);
	}

	public string GetDownloadsDirPath()
	{
		return Path.Combine(AppController.GetPersistentDataPath(), "Downloads");
	}

	/// <summary>
	/// Length in bytes, read from disk; 0 when the URL has no record.
	/// </summary>
	public float GetFileSize(string url)
	{
		float fileSize = 0.0f;
		if (m_filesDownloaded.ContainsKey(url))
		{
			FileInfo fileInfor = new FileInfo(GetFilePath(url, false));
			fileSize = fileInfor.Length;
		}

		return fileSize;
	}

	/// <summary>
	/// Resets timestampMark to now, so the age check in IsFileUpToDate starts over, and rewrites
	/// the index.
	/// </summary>
	public void UpdateHeadersDownload(string url)
	{
		FileDownloaded fileDownloaded;
		//File not updated
		if (m_filesDownloaded.TryGetValue(url, out fileDownloaded))
		{
			fileDownloaded.timestampMark = ExtendedMethods.DateToTimeStamp(DateTime.Now);
			m_filesDownloaded[url] = fileDownloaded;
			UpdateFileCache();
		}
	}

	/// <summary>
	/// Registering in m_currentDownloads and setting m_isDownloading is what makes
	/// CheckCurrentDownloads poll this download.
	/// </summary>
	public void StartDownload(DownloadableObject download)
	{
		download.StartDownload();
		m_isDownloading = true;
		m_currentDownloads[download.Type].Add(download);
	}

	public void StartLoadFromDisk(DownloadableObject download)
	{
		download.LoadFromDisk(GetFilePath(download.Url, true));
		m_diskDownloads.Add(download);
	}

	/// <summary>
	/// Frees a header slot so CheckHeaders can launch the next pending check.
	/// </summary>
	public void HeaderFound(DownloadableObject download)
	{
		m_currentHeadersDownloads.Remove(download);
	}

	/// <summary>
	/// The index is rewritten only if a file was actually deleted.
	/// </summary>
	public void RemoveURL(string url)
	{
		if (RemoveFileFromURL(url))
		{
			UpdateFileCache();
		}
	}

	/// <summary>
	/// Writes the index once after all deletions instead of once per URL.
	/// </summary>
	public void RemoveURLs(List<string> urls)
	{
		bool isCacheUpdated = false;
		for (int i = 0; i < urls.Count; ++i)
		{
			if (RemoveFileFromURL(urls[i]))
			{
				isCacheUpdated = true;
			}
		}

		if (isCacheUpdated)
		{
			UpdateFileCache();
		}
	}

	/// <summary>
	/// Deletes the whole Downloads folder, index file included, and clears the in-memory records.
	/// </summary>
	public void RemoveAllFiles()
	{
		if (Directory.Exists(GetDownloadsDirPath()))
		{
			Directory.Delete(GetDownloadsDirPath(), true);
		}

		m_filesDownloaded.Clear();
	}

	/// <summary>
	/// Does nothing without a Downloads folder. First deletes files in each type folder whose path
	/// was not listed in the index at start-up, subtracting their sizes; then removes records whose
	/// URL is not among the requests returned by TopicMgr.GetTopicsBatchAll.
	/// </summary>
	public void EraseUnusedAssets()
	{
		if (Directory.Exists(GetDownloadsDirPath()))
		{
			for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; ++type)
			{
				string dirName = Path.Combine(GetDownloadsDirPath(), type.ToString().ToLower());
				if (Directory.Exists(dirName))
				{
					string[] files = Directory.GetFiles(dirName, "*.*", SearchOption.TopDirectoryOnly);
					for (int j = 0; j < files.Length; j++)
					{
						if (!m_allFilesDownloaded.Contains(files[j]))
						{
							FileInfo fileInfor = new FileInfo(files[j]);
							m_curDirectorySizeByType[type] -= fileInfor.Length;

							RemoveFile(files[j]);
						}
					}
				}
			}

			List<ResourcesMgr.BatchObject.DownloadRequest> batchDownloads = TopicMgr.GetTopicsBatchAll().requests;
			List<string> downloadsURLs = new List<string>();

			for (int i = 0; i < batchDownloads.Count; i++)
			{
				downloadsURLs.Add(batchDownloads[i].url);
			}

			// Keys are collected first because RemoveURLs removes entries from m_filesDownloaded,
			// which cannot change while being enumerated.
			List<string> urlsToDelete = new List<string>();
			foreach (KeyValuePair<string, FileDownloaded> pair in m_filesDownloaded)
			{
				if (!downloadsURLs.Contains(pair.Key))
				{
					urlsToDelete.Add(pair.Key);
				}
			}

			if (urlsToDelete.Count > 0)
			{
				RemoveURLs(urlsToDelete);
			}
		}
	}

	#region Private methods
	/// <summary>
	/// Per type, takes requests from the front while under the concurrency cap. Canceled ones
	/// finish at once; fresh cached files finish or load from disk; stale cached ones get their
	/// ETag and file name copied and wait for a HEAD check; uncached ones start downloading. A URL
	/// already being fetched is set aside. m_hasDownloads stays true while any type had queued
	/// work.
	/// </summary>
	private void CheckRemainingDownloads()
	{
		if (m_hasDownloads)
		{
			m_hasDownloads = false;

			for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; type++)
			{
				if (HaveDownloadsByType(type))
				{
					m_hasDownloads = true;
				}

				Queue<DownloadableObject> queueForEnqueue = new Queue<DownloadableObject>();
				while (HaveDownloadsByType(type) && CanDownloadByType(type))
				{
					DownloadableObject obj = GetNextDownload(type);
					if (!obj.Canceled)
					{
						if (IsFileUpToDate(obj.Url))
						{
							if (obj.OnlyDownload)
							{
								obj.IsDone = true;
								obj.Finish();
							}
							else
							{
								StartLoadFromDisk(obj);
							}
						}
						else if (!IsAlreadyDownloading(type, obj.Url))
						{
							m_isDownloading = true;
							if (IsFileDownloaded(obj.Url))
							{
								obj.ETAG = m_filesDownloaded[obj.Url].etag;
								obj.FileName = m_filesDownloaded[obj.Url].fileName;
								m_pendingHeadersDownloads.Enqueue(obj);
							}
							else
							{
								StartDownload(obj);
							}
						}
						else
						{
							queueForEnqueue.Enqueue(obj);
						}
					}
					else
					{
						obj.IsDone = true;
						obj.Finish();
					}
				}

				// Set-aside requests go back only after the loop; re-adding them inside it would
				// keep taking the same request.
				while (queueForEnqueue.Count > 0)
				{
					EnqueueDownload(queueForEnqueue.Dequeue(), type, true);
				}
			}
		}
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift items not yet checked.
	/// </summary>
	private void CheckDiskDownloads()
	{
		if (m_diskDownloads.Count > 0)
		{
			for (int i = m_diskDownloads.Count - 1; i >= 0; --i)
			{
				if (m_diskDownloads[i].IsDownloadFinished())
				{
					m_diskDownloads[i].IsDone = true;
					m_diskDownloads[i].Finish();
					m_diskDownloads.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Launches HEAD requests for stale cached files, keeping at most ten in
	/// m_currentHeadersDownloads; results come back through the object's HeaderSuccess, HeaderFail
	/// and HeaderFound handlers, and only a call to DownloaderMgr.HeaderFound frees a slot.
	/// </summary>
	private void CheckHeaders()
	{
		if (m_pendingHeadersDownloads.Count > 0)
		{
			const int MAX_PENDING_DOWNLOADS = 10;
			while (m_currentHeadersDownloads.Count < MAX_PENDING_DOWNLOADS && m_pendingHeadersDownloads.Count > 0)
			{
				DownloadableObject headerObject = m_pendingHeadersDownloads.Dequeue();
				m_currentHeadersDownloads.Add(headerObject);

				onResultRequest downloaderDelegate = new onResultRequest(headerObject.HeaderFound);
				new RalrezoRequest(null, headerObject.Url, null, null, new onResultDelegate(headerObject.HeaderSuccess), new onResultDelegate(headerObject.HeaderFail), "HEAD", 3, downloaderDelegate, false);
			}
		}
	}

	/// <summary>
	/// Walks each list backwards so RemoveAt is safe. A null underlying download is canceled and
	/// finished; a finished one with errors restarts while CanRetryDownload allows, otherwise it
	/// leaves the list, is charged to the size budget and is cached only if error-free; an
	/// unfinished one accumulates frame time and is canceled at MaxTimeout.
	/// </summary>
	private void CheckCurrentDownloads()
	{
		if (m_isDownloading)
		{
			m_isDownloading = false;

			for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; type++)
			{
				if (m_currentDownloads[type].Count > 0)
				{
					m_isDownloading = true;

					for (int j = m_currentDownloads[type].Count - 1; j >= 0; j--)
					{
						DownloadableObject obj = m_currentDownloads[type][j];
						if (obj.IsDownloadNull())
						{
							obj.Cancel();
							m_currentDownloads[type].RemoveAt(j);
							obj.IsDone = true;
							obj.Finish();
						}
						else if (obj.IsDownloadFinished())
						{
							if (obj.HasErrors() && obj.CanRetryDownload())
							{
								obj.StartDownload();
							}
							else
							{
								m_currentDownloads[type].RemoveAt(j);
								// Runs before AddFileToCache, so eviction chooses among earlier
								// records, never the one about to be written.
								CheckDirectorySize(type, obj.FileSize);
								if (!obj.HasErrors())
								{
									AddFileToCache(obj);
								}

								obj.IsDone = true;
								obj.Finish();
							}
						}
						else
						{
							obj.TimeOut += Time.deltaTime;
							if (obj.TimeOut >= obj.MaxTimeout)
							{
								obj.Cancel();
								m_currentDownloads[type].RemoveAt(j);
								obj.IsDone = true;
								obj.Finish();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Callers check HaveDownloadsByType first, since First is null on an empty list.
	/// </summary>
	private DownloadableObject GetNextDownload(TypeResource type)
	{
		DownloadableObject obj = m_remainDownloads[type].First.Value;
		m_remainDownloads[type].RemoveFirst();
		return obj;
	}

	/// <summary>
	/// byEnding forces the back of the queue, used when re-queuing busy URLs; otherwise
	/// m_newDownloadsPriority chooses the end.
	/// </summary>
	private void EnqueueDownload(DownloadableObject obj, TypeResource type, bool byEnding)
	{
		if (m_newDownloadsPriority && !byEnding)
		{
			m_remainDownloads[type].AddFirst(obj);
		}
		else
		{
			m_remainDownloads[type].AddLast(obj);
		}
	}

	private bool RemoveFile(string path)
	{
		if (File.Exists(path))
		{
			File.Delete(path);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Deletes the file, subtracts its size and drops its record, leaving the per-type list for
	/// UpdateFileCache to rebuild. Returns false and changes nothing when no file exists, which
	/// includes an empty path from GetFilePath.
	/// </summary>
	private bool RemoveFileFromURL(string url)
	{
		string path = GetFilePath(url, false);
		long curFileSize = 0;
		if (File.Exists(path))
		{
			FileInfo fileInfor = new FileInfo(path);
			curFileSize = fileInfor.Length;
			RemoveFile(path);

			TypeResource curType = GetTypeFromURL(url);
			m_curDirectorySizeByType[curType] -= curFileSize;
			m_filesDownloaded.Remove(url);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Compares full URLs, '?' part included, within one type only.
	/// </summary>
	private bool IsAlreadyDownloading(TypeResource type, string url)
	{
		for (int i = 0; i < m_currentDownloads[type].Count; i++)
		{
			if (m_currentDownloads[type][i].Url == url)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Evicts the type's oldest files until total plus newSize fits or no indexed file remains,
	/// then adds newSize. With budget 100, total 90 and newSize 30, eviction continues until the
	/// total is at most 70; if the list empties first, the total ends above the budget. Any
	/// eviction rewrites the index and raises OnCacheOverloaded.
	/// </summary>
	private void CheckDirectorySize(TypeResource type, long newSize)
	{
		bool cacheOverloaded = false;
		while (m_curDirectorySizeByType[type] + newSize > m_maxDirectorySizeByType[type] && m_filesIndexByType[type].Count > 0)
		{
			DeleteOldestFile(type);
			cacheOverloaded = true;
		}

		m_curDirectorySizeByType[type] += newSize;

		if (cacheOverloaded)
		{
			UpdateFileCache();
			
			if (OnCacheOverloaded != null)
			{
				OnCacheOverloaded();
			}
		}
	}

	/// <summary>
	/// Sums top-level file lengths in the type folder; 0 when it does not exist.
	/// </summary>
	private long GetDirSize(TypeResource type)
	{
		long size = 0;
		string fullPath = Path.Combine(GetDownloadsDirPath(), type.ToString().ToLower());
		if (Directory.Exists(fullPath))
		{
			DirectoryInfo directory = new DirectoryInfo(fullPath);
			FileInfo[] fileInfors = directory.GetFiles();
			foreach (FileInfo fileInfor in fileInfors)
			{
				size += fileInfor.Length;
			}
		}

		return size;
	}

	/// <summary>
	/// Linear scan for the smallest timestampCreated, the first entry winning ties; its file is
	/// deleted if present, its size subtracted, and it leaves both the records and the per-type
	/// list.
	/// </summary>
	private void DeleteOldestFile(TypeResource type)
	{
		if (m_filesIndexByType[type].Count > 0)
		{
			int indexToDelete = 0;
			long createdTS = m_filesDownloaded[m_filesIndexByType[type][indexToDelete]].timestampCreated;

			for (int i = 1; i < m_filesIndexByType[type].Count; i++)
			{
				FileDownloaded file = m_filesDownloaded[m_filesIndexByType[type][i]];
				if (file.timestampCreated < createdTS)
				{
					indexToDelete = i;
					createdTS = file.timestampCreated;
				}
			}

			FileDownloaded fileDownloaded = m_filesDownloaded[m_filesIndexByType[type][indexToDelete]];
			if (File.Exists(GetFilePath(fileDownloaded.url, false)))
			{
				FileInfo fileInfor = new FileInfo(GetFilePath(fileDownloaded.url, false));
				m_curDirectorySizeByType[type] -= fileInfor.Length;
				File.Delete(GetFilePath(fileDownloaded.url, false));
			}

			m_filesDownloaded.Remove(fileDownloaded.url);
			m_filesIndexByType[type].RemoveAt(indexToDelete);
		}
	}

	/// <summary>
	/// Each type starts from built-in defaults, 10 image, 5 sound, 2 bundle and 1 video concurrent
	/// downloads with 50000000 bytes of budget, then takes "value" and "size" from a config entry
	/// named after the type when present. A limit of 0 keeps that type from ever starting.
	/// </summary>
	private void InitConstants()
	{
		JSON downloaderConfig = ConfigJSONReader.getDownloaderConfig();
		m_maxDownloadsByType = new Dictionary<TypeResource, int>();
		m_maxDirectorySizeByType = new Dictionary<TypeResource, int>();

		for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; type++)
		{
			int maxDownloadsByType = 1;
			int maxCacheSize = 50000000;
			string typeString = string.Empty;

			switch (type)
			{
				case TypeResource.BUNDLE:
					maxDownloadsByType = 2;
					typeString = "bundle";
					break;
				case TypeResource.IMAGE:
					maxDownloadsByType = 10;
					typeString = "image";
					break;
				case TypeResource.SOUND:
					maxDownloadsByType = 5;
					typeString = "sound";
					break;
				case TypeResource.VIDEO:
					maxDownloadsByType = 1;
					typeString = "video";
					break;
				default:
					break;
			}

			if (!string.IsNullOrEmpty(downloaderConfig.serialized))
			{	
				if (downloaderConfig.fields.ContainsKey(typeString))
				{
					JSON typeData = downloaderConfig.ToJSON(typeString);
					if (typeData.fields.ContainsKey("value"))
					{
						maxDownloadsByType = typeData.ToInt("value", 0);
					}

					if (typeData.fields.ContainsKey("size"))
					{
						maxCacheSize = typeData.ToInt("size", 0);
					}
				}
			}

			m_maxDirectorySizeByType[type] = maxCacheSize;
			m_maxDownloadsByType[type] = maxDownloadsByType;
		}

		// Global defaults, overridden by config keys of the same names; -1 disables the reset
		// check in InitFileCache.
		m_maxTimeInCache = 864000;
		m_lastTSResetCache = -1;
		m_maxDownloadsWithoutCache = 5;
		if (!string.IsNullOrEmpty(downloaderConfig.serialized))
		{
			if (downloaderConfig.fields.ContainsKey("maxTimeInCache"))
			{
				m_maxTimeInCache = System.Convert.ToInt64(downloaderConfig.ToString("maxTimeInCache", string.Empty));
			}
			if (downloaderConfig.fields.ContainsKey("maxDownloadsWithoutCache"))
			{
				m_maxDownloadsWithoutCache = downloaderConfig.ToInt("maxDownloadsWithoutCache", 0);
			}
			if (downloaderConfig.fields.ContainsKey("lastTSResetCache"))
			{
				m_lastTSResetCache = downloaderConfig.ToInt("lastTSResetCache", 0);
			}
		}
	}

	/// <summary>
	/// Counts only network downloads in flight, not queued requests.
	/// </summary>
	private bool HaveDownloads()
	{
		bool hasDownloads = false;

		for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; type++)
		{
			if (m_currentDownloads[type].Count > 0)
			{
				hasDownloads = true;
			}
		}

		return hasDownloads;
	}

	private bool HaveDownloadsByType(TypeResource type)
	{
		return m_remainDownloads[type].Count > 0;
	}

	private bool CanDownloadByType(TypeResource type)
	{
		return m_currentDownloads[type].Count < m_maxDownloadsByType[type];
	}

	private TypeResource GetTypeFromURL(string url)
	{
		FileDownloaded fileDownloaded = null;
		m_filesDownloaded.TryGetValue(url, out fileDownloaded);
		return fileDownloaded != null ? fileDownloaded.typeResource : TypeResource.NOT_VALID;
	}
	#endregion

	#region Cache methods
	/// <summary>
	/// Version is the previous one plus one when IsFileDownloaded is already true, else 0. Both
	/// timestamps are now, but a '?' suffix replaces the mark, so "x.mp4?42" gets mark 42. Videos
	/// write the index at once; other types when the unsaved count passes
	/// m_maxDownloadsWithoutCache or no network download remains.
	/// </summary>
	private void AddFileToCache(DownloadableObject download)
	{
		int version = 0;
		if (IsFileDownloaded(download.Url))
		{
			version = m_filesDownloaded[download.Url].version + 1;
		}

		FileDownloaded file = new FileDownloaded();
		file.url = download.Url;
		file.etag = download.ETAG;
		file.fileName = download.FileName;
		file.typeResource = download.Type;
		file.version = version;
		file.timestampCreated = ExtendedMethods.DateToTimeStamp(DateTime.Now);
		file.timestampMark = ExtendedMethods.DateToTimeStamp(DateTime.Now);

		string[] urlParameters = download.Url.Split(new char[] { '?' });
		if (urlParameters.Length > 1)
		{
			file.timestampMark = long.Parse(urlParameters[1]);
		}

		if (!IsFileDownloaded(file.url))
		{
			m_filesDownloaded.Add(file.url, file);
		}
		else
		{
			m_filesDownloaded[file.url] = file;
		}

		bool needsUpdate = download.Type == TypeResource.VIDEO;
		if (!needsUpdate)
		{
			m_downloadsWithoutCache++;
			needsUpdate = m_downloadsWithoutCache > m_maxDownloadsWithoutCache || !HaveDownloads();
		}

		if (needsUpdate)
		{
			UpdateFileCache();
		}
	}

	private string GetIndexPathName()
	{
		return Path.Combine(GetDownloadsDirPath(), "index");
	}

	private void InitFilesTypeIndex()
	{
		m_filesIndexByType = new Dictionary<TypeResource, List<string>>();
		for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; ++type)
		{
			m_filesIndexByType[type] = new List<string>();
		}
	}

	private void ClearIndex()
	{
		for (TypeResource type = TypeResource.IMAGE; type < TypeResource.RESOURCES_TYPES; ++type)
		{
			m_filesIndexByType[type].Clear();
		}
	}

	/// <summary>
	/// A config lastTSResetCache newer than the stored PlayerPrefs value wipes the folder and
	/// stores now, so each new value clears the cache once; with the "0" default, any positive
	/// value triggers the first wipe. Index entries then become records, per-type list entries and
	/// remembered paths.
	/// </summary>
	private void InitFileCache()
	{
		JSON dataJSON = new JSON();

		InitFilesTypeIndex();

		m_allFilesDownloaded = new List<string>();
		m_downloadsWithoutCache = 0;
		if (m_lastTSResetCache != -1)
		{
			long lastResetCache = long.Parse(PlayerPrefs.GetString("LAST_RESET_CACHE", "0"));

			if (lastResetCache < m_lastTSResetCache)
			{
				PlayerPrefs.SetString("LAST_RESET_CACHE", ExtendedMethods.DateToTimeStamp(DateTime.Now).ToString());
				RemoveAllFiles();
			}
		}

		if (File.Exists(GetIndexPathName()))
		{
			dataJSON.serialized = File.ReadAllText(GetIndexPathName());
			Dictionary<string, object> allFiles = dataJSON.fields;
			foreach (KeyValuePair<string, object> pair in allFiles)
			{
				FileDownloaded newDownload = new FileDownloaded();
				newDownload.ReadFromJSON(dataJSON.ToJSON(pair.Key));
				m_filesDownloaded.Add(pair.Key, newDownload);
				m_filesIndexByType[newDownload.typeResource].Add(newDownload.url);
				// Must follow the Add above, since GetFilePath returns empty for a URL without a
				// record.
				m_allFilesDownloaded.Add(GetFilePath(newDownload.url, false));
			}
		}
	}

	/// <summary>
	/// Rewrites the whole index from m_filesDownloaded, rebuilding the per-type lists and resetting
	/// the unsaved-download count.
	/// </summary>
	private void UpdateFileCache()
	{
		m_downloadsWithoutCache = 0;

		JSON dataJSON = new JSON();

		ClearIndex();
		foreach (KeyValuePair<string, FileDownloaded> pair in m_filesDownloaded)
		{
			dataJSON.fields.Add(pair.Key, pair.Value.SaveToJSON());
			m_filesIndexByType[pair.Value.typeResource].Add(pair.Key);
		}

		File.WriteAllText(GetIndexPathName(), dataJSON.serialized);
	}
	#endregion

	#region Class FileDownloaded
	/// <summary>
	/// One cache entry: timestampCreated orders eviction, while timestampMark is matched against
	/// '?' marks or aged against m_maxTimeInCache.
	/// </summary>
	private class FileDownloaded
	{
		public string url;
		public string fileName;
		public string etag;
		public long timestampCreated;
		public long timestampMark;
		public int version;
		public TypeResource typeResource;

		/// <summary>
		/// Enum.Parse accepts the stored integer as text; an entry without timestampCreated takes
		/// timestampMark as its creation time.
		/// </summary>
		public void ReadFromJSON(JSON data)
		{
			etag = data.ToString("etag", string.Empty);
			url = data.ToString("url", string.Empty);
			fileName = data.ToString("fileName", string.Empty);
			typeResource = (TypeResource) (int) Enum.Parse(typeof(TypeResource), data.ToString("type", string.Empty));
			version = data.ToInt("version", 0);
			timestampMark = long.Parse(data.ToString("timestampMark", string.Empty));

			timestampCreated = timestampMark;
			if (data.fields.ContainsKey("timestampCreated"))
			{
				timestampCreated = long.Parse(data.ToString("timestampCreated", string.Empty));
			}
		}

		/// <summary>
		/// Timestamps are stored as strings to round-trip through long.Parse in ReadFromJSON.
		/// </summary>
		public JSON SaveToJSON()
		{
			JSON keyData = new JSON();
			keyData.fields.Add("url", url);
			keyData.fields.Add("fileName", fileName);
			keyData.fields.Add("etag", etag);
			keyData.fields.Add("type", (int) typeResource);
			keyData.fields.Add("version", version);
			keyData.fields.Add("timestampMark", timestampMark.ToString());
			keyData.fields.Add("timestampCreated", timestampCreated.ToString());
			return keyData;
		}
	}
	#endregion
}
