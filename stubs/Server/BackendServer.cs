// Stand-in for the app's back-end server (users, sessions, config, texts, events, receipts, downloads), on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace ServerStandIn
{
	public class BackendServer
	{
		// Error codes sent as {"mcode":[code]} (the app falls back to 998 when none is given).
		public const int MCODE_EMAIL_TAKEN = 1001;
		public const int MCODE_WRONG_PASSWORD = 1002;
		public const int MCODE_UNKNOWN_USER = 1003;
		public const int MCODE_NO_SESSION = 1004;
		public const int MCODE_BAD_REQUEST = 1005;
		public const int MCODE_RECEIPT_REJECTED = 601;
		public const int MCODE_NOT_FOUND = 404;

		public const string SESSION_COOKIE = "_standin_session";

		private HttpListener m_listener;
		private Thread m_thread;
		private readonly object m_lock = new object();
		private readonly List<Received> m_requests = new List<Received>();
		private readonly Dictionary<string, string> m_sessions = new Dictionary<string, string>();   // token -> user id
		private readonly Dictionary<string, byte[]> m_fileCache = new Dictionary<string, byte[]>();
		private int m_nextUserId = 100;
		private int m_nextChildId = 500;
		private string m_dataDir;
		private JsonObject m_bundles;

		public string Domain { get; private set; }
		public int Port { get; private set; }

		/// <summary>Users a test may read or add (lock on the list while the app runs).</summary>
		public List<ServerUser> Users { get; } = new List<ServerUser>();
		/// <summary>Each posted event, as its JSON.</summary>
		public List<string> Events { get; } = new List<string>();
		/// <summary>Each posted receipt body, as its JSON.</summary>
		public List<string> Receipts { get; } = new List<string>();
		/// <summary>Each support ticket body (create_ticket), as its JSON.</summary>
		public List<string> Tickets { get; } = new List<string>();
		/// <summary>Bodies of share_contacts and rate_rewards posts.</summary>
		public List<string> SharedContacts { get; } = new List<string>();
		public List<string> RateRewards { get; } = new List<string>();

		/// <summary>Version of the served content: bumping it changes every file's content and ETag, the "?N" mark of the
		/// file URLs in the config and the config's "version".</summary>
		public int ContentVersion { get; set; } = 1;
		/// <summary>The remote config as served ("$DOMAIN" becomes Domain, "$VERSION" ContentVersion, when served). A test may edit it.</summary>
		public JsonObject Config { get; set; }
		/// <summary>Texts by language code; an unknown code gets "en".</summary>
		public Dictionary<string, JsonObject> Languages { get; } = new Dictionary<string, JsonObject>();
		/// <summary>When true every request is answered 503 with no body (a server that is down).</summary>
		public bool Unavailable { get; set; }
		/// <summary>When false, POST /receipts refuses every receipt with mcode 601.</summary>
		public bool AcceptReceipts { get; set; } = true;
		/// <summary>When false, files are served without an ETag header.</summary>
		public bool SendETag { get; set; } = true;

		public List<Received> Requests
		{
			get { lock (m_lock) { return new List<Received>(m_requests); } }
		}

		public void BumpContentVersion()
		{
			lock (m_lock) { ContentVersion++; }
		}

		#region start / stop
		public static BackendServer Start()
		{
			return Start(null);
		}

		/// <summary>Starts on a free port of 127.0.0.1; dataDir holds config.json, languages/ and bundles.json.</summary>
		public static BackendServer Start(string dataDir)
		{
			BackendServer server = new BackendServer();
			server.m_dataDir = dataDir ?? FindDataDir();
			server.LoadData();
			for (int attempt = 0; ; attempt++)
			{
				int port = FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (attempt >= 10)
						throw;
					continue;
				}
				server.m_listener = listener;
				server.Port = port;
				server.Domain = "http://127.0.0.1:" + port;
				break;
			}
			server.m_thread = new Thread(server.Loop) { IsBackground = true, Name = "BackendServer" };
			server.m_thread.Start();
			return server;
		}

		public void Stop()
		{
			HttpListener listener = m_listener;
			m_listener = null;
			if (listener != null)
			{
				try { listener.Stop(); listener.Close(); } catch (Exception) { }
			}
		}

		private static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		private static string FindDataDir()
		{
			string baseDir = Path.GetDirectoryName(typeof(BackendServer).Assembly.Location);
			if (string.IsNullOrEmpty(baseDir))
				baseDir = AppContext.BaseDirectory;
			string candidate = Path.Combine(baseDir, "ServerData");
			if (Directory.Exists(candidate))
				return candidate;
			// Not copied (run from a plain compile): look for stubs/Server/Data up the tree.
			for (DirectoryInfo d = new DirectoryInfo(baseDir); d != null; d = d.Parent)
			{
				string c = Path.Combine(d.FullName, "stubs", "Server", "Data");
				if (Directory.Exists(c))
					return c;
			}
			return candidate;
		}

		private void LoadData()
		{
			string config = Path.Combine(m_dataDir, "config.json");
			Config = File.Exists(config) ? ParseObject(File.ReadAllText(config)) : new JsonObject();
			string langDir = Path.Combine(m_dataDir, "languages");
			if (Directory.Exists(langDir))
			{
				foreach (string file in Directory.GetFiles(langDir, "*.json"))
					Languages[Path.GetFileNameWithoutExtension(file)] = ParseObject(File.ReadAllText(file));
			}
			string bundles = Path.Combine(m_dataDir, "bundles.json");
			m_bundles = File.Exists(bundles) ? ParseObject(File.ReadAllText(bundles)) : new JsonObject();
		}

		private void Loop()
		{
			while (true)
			{
				HttpListener listener = m_listener;
				if (listener == null)
					return;
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}
		#endregion

		#region dispatch
		private class Reply
		{
			public int Status = 200;
			public string Json;
			public byte[] Bytes;
			public string ContentType = "application/json";
			public string ETag;
			public string SetCookie;
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest req = context.Request;
			HttpListenerResponse res = context.Response;
			try
			{
				string body = string.Empty;
				if (req.HasEntityBody)
				{
					using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
						body = reader.ReadToEnd();
				}
				Received received = new Received
				{
					Method = req.HttpMethod,
					Path = req.RawUrl,
					Body = body,
					Cookie = req.Headers["Cookie"] ?? string.Empty
				};
				lock (m_lock) { m_requests.Add(received); }

				Reply reply;
				if (Unavailable)
					reply = new Reply { Status = 503, Json = string.Empty };
				else
				{
					try { reply = Route(received); }
					catch (Exception e) { reply = new Reply { Status = 500, Json = "{\"error\":" + JsonSerializer.Serialize(e.Message) + "}" }; }
				}

				res.StatusCode = reply.Status;
				res.ContentType = reply.ContentType;
				if (reply.ETag != null && SendETag)
					res.Headers["ETag"] = "\"" + reply.ETag + "\"";
				if (reply.SetCookie != null)
					res.Headers.Add("Set-Cookie", reply.SetCookie);
				byte[] bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Json ?? string.Empty);
				res.ContentLength64 = bytes.Length;
				if (req.HttpMethod != "HEAD" && bytes.Length > 0)
					res.OutputStream.Write(bytes, 0, bytes.Length);
				res.OutputStream.Close();
			}
			catch (Exception)
			{
				try { res.Abort(); } catch (Exception) { }
			}
		}

		// Endpoints at the domain root; any other first segment is the API version (e.g. "v1").
		private static readonly string[] ROOT = { "whoami", "users", "share_contacts", "partners", "create_ticket", "files" };

		private Reply Route(Received r)
		{
			string path = r.Path;
			string query = string.Empty;
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				query = path.Substring(q + 1);
				path = path.Substring(0, q);
			}
			List<string> seg = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
			if (seg.Count > 0 && Array.IndexOf(ROOT, seg[0]) < 0 && seg.Count > 1)
				seg.RemoveAt(0);   // the API version segment
			if (seg.Count == 0)
				return Error(404, MCODE_NOT_FOUND);

			Dictionary<string, string> qs = ParseQuery(query);
			string m = r.Method;
			string s0 = seg[0];
			int n = seg.Count;

			if (s0 == "files")
				return ServeFile(seg, m);
			if (s0 == "whoami" && m == "GET")
				return Whoami(r);
			if (s0 == "configs" && m == "GET")
				return Ok(Expand(Config.ToJsonString()));
			if (s0 == "languages" && m == "GET" && n == 2)
				return Language(seg[1]);
			if (s0 == "events" && m == "POST")
				return PostEvents(r);
			if (s0 == "renovate_session" && m == "POST")
				return Renovate(r);
			if (s0 == "receipts" && m == "POST")
				return PostReceipt(r);
			if (s0 == "reports" && m == "GET" && n == 3)
				return Report(r, seg[1], seg[2]);
			if (s0 == "rate_rewards" && m == "POST")
				return Record(RateRewards, r);
			if (s0 == "share_contacts" && m == "POST")
				return Record(SharedContacts, r);
			if (s0 == "create_ticket" && m == "POST")
				return Ticket(r);
			if (s0 == "partners" && n == 3 && seg[1] == "galrotro")
				return Galrotro(r, seg[2]);
			if (s0 == "partners" && n == 3 && seg[1] == "stripe" && seg[2] == "cancel" && m == "POST")
				return StripeCancel(r);
			if (s0 == "users")
			{
				if (n == 1 && m == "POST") return SignUp(r);
				if (n == 1 && m == "GET") return EmailCheck(qs);
				if (n == 2 && seg[1] == "login" && m == "POST") return Login(r);
				if (n == 2 && seg[1] == "logout" && m == "DELETE") return Logout(r);
				if (n == 2 && seg[1] == "password" && m == "POST") return PasswordReset(r);
				if (n == 2 && m == "GET") return GetUser(r, seg[1]);
				if (n == 2 && m == "PUT") return UpdateUser(r, seg[1]);
				if (n == 3 && seg[2] == "children" && m == "POST") return AddChild(r, seg[1]);
			}
			return Error(404, MCODE_NOT_FOUND);
		}
		#endregion

		#region users and sessions
		private Reply Whoami(Received r)
		{
			ServerUser u = SessionUser(r);
			JsonObject o = new JsonObject { ["ip"] = "127.0.0.1", ["country"] = "US", ["logged"] = u != null };
			if (u != null)
				o["user_id"] = u.Id;
			return Ok(o.ToJsonString());
		}

		private Reply SignUp(Received r)
		{
			JsonObject body = ParseObject(r.Body);
			JsonObject ju = body["user"] as JsonObject;
			if (ju == null)
				return Error(400, MCODE_BAD_REQUEST);
			string email = Str(ju, "email");
			string fbToken = Str(body, "fb_auth_token");
			string anonymousId = Str(ju, "anonymous_id");
			ServerUser user;
			lock (Users)
			{
				if (!string.IsNullOrEmpty(email))
				{
					if (FindByEmail(email) != null)
						return Error(422, MCODE_EMAIL_TAKEN);
					user = NewUser();
					user.Email = email;
					user.Provider = "email";
				}
				else if (!string.IsNullOrEmpty(fbToken))
				{
					// Facebook sign-in: one user per token.
					user = Users.FirstOrDefault(x => x.Provider == "facebook" && x.Attribution.TryGetValue("fb_auth_token", out string t) && t == fbToken);
					if (user == null)
					{
						user = NewUser();
						user.Provider = "facebook";
						user.Attribution["fb_auth_token"] = fbToken;
					}
				}
				else
				{
					// Neither e-mail nor token: the anonymous user of this device.
					user = string.IsNullOrEmpty(anonymousId) ? null : Users.FirstOrDefault(x => x.Provider == "anonymous" && x.AnonymousId == anonymousId);
					if (user == null)
					{
						user = NewUser();
						user.Provider = "anonymous";
					}
				}
				user.Password = Str(ju, "password") ?? user.Password;
				user.FullName = Str(ju, "fullname") ?? user.FullName;
				if (!string.IsNullOrEmpty(anonymousId)) user.AnonymousId = anonymousId;
				user.Cohort = Str(ju, "cohort") ?? user.Cohort;
				user.Eid = Str(ju, "eid") ?? user.Eid;
				user.ReferralUserId = Str(ju, "referral_user_id") ?? user.ReferralUserId;
				foreach (string key in new[] { "tracker_token", "tracker_name", "network", "adgroup", "creative", "campaign" })
				{
					string v = Str(ju, key);
					if (v != null) user.Attribution[key] = v;
				}
				if (ju["idfas_attributes"] is JsonArray ids)
					foreach (JsonNode id in ids)
						AddIdfa(user, Str(id as JsonObject, "idfa"));
				if (ju["children_attributes"] is JsonArray kids)
					foreach (JsonNode k in kids)
						user.Children.Add(NewChild(k as JsonObject));
				user.SignInCount++;
			}
			return Session(user, 201);
		}

		private Reply Login(Received r)
		{
			JsonObject ju = ParseObject(r.Body)["user"] as JsonObject;
			if (ju == null)
				return Error(400, MCODE_BAD_REQUEST);
			ServerUser user;
			lock (Users)
			{
				user = FindByEmail(Str(ju, "email"));
				if (user == null)
					return Error(404, MCODE_UNKNOWN_USER);
				string password = Str(ju, "password") ?? string.Empty;
				string idfa = Str(ju, "idfa") ?? string.Empty;
				// The user's password, or (an e-mail-only login) this device's idfa.
				bool ok = (password.Length > 0 && password == user.Password)
					|| (password.Length == 0 && idfa.Length > 0 && user.Idfas.Contains(idfa));
				if (!ok)
					return Error(401, MCODE_WRONG_PASSWORD);
				AddIdfa(user, idfa);
				user.SignInCount++;
			}
			return Session(user, 200);
		}

		private Reply Renovate(Received r)
		{
			ServerUser user = SessionUser(r);
			if (user == null)
				return Error(401, MCODE_NO_SESSION);
			JsonObject ju = ParseObject(r.Body)["user"] as JsonObject;
			lock (Users)
			{
				if (ju != null) AddIdfa(user, Str(ju, "idfa"));
				user.SignInCount++;
			}
			return Session(user, 200);
		}

		private Reply Logout(Received r)
		{
			string token = SessionToken(r);
			lock (m_lock)
			{
				if (token == null || !m_sessions.Remove(token))
					return Error(401, MCODE_NO_SESSION);
			}
			Reply reply = Ok("{}");
			reply.SetCookie = SESSION_COOKIE + "=; path=/; expires=Thu, 01 Jan 1970 00:00:00 GMT";
			return reply;
		}

		private Reply EmailCheck(Dictionary<string, string> qs)
		{
			string email;
			qs.TryGetValue("email", out email);
			if (string.IsNullOrEmpty(email))
				return Error(400, MCODE_BAD_REQUEST);
			bool exists;
			lock (Users) exists = FindByEmail(email) != null;
			// The app hands the body to its caller on success: the answer is in it, not in the status.
			return Ok(new JsonObject { ["email"] = email, ["exists"] = exists }.ToJsonString());
		}

		private Reply PasswordReset(Received r)
		{
			JsonObject ju = ParseObject(r.Body)["user"] as JsonObject;
			lock (Users)
			{
				if (FindByEmail(Str(ju, "email")) == null)
					return Error(404, MCODE_UNKNOWN_USER);
			}
			return Ok("{}");
		}

		private Reply GetUser(Received r, string id)
		{
			ServerUser user = SessionUser(r);
			if (user == null)
				return Error(401, MCODE_NO_SESSION);
			if (user.Id != id)
				return Error(404, MCODE_UNKNOWN_USER);
			lock (Users)
				return Ok(new JsonObject { ["user"] = UserJson(user) }.ToJsonString());
		}

		private Reply UpdateUser(Received r, string id)
		{
			ServerUser user = SessionUser(r);
			if (user == null)
				return Error(401, MCODE_NO_SESSION);
			if (user.Id != id)
				return Error(404, MCODE_UNKNOWN_USER);
			JsonObject ju = ParseObject(r.Body)["user"] as JsonObject;
			if (ju == null)
				return Error(400, MCODE_BAD_REQUEST);
			lock (Users)
			{
				if (ju["tutorial_passed"] != null) user.TutorialPassed = Bool(ju["tutorial_passed"]);
				if (ju["app_state"] != null) user.AppState = (int)Num(ju["app_state"]);
				if (ju["change_app_state_date"] != null) user.ChangeAppStateDate = (long)Num(ju["change_app_state_date"]);
				user.Cohort = Str(ju, "cohort") ?? user.Cohort;
				return Ok(new JsonObject { ["user"] = UserJson(user) }.ToJsonString());
			}
		}

		private Reply AddChild(Received r, string id)
		{
			ServerUser user = SessionUser(r);
			if (user == null)
				return Error(401, MCODE_NO_SESSION);
			if (user.Id != id)
				return Error(404, MCODE_UNKNOWN_USER);
			JsonObject jc = ParseObject(r.Body)["child"] as JsonObject;
			if (jc == null)
				return Error(400, MCODE_BAD_REQUEST);
			lock (Users)
			{
				ServerChild child = NewChild(jc);
				user.Children.Add(child);
				return new Reply { Status = 201, Json = new JsonObject { ["child"] = ChildJson(child) }.ToJsonString() };
			}
		}

		private Reply Session(ServerUser user, int status)
		{
			string token = Guid.NewGuid().ToString("N");
			lock (m_lock) { m_sessions[token] = user.Id; }
			string json;
			lock (Users) { json = new JsonObject { ["info"] = UserJson(user) }.ToJsonString(); }
			return new Reply { Status = status, Json = json, SetCookie = SESSION_COOKIE + "=" + token + "; path=/" };
		}

		private string SessionToken(Received r)
		{
			foreach (string part in r.Cookie.Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith(SESSION_COOKIE + "="))
					return p.Substring(SESSION_COOKIE.Length + 1);
			}
			return null;
		}

		/// <summary>The user of the request's session cookie, or null.</summary>
		private ServerUser SessionUser(Received r)
		{
			string token = SessionToken(r);
			string id;
			lock (m_lock)
			{
				if (token == null || !m_sessions.TryGetValue(token, out id))
					return null;
			}
			return FindById(id);
		}

		public ServerUser FindById(string id)
		{
			lock (Users) return Users.FirstOrDefault(u => u.Id == id);
		}

		public ServerUser FindByEmail(string email)
		{
			if (string.IsNullOrEmpty(email))
				return null;
			lock (Users) return Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Adds a user (for a test's set-up); the id is given if empty.</summary>
		public ServerUser AddUser(string email, string password)
		{
			lock (Users)
			{
				ServerUser u = NewUser();
				u.Email = email ?? string.Empty;
				u.Password = password ?? string.Empty;
				return u;
			}
		}

		/// <summary>Adds a child to a user (for a test's set-up).</summary>
		public ServerChild AddChild(ServerUser user, string name, int age, int level)
		{
			lock (Users)
			{
				ServerChild c = new ServerChild { Id = ++m_nextChildId, Name = name ?? string.Empty, Age = age, Level = level };
				user.Children.Add(c);
				return c;
			}
		}

		/// <summary>Opens a session for a user (for a test's set-up) and returns its cookie's value.</summary>
		public string OpenSession(ServerUser user)
		{
			string token = Guid.NewGuid().ToString("N");
			lock (m_lock) { m_sessions[token] = user.Id; }
			return token;
		}

		private ServerUser NewUser()
		{
			ServerUser u = new ServerUser { Id = (++m_nextUserId).ToString() };
			Users.Add(u);
			return u;
		}

		private ServerChild NewChild(JsonObject jc)
		{
			ServerChild c = new ServerChild { Id = ++m_nextChildId };
			c.Name = Str(jc, "name") ?? string.Empty;
			c.Age = (int)Num(jc?["age"]);
			c.Level = (int)Num(jc?["level"]);
			string g = Str(jc, "gender");
			c.Gender = (g == "male" || g == "female") ? g : "unknown";
			return c;
		}

		private static void AddIdfa(ServerUser user, string idfa)
		{
			if (!string.IsNullOrEmpty(idfa) && !user.Idfas.Contains(idfa))
				user.Idfas.Add(idfa);
		}

		private static long Unix(DateTime t)
		{
			return (long)(t.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		/// <summary>The user as the app reads it (User.ParseUserJSON). Dates are Unix seconds (the app reads them as int).</summary>
		private static JsonObject UserJson(ServerUser u)
		{
			bool active = u.Customer && (u.SubscriptionExpiration == null || u.SubscriptionExpiration > DateTime.UtcNow);
			JsonObject o = new JsonObject
			{
				["id"] = u.Id,
				["customer"] = active,
				["email"] = u.Email,
				["fullname"] = u.FullName,
				["created_at"] = u.CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ"),
				["created_at_ms"] = Unix(u.CreatedAt),
				["timestamp"] = Unix(DateTime.UtcNow),
				["signup_provider"] = u.Provider,
				["country"] = u.Country,
				["cohort"] = u.Cohort,
				["tutorial_passed"] = u.TutorialPassed,
				["sign_in_count"] = u.SignInCount,
				["app_state"] = u.AppState,
				["change_app_state_date"] = u.ChangeAppStateDate,
				["referral_user_id"] = u.ReferralUserId,
				["promotion_campaign"] = u.PromotionCampaign,
				["rewards"] = new JsonArray(u.Rewards.Select(w => JsonNode.Parse(w)).ToArray()),
				["trial_enjoyed"] = u.TrialEnjoyed,
				["subscription_platform"] = u.SubscriptionPlatform,
				["subscription_status"] = u.SubscriptionStatus,
				["subscription_product"] = u.SubscriptionProduct,
				["subscription_months"] = u.SubscriptionMonths,
				["subscription_price"] = u.SubscriptionPrice,
				["subscription_currency"] = u.SubscriptionCurrency,
				["subscription_expiration_date_ms"] = u.SubscriptionExpiration == null ? 0 : Unix(u.SubscriptionExpiration.Value),
				["subscription_original_date_ms"] = u.SubscriptionOriginalDate == null ? 0 : Unix(u.SubscriptionOriginalDate.Value),
			};
			if (!string.IsNullOrEmpty(u.Eid))
				o["eid"] = u.Eid;
			foreach (string key in new[] { "tracker_token", "tracker_name", "network", "adgroup", "creative", "campaign" })
				o[key] = u.Attribution.TryGetValue(key, out string v) ? v : string.Empty;
			JsonArray childs = new JsonArray();
			foreach (ServerChild c in u.Children)
				childs.Add(ChildJson(c));
			o["childs"] = childs;
			return o;
		}

		private static JsonObject ChildJson(ServerChild c)
		{
			JsonArray knowledge = new JsonArray();
			foreach (KeyValuePair<string, int> k in c.Knowledge)
				knowledge.Add(new JsonObject { ["topic_name"] = k.Key, ["level"] = k.Value });
			JsonArray recs = new JsonArray();
			foreach (string a in c.Recommendations)
				recs.Add(a);
			return new JsonObject
			{
				["id"] = c.Id, ["name"] = c.Name, ["age"] = c.Age, ["gender"] = c.Gender, ["level"] = c.Level,
				["knowledge"] = knowledge, ["activity_recommendations"] = recs
			};
		}
		#endregion

		#region events, receipts, partners
		private Reply PostEvents(Received r)
		{
			JsonObject body = ParseObject(r.Body);
			if (body["events"] is JsonArray events)
			{
				lock (Events)
					foreach (JsonNode e in events)
						Events.Add(e?.ToJsonString() ?? "null");
			}
			else if (body.Count > 0)
			{
				lock (Events) Events.Add(body.ToJsonString());
			}
			return Ok("{}");
		}

		/// <summary>
		/// A receipt from a store ({receipt:{user_id,...}}) or from Stripe ({stripe_id,email,product_id,subscription_id}).
		/// This is the only place that makes a user a subscriber; refused when AcceptReceipts is false.
		/// </summary>
		private Reply PostReceipt(Received r)
		{
			lock (Receipts) Receipts.Add(r.Body);
			if (!AcceptReceipts)
				return Error(422, MCODE_RECEIPT_REJECTED);
			JsonObject body = ParseObject(r.Body);
			JsonObject receipt = body["receipt"] as JsonObject;
			ServerUser user;
			string platform, product;
			int months = 1;
			double price = 0;
			string currency = string.Empty;
			if (receipt != null)
			{
				user = FindById(Str(receipt, "user_id"));
				platform = Str(receipt, "platform") ?? string.Empty;
				product = Str(receipt, "product_id") ?? string.Empty;
				months = Math.Max(1, (int)Num(receipt["months"]));
				double.TryParse((Str(receipt, "price") ?? "0").Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out price);
				currency = Str(receipt, "currency") ?? string.Empty;
				if (string.IsNullOrEmpty(Str(receipt, "token")))
					return Error(422, MCODE_RECEIPT_REJECTED);
			}
			else if (body["stripe_id"] != null)
			{
				user = SessionUser(r) ?? FindByEmail(Str(body, "email"));
				platform = "stripe";
				product = Str(body, "product_id") ?? string.Empty;
			}
			else
				return Error(400, MCODE_BAD_REQUEST);
			if (user == null)
				return Error(404, MCODE_UNKNOWN_USER);
			lock (Users)
			{
				user.Customer = true;
				user.SubscriptionPlatform = platform;
				user.SubscriptionStatus = "active";
				user.SubscriptionProduct = product;
				user.SubscriptionMonths = months;
				user.SubscriptionPrice = price;
				user.SubscriptionCurrency = currency;
				user.SubscriptionOriginalDate = user.SubscriptionOriginalDate ?? DateTime.UtcNow;
				user.SubscriptionExpiration = DateTime.UtcNow.AddMonths(months);
				return Ok(new JsonObject { ["user"] = UserJson(user) }.ToJsonString());
			}
		}

		private Reply StripeCancel(Received r)
		{
			ServerUser user = SessionUser(r);
			if (user == null)
				return Error(401, MCODE_NO_SESSION);
			lock (Users)
			{
				if (!user.Customer || user.SubscriptionPlatform != "stripe")
					return Error(422, MCODE_BAD_REQUEST);
				// at_period_end: the subscription stays until its expiry date.
				user.SubscriptionStatus = "canceled";
			}
			return Ok("{}");
		}

		/// <summary>Galrotro: "buy" answers the partner's payment page (here a page of this server); the payment never completes on its own.</summary>
		private Reply Galrotro(Received r, string action)
		{
			ServerUser user = SessionUser(r);
			if (user == null)
				return Error(401, MCODE_NO_SESSION);
			if (action == "buy" && r.Method == "POST")
			{
				JsonObject g = ParseObject(r.Body)["galrotro"] as JsonObject;
				string store = Str(g, "id_store") ?? string.Empty;
				return Ok(new JsonObject { ["url"] = Domain + "/partners/galrotro/page?id_store=" + Uri.EscapeDataString(store) }.ToJsonString());
			}
			if (action == "payment_status" && r.Method == "POST")
				return Ok(new JsonObject { ["status"] = user.Customer && user.SubscriptionPlatform == "galrotro" ? "paid" : "pending" }.ToJsonString());
			if (action == "page" && r.Method == "GET")
				return new Reply { ContentType = "text/html", Json = "<html><body>Galrotro payment page (stand-in)</body></html>" };
			return Error(404, MCODE_NOT_FOUND);
		}

		private Reply Ticket(Received r)
		{
			if (SessionUser(r) == null)
				return Error(401, MCODE_NO_SESSION);
			return Record(Tickets, r);
		}

		private Reply Report(Received r, string childId, string kind)
		{
			ServerUser user = SessionUser(r);
			if (user == null)
				return Error(401, MCODE_NO_SESSION);
			ServerChild child;
			lock (Users) child = user.Children.FirstOrDefault(c => c.Id.ToString() == childId);
			if (child == null || (kind != "weekly" && kind != "daily"))
				return Error(404, MCODE_NOT_FOUND);
			int days = kind == "weekly" ? 7 : 1;
			List<Play> plays = Plays(childId);
			JsonArray list = new JsonArray();
			for (int i = days - 1; i >= 0; i--)
			{
				DateTime date = DateTime.UtcNow.Date.AddDays(-i);
				// That day's activities, in the order first played, each with its seconds; the day's time is their sum.
				List<JsonNode> activities = plays.Where(p => p.Day == date).GroupBy(p => p.Activity)
					.Select(g => (JsonNode)new JsonObject { ["activity"] = g.Key, ["time_played"] = (int)Math.Round(g.Sum(p => p.Seconds)) }).ToList();
				list.Add(new JsonObject { ["date"] = date.ToString("yyyy-MM-dd"), ["time_played"] = activities.Sum(a => (int)a["time_played"]), ["activities"] = new JsonArray(activities.ToArray()) });
			}
			return Ok(new JsonObject { ["child_id"] = child.Id, ["type"] = kind, ["days"] = list, ["topics"] = new JsonArray() }.ToJsonString());
		}

		private class Play
		{
			public DateTime Day;
			public string Activity;
			public double Seconds;
		}

		/// <summary>
		/// A child's plays from the events received: each activity_exit, and each lesson_play (what the app posts when an
		/// activity ends), of that child_id; their data (a JSON text {"data":{...}}) holds the activity and its duration in seconds.
		/// </summary>
		private List<Play> Plays(string childId)
		{
			List<Play> plays = new List<Play>();
			lock (Events)
				foreach (string e in Events)
				{
					JsonObject ev = ParseObject(e);
					string name = Str(ev, "name");
					if ((name != "activity_exit" && name != "lesson_play") || Str(ev, "child_id") != childId)
						continue;
					JsonObject data = ev["data"] is JsonValue v && v.TryGetValue(out string text) ? ParseObject(text) : ev["data"] as JsonObject;
					data = data?["data"] as JsonObject ?? data;
					string activity = Str(data, "activity");
					if (string.IsNullOrEmpty(activity))
						continue;
					plays.Add(new Play { Day = DateTimeOffset.FromUnixTimeSeconds((long)Num(ev["timestamp"])).UtcDateTime.Date, Activity = activity, Seconds = Num(data["duration"]) });
				}
			return plays;
		}

		private Reply Record(List<string> list, Received r)
		{
			lock (list) list.Add(r.Body);
			return Ok("{}");
		}
		#endregion

		#region config, texts, files
		private Reply Language(string iso)
		{
			JsonObject texts;
			if (!Languages.TryGetValue(iso, out texts) && !Languages.TryGetValue("en", out texts))
				return Error(404, MCODE_NOT_FOUND);
			return Ok(Expand(texts.ToJsonString()));
		}

		private string Expand(string json)
		{
			return json.Replace("$DOMAIN", Domain).Replace("$VERSION", ContentVersion.ToString());
		}

		/// <summary>
		/// GET /files/&lt;type&gt;/&lt;name&gt;: a blank placeholder (a bundle: a zip of named entries).
		/// HEAD answers the ETag only. The ETag is the content's MD5, which the app checks.
		/// </summary>
		private Reply ServeFile(List<string> seg, string method)
		{
			if (method != "GET" && method != "HEAD")
				return Error(404, MCODE_NOT_FOUND);
			if (seg.Count < 3)
				return Error(404, MCODE_NOT_FOUND);
			string rel = string.Join("/", seg.Skip(1));
			byte[] bytes = FileBytes(seg[1], rel);
			string etag;
			using (MD5 md5 = MD5.Create())
				etag = BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", string.Empty).ToLower();
			string type = "application/octet-stream";
			if (seg[1] == "image") type = "image/png";
			else if (seg[1] == "sound") type = "audio/mpeg";
			else if (seg[1] == "video") type = "video/mp4";
			else if (seg[1] == "bundle") type = "application/zip";
			return new Reply { Bytes = bytes, ETag = etag, ContentType = type };
		}

		private byte[] FileBytes(string type, string rel)
		{
			int version = ContentVersion;
			string key = version + ":" + rel;
			lock (m_fileCache)
			{
				byte[] cached;
				if (m_fileCache.TryGetValue(key, out cached))
					return cached;
			}
			byte[] bytes = type == "bundle"
				? BundleBytes(Path.GetFileNameWithoutExtension(rel), version)
				: Encoding.UTF8.GetBytes("placeholder " + rel + " v" + version);
			lock (m_fileCache) m_fileCache[key] = bytes;
			return bytes;
		}

		private byte[] BundleBytes(string name, int version)
		{
			DateTimeOffset fixedTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					Action<string, string> add = (entryName, text) =>
					{
						ZipArchiveEntry e = zip.CreateEntry(entryName);
						e.LastWriteTime = fixedTime;
						using (StreamWriter w = new StreamWriter(e.Open(), new UTF8Encoding(false)))
							w.Write(text);
					};
					JsonObject def = m_bundles[name] as JsonObject;
					if (def == null)
						add(name, string.Empty);
					else
					{
						if (def["text"] is JsonObject texts)
							foreach (KeyValuePair<string, JsonNode> t in texts)
								add(t.Key, t.Value is JsonValue v && v.TryGetValue(out string s) ? s : Expand(t.Value?.ToJsonString() ?? string.Empty));
						if (def["blank"] is JsonArray blanks)
							foreach (JsonNode b in blanks)
								add(b.GetValue<string>(), string.Empty);
					}
					add("standin_version.txt", version.ToString());
				}
				return ms.ToArray();
			}
		}
		#endregion

		#region helpers
		private static Reply Ok(string json)
		{
			return new Reply { Status = 200, Json = json };
		}

		private static Reply Error(int status, int code)
		{
			return new Reply { Status = status, Json = "{\"mcode\":[" + code + "]}" };
		}

		private static JsonObject ParseObject(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return new JsonObject();
			try
			{
				return JsonNode.Parse(text, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }) as JsonObject ?? new JsonObject();
			}
			catch (JsonException)
			{
				return new JsonObject();
			}
		}

		/// <summary>A field as text (numbers and booleans too); null when absent.</summary>
		private static string Str(JsonObject o, string key)
		{
			JsonNode n = o?[key];
			if (n == null)
				return null;
			if (n is JsonValue v)
			{
				if (v.TryGetValue(out string s)) return s;
				return v.ToJsonString().Trim('"');
			}
			return n.ToJsonString();
		}

		private static double Num(JsonNode n)
		{
			if (n is JsonValue v)
			{
				if (v.TryGetValue(out double d)) return d;
				if (v.TryGetValue(out string s) && double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
				if (v.TryGetValue(out bool b)) return b ? 1 : 0;
			}
			return 0;
		}

		private static bool Bool(JsonNode n)
		{
			if (n is JsonValue v)
			{
				if (v.TryGetValue(out bool b)) return b;
				if (v.TryGetValue(out string s)) return s == "true" || s == "True" || s == "1";
				if (v.TryGetValue(out double d)) return d != 0;
			}
			return false;
		}

		private static Dictionary<string, string> ParseQuery(string query)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach (string pair in query.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
				string v = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				d[k] = v;
			}
			return d;
		}
		#endregion
	}
}
