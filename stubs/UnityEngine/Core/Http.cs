// Stand-in for the HTTP side of the engine: the shared client under WWW and UnityWebRequest (real requests, loopback only unless Engine.AllowRemoteHosts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Holds the result of a request that runs on a worker task through one shared HttpClient, or
	/// that reads a file URL from disk. The result is handed to the engine, which runs the done
	/// callback on the main thread.
	/// </summary>
	internal sealed class HttpResult
	{
		public long code;
		public byte[] data = new byte[0];
		public string error;
		public bool networkError;
		public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}

	internal static class Http
	{
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		/// Starts a request; `done` runs on the main thread (next frame) with the result.
		internal static void Send(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers, int timeoutSeconds, CancellationToken abort, Action<HttpResult> done)
		{
			int launch = Engine.BeginIo();
			Task.Run(async () =>
			{
				HttpResult r = new HttpResult();
				try { await Run(url, method, body, contentType, headers, timeoutSeconds, abort, r); }
				catch (Exception e) { r.networkError = true; r.error = e is OperationCanceledException ? (abort.IsCancellationRequested ? "Request aborted" : "Request timeout") : "Cannot connect to destination host"; r.code = 0; }
				Engine.EndIo(launch, () => done(r));
			});
		}

		static async Task Run(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers, int timeoutSeconds, CancellationToken abort, HttpResult r)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { r.networkError = true; r.error = "Malformed URL"; return; }
			if (uri.IsFile)
			{
				string path = uri.LocalPath;
				if (File.Exists(path)) { r.data = await File.ReadAllBytesAsync(path); r.code = 0; }
				else { r.networkError = true; r.error = "Couldn't open file " + path; }
				return;
			}
			// Hosts other than loopback are refused here unless Engine.AllowRemoteHosts is set,
			// whereas Unity contacts any host.
			if (!Engine.AllowRemoteHosts && !uri.IsLoopback) { r.networkError = true; r.error = "Cannot resolve destination host"; return; }
			using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), uri))
			{
				if (body != null)
				{
					req.Content = new ByteArrayContent(body);
					if (!string.IsNullOrEmpty(contentType)) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							if (req.Content != null) { req.Content.Headers.Remove("Content-Type"); req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value); }
							continue;
						}
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(abort))
				{
					if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
					using (HttpResponseMessage resp = await s_Client.SendAsync(req, cts.Token))
					{
						r.code = (long)resp.StatusCode;
						r.data = await resp.Content.ReadAsByteArrayAsync(cts.Token);
						r.headers["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
						if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
					}
				}
			}
		}
	}
}
