/*
 * Batches analytics events and posts them to the server, falling back to local log files when a
 * send is not possible. EnqueueEvent adds events to m_queue. Update runs each frame and either
 * writes the queue to disk while offline, or moves one batch into m_queueSending and sends it.
 * Events read back from the oldest log file take priority over new ones. EventSent frees the
 * single in-flight slot and, on failure, writes the in-flight and queued events back to disk.
 * Initialize must run before Update or StoreEvents, because it sets the log directory and file
 * name.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Belsadex.Bravetor.Analytics;

/// <summary>
/// Class to manage SEND and GET events from the server.
/// </summary>
public class RalrezoEventMgr
{
	/// <summary>
	/// JSON keys of each event record and of the outgoing batch.
	/// </summary>
	private static string EVENTS = "events";
	private static string NAME   = "name";
	private static string GAME   = "game";
	private static string TIMESTAMP = "timestamp";
	private static string SESSION = "session";
	private static string DATA = "data";
	private static string IDFA = "idfa";
	private static string IDFV = "idfv";
	private static string PLATFORM = "platform";
	private static string APPVERSION = "app_version";
	private static string LANGUAGEVERSION = "language_version";
	private static string CONFIGVERSION = "config_version";
	private static string EXPERIMENT = "experiment";
	private static string COHORT = "cohort";
	private static string CHILDID = "child_id";
	private static string USERID = "user_id";
	private static string CONTEXT = "context";
	private static string ANONYMOUSID = "anonymous_id";
	private static string POSITION = "position";
	
	private static string PATHFILE = "events";

	/// <summary>
	/// m_queue holds new events, m_oldEventsQueue holds events read back from disk, and
	/// m_queueSending holds the batch in flight, kept so a failed send can be written back.
	/// </summary>
	private static Queue<JSON> m_queue = new Queue<JSON>();
	private static Queue<JSON> m_queueSending = new Queue<JSON>();
	private static Queue<JSON> m_oldEventsQueue = new Queue<JSON>();

	/// <summary>
	/// Size in bytes after which StoreEvents starts a new log file by raising m_storeFileIdx.
	/// </summary>
	private static long m_totalSizeLog = 5000000;
	private static string m_localEventsLogPath;
	private static string m_localEventsLogFileName;
	private static JSON m_context = null;
	private static int m_position;
	private static int m_storeFileIdx;
	private static bool m_sendingEvents;

	private static float m_updateTimeAcum;
	/// <summary>
	/// These intervals are compared against the accumulated values passed to Update. RalrezoManager
	/// passes Time.deltaTime, so they act as seconds.
	/// </summary>
	private static int m_nextEventOpTime = 1;
	private static float m_checkInternetTimeAcum;
	private static int m_nextCheckInternetConnTime = 5;
	
	public static void Initialize(){
		m_updateTimeAcum = 0;
		m_checkInternetTimeAcum = 0;
		m_sendingEvents = false;
		m_position = 0;
		m_localEventsLogPath = AppController.GetPersistentDataPath()+"/"+PATHFILE;
		if(System.IO.Directory.Exists(m_localEventsLogPath) == false){
			System.IO.Directory.CreateDirectory(m_localEventsLogPath);
		}

		// The store index is taken from the last character of the last path listed. A path ending
		// in "2" resumes at index 2, while a non-digit keeps the previous value.
		string[] files = System.IO.Directory.GetFiles(m_localEventsLogPath);
		if(files.Length > 0)
		{
			string file = files[files.Length-1];
			try{
				m_storeFileIdx = Int32.Parse(file[file.Length-1]+"");
			}catch(FormatException){
			}
		}

		m_localEventsLogFileName = "RalrezoEventsLog_";
	}

	public static void Update(float a_msecs){
		m_updateTimeAcum += a_msecs;
		m_checkInternetTimeAcum += a_msecs;
		// At most one send is in flight; later ticks wait until EventSent clears m_sendingEvents.
		// While m_queue is empty nothing happens, not even sending old files.
		if(!m_sendingEvents && m_queue.Count > 0 && m_updateTimeAcum >= m_nextEventOpTime)
		{
			m_updateTimeAcum = 0;

			// When offline and less than five units have passed since the last attempt, the queue
			// is written to disk instead. After five, a send is tried regardless of the reported
			// status.
			if(!NetworkMgr.GetInstance().HasInternetConnection() && m_checkInternetTimeAcum < m_nextCheckInternetConnTime){
				StoreEvents();
				return;
			}
			
			m_checkInternetTimeAcum = 0;
			// Loads the oldest file into m_oldEventsQueue. GetEventsJSON then sends those events
			// instead of the new queue, which waits for a later tick.
			if(HasOldEventsToSend()){ 
				EnqueueFile();
			}
			JSON json = GetEventsJSON();
			m_sendingEvents = true;
			SendEvent(json.serialized,new onResultRequest(EventSent));
		}
	}


	public static void ForceSave()
	{

		StoreEvents();

	}

	public static void SendEvent(string json,onResultRequest callBack,int numRetries = 3)
	{
		RalrezoAPI.getInstance().SendEvent(json, callBack, numRetries);
	}


	/// <summary>
	/// Builds one event record. DATA holds the parameters wrapped under a "data" key and serialized
	/// to a string, and CONTEXT holds the cached device context, also serialized.
	/// </summary>
	public static JSON CreateEventJSON(string name,Dictionary<string, object> parameters, bool incPosition){

		JSON dataMetadataJSON = new JSON();
		dataMetadataJSON[DATA] = parameters;

		JSON eventJSON = new JSON();
		User user = RalrezoManager.GetInstance().user;
		eventJSON[NAME] = name;
		eventJSON[GAME] = ContextAPI.game;
		eventJSON[TIMESTAMP] = ExtendedMethods.GetUnixTimestamp(ExtendedMethods.TimeMeasure.Second, true);
		eventJSON[DATA] = dataMetadataJSON.serialized;
		eventJSON[IDFA] = ContextAPI.idfa;
		eventJSON[IDFV] = ContextAPI.idfv;
		eventJSON[PLATFORM] = Belsadex.Bravetor.Analytics.Utils.GetPlatform();
		eventJSON[APPVERSION] = ContextAPI.versionCode;
		eventJSON[LANGUAGEVERSION] = Localization.version;
		eventJSON[CONFIGVERSION] = ConfigJSONReader.Version;
		eventJSON[EXPERIMENT] = user.ExperimentID;
		eventJSON[COHORT] = user.cohort;
		eventJSON[SESSION] = user.sessionID;
		// The record takes the current position and only then increments it. After
		// resetPositionEvent, two events with incPosition get 1 and 2.
		eventJSON[POSITION] = m_position;
		if (incPosition){
			m_position++;
		}

		// Anonymous users carry ANONYMOUSID instead of USERID.
		if(user.anonym){
			eventJSON[ANONYMOUSID] = user.anonymousID;
		}else{
			eventJSON[USERID] = user.id;
		}
		
		if(user.hasChildren()){
			eventJSON[CHILDID] = user.getCurrentChild().id;
		}

		eventJSON[CONTEXT] = GetContext().serialized;

		return eventJSON;
	}
	
	public static void EnqueueEvent(string name,Dictionary<string, object> parameters, bool incPosition){
		m_queue.Enqueue (CreateEventJSON(name,parameters,incPosition));
	}

	public static void EnqueueEvent(JSON json){
		m_queue.Enqueue (json);
	}

	public static void resetPositionEvent(){
		m_position = 1;
	}

	private static bool HasOldEventsToSend(){
		try{
			string[] files = System.IO.Directory.GetFiles(m_localEventsLogPath);
			if(files.Length > 0)
			{
				// Only the first listed file is checked; an empty file counts as nothing to send.
				FileInfo fi = new FileInfo(files[0]);			
				long fileSize = fi.Length;
				if(fileSize > 0){
					return true;
				}
			}
		}catch(IOException){
			return false;	
		}
		
		return false;
	}

	private static void EnqueueFile()
	{
		try{
			string[] files = System.IO.Directory.GetFiles(m_localEventsLogPath);
			if(files.Length > 0)
			{
				// Each line becomes one serialized event, matching the one-per-line format that
				// StoreEvents writes.
				string[] lines = System.IO.File.ReadAllLines(files[0]);
				foreach (string line in lines)
				{
					JSON json = new JSON();
					json.serialized = line;
					m_oldEventsQueue.Enqueue(json);
				}
				
				// The file is deleted once read; a failed send writes its events back.
				System.IO.File.Delete(files[0]);
			}

    	}catch(IOException){
			return;	
		}

	}
	
	/// <summary>
	/// On failure the in-flight events are written to disk with the queue, to be sent from the file
	/// later.
	/// </summary>
	private static void EventSent(bool result, string response, int[] errors){
		m_sendingEvents = false;
		if(!result){
			StoreEvents();
			return;
		}
		// On success the delivered batch is dropped.
		if(m_queueSending.Count > 0){
			m_queueSending.Clear();	
		}
	}

	
	private static void StoreEvents()
	{
		string jsonsToStore = string.Empty;
		string json;
		try{
			// In-flight events are written first, so a failed batch stays ahead of newer events in
			// the file.
			while(m_queueSending.Count > 0){
				json = m_queueSending.Dequeue().serialized;
				jsonsToStore += json + "\n";
			}

			while(m_queue.Count > 0){
					json = m_queue.Dequeue().serialized;
					jsonsToStore += json + "\n";
			}
		}catch(Exception e){
			DebugSystem.LogError("There was an error storing events in local file",e.Message);
		}

		// Rolls over to a new file once the current one exceeds m_totalSizeLog; the current batch
		// then goes into the new file.
		if(GetSize() > m_totalSizeLog){
			m_storeFileIdx++;
		}

		string path = GetLocalEventFilePath();

		if(File.Exists(path)){
			File.AppendAllText(path,jsonsToStore);
		}else{
			File.WriteAllText(path,jsonsToStore);
		}
		m_queue.Clear();

	}

	private static string GetLocalEventFilePath()
	{
		return m_localEventsLogPath+"/"+m_localEventsLogFileName+m_storeFileIdx;
	}
	
	private static long GetSize()
	{
		long fileSize = 0;
		try{
			string path = GetLocalEventFilePath();
			if(File.Exists(path)){
				FileInfo fi = new FileInfo(path);			
				fileSize = fi.Length;
			}
		}catch(IOException){
			return 0;	
		}
		return fileSize;
	}

	private static JSON GetEventsJSON()
	{
		JSON json = new JSON();

		if(m_oldEventsQueue.Count > 0){
			// One call sends either old events or new events, never both, and the sent items move
			// into m_queueSending.
			json[EVENTS] = m_oldEventsQueue.ToArray();
			while(m_oldEventsQueue.Count>0){
				m_queueSending.Enqueue(m_oldEventsQueue.Dequeue());
			}
		}else{
			json[EVENTS] = m_queue.ToArray();
			while(m_queue.Count>0){
			     m_queueSending.Enqueue(m_queue.Dequeue());
			}
		}

		return json;
	}

	#region context
	private static JSON GetContext()
	{
		// The context is built once and reused until ResetContext rebuilds it.
		if (m_context == null){
			m_context = GenerateEventContext();
		}
		
		return m_context;
	}
	
	public static void ResetContext()
	{
		m_context = GenerateEventContext();
	}

	private static JSON GenerateEventContext(){

		JSON context = new JSON();

		context["locale"] = Localization.appLocale;

		JSON app = new JSON();
		app["name"] = Config.StandaloneData.standalone.visibleAppName;
		app["version"] = ContextAPI.versionCode;
		app["build"] = ContextAPI.compilationNumber;

		JSON device = new JSON();
		device["id"] = ContextAPI.deviceID;
		device["model"] = ContextAPI.deviceModel;
		device["name"] = ContextAPI.deviceName;
		device["type"] = ContextAPI.deviceType.ToString();


		JSON os = new JSON();
		os["name"] = ContextAPI.os;
		os["version"] = ExtendedMethods.GetPlatformVersion();

		context["app"] = app;
		context["device"] = device;
		context["os"] = os;
		return context;
	}

	#endregion


}
