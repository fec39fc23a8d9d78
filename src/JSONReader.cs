/*
 * Base for readers that keep one JSON document, cached on disk and refreshed from the server.
 * Construction loads and parses the cached file if it exists. DownloadFile fetches the subclass's
 * URL and, on success, saves the response over the cache. It reparses only when forced or when no
 * cached file was loaded; otherwise the new data is first used by the next reader constructed.
 */
using System;
using System.IO;

public abstract class JSONReader
{
	protected JSON m_jsonFile;
	private bool m_localFileLoaded;
	private bool m_forceParse;
	private object fileLock = new object();

	public JSONReader()
	{
		// Runs the subclass's GetJSONSavePath and Parse before the subclass constructor body, so
		// those overrides must not rely on anything that body sets.
		this.LoadFromResources();
	}
	public void DownloadFile(onResultRequest cb, bool forceParse = false)
	{
		m_forceParse = forceParse;
		new RalrezoRequest(RalrezoAPI.getInstance(), GetJSONPath(), null, cb, new onResultDelegate(this.SuccessDownloadResource), new onResultDelegate(this.FailDownloadResource), "GET", 3, null, true);
	}

	public bool IsEmpty()
	{
		return m_jsonFile == null || m_jsonFile.fields.Count == 0;
	}

	protected abstract void Parse();
	protected abstract string GetJSONPath();
	protected abstract string GetJSONSavePath();

	private void LoadFromResources()
	{
		var path = GetJSONSavePath();
		if (File.Exists(path))
		{
			var json = File.ReadAllText(path);
			if (!string.IsNullOrEmpty(json))
			{
				m_jsonFile = new JSON();
				m_jsonFile.serialized = json;
				Parse();
				m_localFileLoaded = true;
			}
		}
	}
	private void SuccessDownloadResource(string jsonData, onResultRequest callback)
	{
        try {
		    SaveJSON(jsonData);
		    // Only reload if forced or if we haven't loaded a local file
		    if (m_forceParse || !m_localFileLoaded)
		    {
			    m_jsonFile = new JSON();
			    m_jsonFile.serialized = jsonData;
			    Parse();
		    }
		} catch (System.Exception) {
			// A failure while saving or parsing is reported as false through the callback instead
			// of being thrown.
			DebugSystem.LogError("JSONReader_Exception", "JSONReader::SuccessDownloadResource: There was an exception parsing the source");
			callback(false, string.Empty, null);
			return;
		}
		
		// Reports success only when saving and parsing completed.
		callback(true, string.Empty, null);
	}

	private void FailDownloadResource(string value, onResultRequest callback)
	{

		callback(false, string.Empty, null);
	}

	private void SaveJSON(string jsonData)
	{
        lock (fileLock)
		{
		    var savePath = GetJSONSavePath();
		    var fileName = Path.GetDirectoryName(savePath);
		    if (!Directory.Exists(fileName)) 
		    {
				Directory.CreateDirectory(fileName);
		    }
		    File.WriteAllText(savePath, jsonData);
	    }
	}


}
