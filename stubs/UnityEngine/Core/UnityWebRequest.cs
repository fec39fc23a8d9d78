// Stand-in for UnityEngine.Networking (UnityWebRequest, download and upload handlers): real HTTP, completion noticed by the frame loop.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public bool isDone { get; internal set; }
		public byte[] data { get { return m_Data; } }
		public string text { get { return m_Data == null ? null : Resources.DecodeText(m_Data); } }
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) { return www.downloadHandler == null ? null : www.downloadHandler.text; }
	}
	public sealed class DownloadHandlerFile : DownloadHandler
	{
		readonly string m_Path;
		public DownloadHandlerFile(string path) { m_Path = path; }
		public bool removeFileOnAbort { get; set; }
		internal void WriteOut() { if (m_Data != null) { System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(m_Path)); System.IO.File.WriteAllBytes(m_Path, m_Data); } }
	}
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		public DownloadHandlerAssetBundle(string url, uint crc) { }
		public DownloadHandlerAssetBundle(string url, uint version, uint crc) { }
		public AssetBundle assetBundle { get { return m_Data == null ? null : AssetBundle.LoadFromMemory(m_Data); } }
		public static AssetBundle GetContent(UnityWebRequest www) { DownloadHandlerAssetBundle h = www.downloadHandler as DownloadHandlerAssetBundle; return h == null ? null : h.assetBundle; }
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}
	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
		public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

		readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		HttpResult m_Result;
		UnityWebRequestAsyncOperation m_Op;
		readonly CancellationTokenSource m_Abort = new CancellationTokenSource();

		public UnityWebRequest() : this(null, kHttpVerbGET) { }
		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
		public UnityWebRequest(Uri uri) : this(uri.ToString(), kHttpVerbGET) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
		public string method { get; set; }
		public int timeout { get; set; }
		/// <summary>
		/// redirectLimit, chunkedTransfer and useHttpContinue are stored but not passed to
		/// Http.Send, so they change nothing here.
		/// </summary>
		public int redirectLimit { get; set; } = 32;
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public bool isDone { get { return m_Result != null; } }
		public long responseCode { get { return m_Result == null ? -1 : m_Result.code; } }
		public bool isNetworkError { get { return m_Result != null && m_Result.networkError; } }
		public bool isHttpError { get { return m_Result != null && !m_Result.networkError && m_Result.code >= 400; } }
		public string error { get { return m_Result == null ? null : m_Result.error; } }
		public Result result
		{
			get
			{
				if (m_Result == null) return Result.InProgress;
				if (m_Result.networkError) return Result.ConnectionError;
				if (m_Result.code >= 400) return Result.ProtocolError;
				return Result.Success;
			}
		}
		/// <summary>
		/// Only 0 before the response and 1 after it, with no partial values as in Unity;
		/// uploadProgress likewise.
		/// </summary>
		public float downloadProgress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public ulong downloadedBytes { get { return m_Result == null ? 0UL : (ulong)m_Result.data.LongLength; } }
		public ulong uploadedBytes { get { return uploadHandler == null || uploadHandler.data == null || !isDone ? 0UL : (ulong)uploadHandler.data.LongLength; } }

		public void SetRequestHeader(string name, string value) { m_RequestHeaders[name] = value; }
		public string GetRequestHeader(string name) { string v; return m_RequestHeaders.TryGetValue(name, out v) ? v : null; }
		public string GetResponseHeader(string name) { string v; return m_Result != null && m_Result.headers.TryGetValue(name, out v) ? v : null; }
		public Dictionary<string, string> GetResponseHeaders() { return m_Result == null ? null : new Dictionary<string, string>(m_Result.headers, StringComparer.OrdinalIgnoreCase); }

		public AsyncOperation Send() { return SendWebRequest(); }
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// A second send returns the first operation, where Unity throws
			// InvalidOperationException for a request already sent.
			if (m_Op != null) return m_Op;
			m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
			byte[] body = uploadHandler == null ? null : uploadHandler.data;
			string ct = uploadHandler == null ? null : uploadHandler.contentType;
			Http.Send(url, method ?? kHttpVerbGET, body, ct, m_RequestHeaders, timeout, m_Abort.Token, r =>
			{
				if (method == kHttpVerbHEAD) r.data = new byte[0];
				m_Result = r;
				if (downloadHandler != null)
				{
					downloadHandler.m_Data = r.data;
					downloadHandler.isDone = true;
					DownloadHandlerFile f = downloadHandler as DownloadHandlerFile;
					if (f != null && !r.networkError) f.WriteOut();
				}
				m_Op.Complete();
			});
			return m_Op;
		}
		public void Abort() { m_Abort.Cancel(); }
		/// <summary>
		/// Empty here, where Unity frees the request and, by the two disposeOnDispose flags, its
		/// handlers.
		/// </summary>
		public void Dispose() { }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" }); }
		public static UnityWebRequest Put(string uri, string bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")) { contentType = "application/octet-stream" }); }
		/// <summary>
		/// postData is sent as given with no escaping, where Unity escapes it before UTF-8
		/// encoding.
		/// </summary>
		public static UnityWebRequest Post(string uri, string postData)
		{
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWTranscoder(postData))) { contentType = "application/x-www-form-urlencoded" });
		}
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" });
		}
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			WWWForm f = new WWWForm();
			foreach (KeyValuePair<string, string> kv in formFields) f.AddField(kv.Key, kv.Value);
			return Post(uri, f);
		}
		static string WWWTranscoder(string s) { return s ?? ""; }
		public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, 0), null); }
		/// <summary>
		/// crc and version are ignored here, where Unity checks the bundle against the crc and uses
		/// the version for caching.
		/// </summary>
		public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return GetAssetBundle(uri); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return GetAssetBundle(uri); }

		public static string EscapeURL(string s) { return WWW.EscapeURL(s); }
		public static string UnEscapeURL(string s) { return WWW.UnEscapeURL(s); }
	}
}
