// Stand-in for UnityEngine.WWW and WWWForm: real HTTP (or file://) requests whose completion the frame loop notices.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Url;
		HttpResult m_Result;
		bool m_Done;
		AssetBundle m_Bundle;
		readonly CancellationTokenSource m_Abort = new CancellationTokenSource();

		public WWW(string url) : this(url, null, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }
		WWW(string url, byte[] postData, Dictionary<string, string> headers, object unused)
		{
			m_Url = url;
			string contentType = null;
			if (postData != null && (headers == null || !headers.ContainsKey("Content-Type"))) contentType = "application/x-www-form-urlencoded";
			Http.Send(url, postData != null ? "POST" : "GET", postData, contentType, headers, 0, m_Abort.Token, r => { m_Result = r; m_Done = true; });
		}

		/// <summary>
		/// The version and crc arguments are ignored in this stub: each call makes a plain new
		/// request. In Unity, this method reuses a cached download with that version and checks the
		/// crc.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		public override bool keepWaiting { get { return !m_Done; } }
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress in this stub is only 0 until the request completes and 1 after, unlike Unity,
		/// which reports fractional progress as bytes arrive.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public string url { get { return m_Url; } }
		public string error
		{
			get
			{
				if (!m_Done) return null;
				return m_Result.error;
			}
		}
		public byte[] bytes { get { return m_Done ? m_Result.data : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return m_Done ? Resources.DecodeText(m_Result.data) : ""; } }
		public Dictionary<string, string> responseHeaders
		{
			get { return m_Done ? new Dictionary<string, string>(m_Result.headers, StringComparer.OrdinalIgnoreCase) : new Dictionary<string, string>(); }
		}
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		// The stand-in decodes no audio: a clip named after the URL, one second long.
		public AudioClip audioClip { get { AudioClip c = AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(m_Url), 44100, 1, 44100, false); return c; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done || m_Result.error != null) return null;
				if (m_Bundle == null) m_Bundle = AssetBundle.LoadFromMemory(m_Result.data);
				return m_Bundle;
			}
		}
		public void Dispose() { if (!m_Done) m_Abort.Cancel(); }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : Uri.UnescapeDataString(s.Replace("+", " ")); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		/// <summary>
		/// Binary data goes in this stub as a base64 text field in the url-encoded body, and the
		/// file name and MIME type are dropped; Unity sends binary data as multipart/form-data.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0])); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>(m_Headers);
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
