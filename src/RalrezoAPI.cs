/*
 * Wraps a REST backend for accounts, children, events, receipts, reports and partner purchases
 * behind one shared instance that only getInstance or Initialize can create. Each public call
 * builds a JSON body from its arguments plus device and user context, then hands it to a
 * RalrezoRequest. The request gets the shared instance, the caller's callback, and one success and
 * one failure handler from this class. The handlers parse the response, replace the user held by
 * RalrezoManager (and its PlayerPrefs copy) after a login or refresh, and then invoke the callback
 * with a result flag, the raw text and an array of error codes. Session cookies are kept in
 * memory, mirrored to a file under the persistent data path and pushed to the native cookie store.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;
using Belsadex.Bravetor.Analytics;

/// <summary>
/// The constructor is private, so the only instance comes from Initialize, and every request below
/// passes that static instance rather than this.
/// </summary>
public class RalrezoAPI
{
    #region keysJson
    /// <summary>
    /// Field names written into request bodies and read from responses; changing a value changes
    /// what is sent on the wire, not just a local name.
    /// </summary>
    private const string USER = "user";
    private const string ANONYMOUSID = "anonymous_id";
    private const string EMAIL = "email";
    private const string PASSWORD = "password";
    private const string SUBSCRIPTIONID = "subscription_id";
    private const string OS = "os";
    private const string DEVICE = "device";
    private const string PLATFORM = "platform";
    private const string GAME = "game";
    private const string IDFA = "idfa";
    private const string IDFV = "idfv";
    private const string FULLNAME = "fullname";
    /// <summary>
    /// The constant is named VERSION but the key sent is last_app_version.
    /// </summary>
    private const string VERSION = "last_app_version";
    /// <summary>
    /// Sent exactly as written, in camelCase unlike the snake_case keys around it.
    /// </summary>
    private const string LANGUAGE = "languageDevice";
    private const string APPSTORE = "appstore";
    private const string TRACKERTOKEN = "tracker_token";
    private const string TRACKERNAME = "tracker_name";
    private const string NETWORK = "network";
    private const string ADGROUP = "adgroup";
    private const string CREATIVE = "creative";
    private const string CAMPAIGN = "campaign";
    private const string REFERRAL_USER_ID = "referral_user_id";
    private const string EID = "eid";
    private const string STICKY = "sticky";
    private const string EXPERIMENT = "experiment";
    private const string CURRENCY = "currency";
    private const string PRICE = "price";
    private const string MONTHS = "months";
    private const string TOKEN = "token";
    private const string ORDERID = "order_id";
    private const string PRODUCTID = "product_id";
    private const string CHILD = "child";
    private const string NAME = "name";
    private const string AGE = "age";
    private const string GENDER = "gender";
    private const string LEVEL = "level";
    private const string FBTOKEN = "fb_auth_token";
    private const string SOURCE = "subscription_source";
    private const string FEATURE = "subscription_feature";
    private const string USERID = "user_id";
    private const string RECEIPT = "receipt";
    private const string DATA = "data";
    private const string COHORT = "cohort";
    private const string ONESIGNAL_ID = "onesignal_id";
    private const string CHILD_NESTED_ATTR = "children_attributes";
    private const string IDFA_NESTED_ATTR = "idfas_attributes";
    private const string TUTORIAL_PASSED = "tutorial_passed";
    private const string APP_STATE = "app_state";
    private const string CHANGE_APP_STATE_DATE = "change_app_state_date";
    private const string ID = "id";
    private const string STRIPEID = "stripe_id";
    private const string APPCODE = "app_code";
    private const string AT_PERIOD_END = "at_period_end";

    #endregion
    #region URLs
    private const int _Timeout = 5000;		 //5 segundos
    
    /// <summary>
    /// Static fields initialise in textual order, so this must stay above every URL built from it,
    /// or those would see null. Whoami, user info, share contacts, the galrotro and stripe partner
    /// calls and create_ticket use the bare domain without this version segment.
    /// </summary>
    public static string MONKIAPIDOMAIN = Config.RalrezoApiDomain + "/" + Config.APIVERSION;
    private static string URL_SIGNUP = MONKIAPIDOMAIN + "/users";
    private static string URL_LOGIN = MONKIAPIDOMAIN + "/users/login";
    private static string URL_LOGOUT = MONKIAPIDOMAIN + "/users/logout";
    public static string URL_EVENTS = MONKIAPIDOMAIN + "/events";
    /// <summary>
    /// The literal ID is a placeholder that CreateChild swaps for the user id, e.g. id 42 gives
    /// .../users/42/children.
    /// </summary>
    private static string URL_CHILDREN = MONKIAPIDOMAIN + "/users/ID/children";
    /// <summary>
    /// EmailExist appends the address as given directly after the equals sign.
    /// </summary>
    private static string URL_CHECK_EMAIL = MONKIAPIDOMAIN + "/users?email=";
    private static string URL_RENOVATE_SESSION = MONKIAPIDOMAIN + "/renovate_session";
    private static string URL_RESET_PASSWORD = MONKIAPIDOMAIN + "/users/password";
    private static string URL_RECEIPT_SEND = MONKIAPIDOMAIN + "/receipts";
    /// <summary>
    /// {0} is filled with the child id through string.Format in GetWeeklyReportData; the daily URL
    /// below works the same way.
    /// </summary>
    private static string URL_REPORTS_WEEKLY = MONKIAPIDOMAIN + "/reports/{0}/weekly";
    private static string URL_REPORTS_DAILY = MONKIAPIDOMAIN + "/reports/{0}/daily";
    /// <summary>
    /// #ID# is replaced by the current user id in UpdateTutorialPassed and ChangeAppState.
    /// </summary>
    private static string URL_UPDATE_USER = MONKIAPIDOMAIN + "/users/#ID#";
    public static string URL_WHOAMI = Config.RalrezoApiDomain + "/whoami";
    /// <summary>
    /// {0} is the current user id and {1} the game, filled in by GetCurrentUser.
    /// </summary>
    private static string URL_USERINFO = Config.RalrezoApiDomain + "/users/{0}?user[game]={1}";
    private static string URL_SHARE_CONTACTS = Config.RalrezoApiDomain + "/share_contacts";
    private static string URL_GALROTRO_BUY = Config.RalrezoApiDomain + "/partners/galrotro/buy";
    private static string URL_GALROTRO_BUY_STATUS = Config.RalrezoApiDomain + "/partners/galrotro/payment_status";
    private static string URL_CREATE_TICKET = Config.RalrezoApiDomain + "/create_ticket";
    private static string URL_RATE_REWARDS = MONKIAPIDOMAIN + "/rate_rewards";
    private static string URL_CANCEL_STRIPE = Config.RalrezoApiDomain + "/partners/stripe/cancel";

    /// <summary>
    /// These arrays are built from the URL fields above and must stay below them. They are matched
    /// by exact string through the ShouldIgnore helpers, so a URL with a query string or filled
    /// placeholder does not match.
    /// </summary>
    public static readonly string[] IGNORE_RECEIVED_COOKIE_URLS = new[] { URL_EVENTS, URL_WHOAMI };
    public static readonly string[] IGNORE_SEND_COOKIE_URLS = new[] { URL_SIGNUP, URL_LOGIN, URL_RESET_PASSWORD };

    public static string[] validDomains = { "amazonaws.com", "belsadex.com" };

    #endregion

    /// <summary>
    /// Static but set by the constructor, so it is rewritten each time Initialize builds a new
    /// instance.
    /// </summary>
    private static string cookiePath;
    /// <summary>
    /// Null until restoreCookies or the COOKIES setter runs; deleteCookie (when the file exists)
    /// and failRenovate set it back to null.
    /// </summary>
    private System.Net.CookieCollection m_cookies;

    public static RalrezoIAP m_ralrezoIAP = null;

    private static RalrezoAPI m_api = null;

    /// <summary>
    /// Sets the cookie file path and installs the process-wide certificate callback before any
    /// request is made through this instance.
    /// </summary>
    private RalrezoAPI()
    {
        cookiePath = AppController.GetPersistentDataPath() + "/cookie";
        InitCertificateValidation();
    }

    /// <summary>
    /// Builds the instance on first use; later calls return the same object until Initialize is
    /// called again.
    /// </summary>
    public static RalrezoAPI getInstance()
    {
        if (m_api == null)
            Initialize();
        return m_api;
    }

    public static void Initialize()
    {
        // Initialize always builds a new instance, even if one already exists, replacing the
        // previous one.
        m_api = new RalrezoAPI();
        // Throws if no GameObject named "RalrezoManager" is in the scene. The assignment above
        // has already happened by then.
        m_ralrezoIAP = GameObject.Find("RalrezoManager").GetComponent<RalrezoIAP>();
    }

    /// <summary>
    /// Sets the global ServicePointManager callback, so it governs certificate checks for every
    /// WebRequest in the process, not only these endpoints. A certificate is accepted only when the
    /// handshake reports no SSL policy errors.
    /// </summary>
    private static void InitCertificateValidation()
    {
        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        };
    }

    /// <summary>
    /// Assigning this is how received cookies become the session: the setter stores them, rewrites
    /// the cookie file and schedules an update of the native cookie store.
    /// </summary>
    public System.Net.CookieCollection COOKIES
    {
        get { return m_cookies; }
        set
        {
            m_cookies = value;
            saveCookieToFile();
            // Queued through RalrezoManager.RunOnMainThread rather than called inline, so the
            // native store is updated later on that thread, after the file write has finished.
            RalrezoManager.RunOnMainThread(() => {
                NativeCookieManager.GetInstance().UpdateCookies(m_cookies);
            });
        }
    }

    /// <summary>
    /// Opening the writer truncates the file before serialising, so if serialisation throws, the
    /// file is left empty and the error is only logged.
    /// </summary>
    private void saveCookieToFile() 
    {
        try 
        {
            using (StreamWriter file = new StreamWriter(cookiePath))
            {
                file.Write(serializeCookie(m_cookies));
                file.Close();
            }
        } 
        catch (Exception ex) 
        {
            DebugSystem.LogError("saveCookieToFile", "Error => "+ex.Message);
        }
    }

    /// <summary>
    /// Writes four newline-terminated lines per cookie (name, value, path, domain), e.g. sid, abc,
    /// /, example.org. restoreCookies reads them back in the same order, and no other cookie
    /// property survives the round trip.
    /// </summary>
    private string serializeCookie(CookieCollection container)
    {
        string str = string.Empty;
        for (int i = 0; i < container.Count; i++)
        {
            Cookie cookie = m_cookies[i];
            str += cookie.Name + "\n" + cookie.Value + "\n" + cookie.Path + "\n" + cookie.Domain + "\n";
        }
        return str;
    }

    /// <summary>
    /// The in-memory cookies are cleared only when the file exists, while the native cookie store
    /// is cleared in every case.
    /// </summary>
    public void deleteCookie() 
    {
        if (System.IO.File.Exists(cookiePath)) 
        {
            m_cookies = null;
            System.IO.File.Delete(cookiePath);
        }
        NativeCookieManager.GetInstance().ClearCookies();
    }

    /// <summary>
    /// Assigns the field directly instead of using COOKIES, so neither the file nor the native
    /// store is touched. Starting from a fresh collection means a missing file or read error leaves
    /// it empty rather than null; cookies read before an exception are kept.
    /// </summary>
    public void restoreCookies() {
        m_cookies = new System.Net.CookieCollection();
        try 
        {
            using (StreamReader file = new StreamReader(cookiePath))
            {
                while (file.EndOfStream == false) 
                {
                    // Reads one four-line record in the order serializeCookie wrote it: name,
                    // value, path, domain.
                    Cookie cook = new Cookie(file.ReadLine(), file.ReadLine(), file.ReadLine(), file.ReadLine());
                    m_cookies.Add(cook);
                }
                file.Close();
            }
        } 
        catch(Exception ex) 
        {
            DebugSystem.LogError("restoreCookies", "Error => "+ex.Message);
        }
    }

    #region UserData
    /// <summary>
    /// Builds the shared device and attribution profile that sign-up, Facebook login and user
    /// update bodies start from; callers then add or overwrite their own fields.
    /// </summary>
    private JSON getUserInfoToSend()
    {
        JSON json = new JSON();
        json[OS] = ContextAPI.os;
        json[DEVICE] = ContextAPI.deviceModel;
        json[GAME] = ContextAPI.game;
        json[VERSION] = ContextAPI.versionCode;
		json[COHORT] = RalrezoManager.GetInstance().user.cohort;
		json[LANGUAGE] = Localization.deviceISOCode;

        // The experiment id is sent only for sticky users; otherwise the eid key is absent.
        if (RalrezoManager.GetInstance().user.Sticky) 
        {
            json[EID] = RalrezoManager.GetInstance().user.ExperimentID;
        }

        // Attribution values come from PlayerPrefs and fall back to empty strings, so these keys
        // are always present.
        json[TRACKERTOKEN] = PlayerPrefs.GetString ("attributionTrackerToken", string.Empty);
        json[TRACKERNAME] = PlayerPrefs.GetString ("attributionTrackerName", string.Empty);
        json[NETWORK] = PlayerPrefs.GetString ("attributionNetwork", string.Empty);
        json[ADGROUP] = PlayerPrefs.GetString ("attributionAdgroup", string.Empty);
        json[CREATIVE] = PlayerPrefs.GetString ("attributionCreative", string.Empty);
        json[CAMPAIGN] = PlayerPrefs.GetString ("attributionCampaign", string.Empty);
        json[REFERRAL_USER_ID] = ReferralMgr.GetInstance().GetInvitedByUserId();

        JSON ids = new JSON();
        ids[IDFA] = ContextAPI.idfa;
        ids[IDFV] = ContextAPI.idfv;
        // IDFA and IDFV go as a one-element array under the nested attributes key, not as flat
        // fields.
        json[IDFA_NESTED_ATTR] = new JSON[] { ids };
        // The enum name of Config.platform is sent as the appstore value.
        json[APPSTORE] = Config.platform.ToString();
        return json;
    }
    #endregion

    #region cookies
    /// <summary>
    /// True only when the URL equals one of signup, login or password reset exactly; e.g. the login
    /// URL gives true, but the login URL plus a query gives false.
    /// </summary>
    public static bool ShouldIgnoreSendCookie(string url) //Function to verify application on crash not ignore cookies and delete session
    {
        return !(Array.IndexOf(IGNORE_SEND_COOKIE_URLS, url) == -1);
    }

    /// <summary>
    /// True only for an exact match with the events or whoami URL.
    /// </summary>
    public static bool ShouldIgnoreReceivedCookie(string url) //Function to verify application on crash not ignore cookies and delete session
    {
        return !(Array.IndexOf(IGNORE_RECEIVED_COOKIE_URLS, url) == -1);
    }
    #endregion

    #region API
    public void CheckStartConnection(onResultRequest callBack)
    {
        // Unlike the other calls, this one uses whoamiFail and passes 1 in the trailing argument
        // that SendEvent fills with its retry count.
        new RalrezoRequest(m_api, URL_WHOAMI, new JSON(), callBack, new onResultDelegate(genericSuccess), new onResultDelegate(whoamiFail), "GET", 1);
    }

    /// <summary>
    /// The body has the form {user: profile plus email, password, fullname, anonymous_id} with an
    /// optional token. successCreateLogin reads the info object and replaces the current user.
    /// </summary>
    public void CreateAndLoginUser(string email, string password, string name, string anonymousID, onResultRequest callBack)
    {
        JSON suscriber = getUserInfoToSend();
        suscriber[EMAIL] = email;
        suscriber[PASSWORD] = password;
        suscriber[FULLNAME] = name;
        suscriber[ANONYMOUSID] = anonymousID;

        JSON js = new JSON();
        js[USER] = suscriber;

        // The token is added only when FBManager returns a non-empty string; it is fetched once
        // for the check and again for the value.
        if (FBManager.getAuthToken() != string.Empty)
        {
            js[FBTOKEN] = FBManager.getAuthToken();
        }

        new RalrezoRequest(m_api, URL_SIGNUP, js, callBack, new onResultDelegate(successCreateLogin), new onResultDelegate(genericFail), "POST");
    }

    public void CreateAndLoginEducator(string email, string password, string name, string anonymousID, JSON educatorData, onResultRequest callBack)
    {
        JSON suscriber = getUserInfoToSend();
        suscriber[EMAIL] = email;
        suscriber[PASSWORD] = password;
        suscriber[FULLNAME] = name;
        suscriber[ANONYMOUSID] = anonymousID;

        // An anonymous child's name, age, gender and level are sent as the single entry of the
        // nested children attributes.
        Child child = Child.getAnonymousChild();
        JSON childJson = new JSON();
        childJson[NAME] = child.name;
        childJson[AGE] = child.age;
        childJson[GENDER] = child.gender.ToString();
        childJson[LEVEL] = child.level;
        suscriber[CHILD_NESTED_ATTR] = new JSON[] { childJson };

        // The educator data goes in through the fields collection directly rather than the indexer
        // used elsewhere.
        suscriber.fields.Add("educator_attributes", educatorData);

        JSON js = new JSON();
        js[USER] = suscriber;

        if (FBManager.getAuthToken() != string.Empty)
        {
            js[FBTOKEN] = FBManager.getAuthToken();
        }

        new RalrezoRequest(m_api, URL_SIGNUP, js, callBack, new onResultDelegate(successCreateLogin), new onResultDelegate(genericFail), "POST");
    }

    public void CreateAndLoginUserWithChildren(string email, string password, string name, string anonymousID, Child child, onResultRequest callBack)
    {
        JSON suscriber = getUserInfoToSend();
        suscriber[EMAIL] = email;
        suscriber[PASSWORD] = password;
        suscriber[FULLNAME] = name;
        suscriber[ANONYMOUSID] = anonymousID;
        // The supplied child is sent as the only entry of the nested children attributes array.
        JSON childJson = new JSON();
        childJson[NAME] = child.name;
        childJson[AGE] = child.age;
        childJson[GENDER] = child.gender.ToString();
        childJson[LEVEL] = child.level;
        suscriber[CHILD_NESTED_ATTR] = new JSON[] { childJson };

        JSON js = new JSON();
        js[USER] = suscriber;

        if (FBManager.getAuthToken() != string.Empty)
        {
            js[FBTOKEN] = FBManager.getAuthToken();
        }

        new RalrezoRequest(m_api, URL_SIGNUP, js, callBack, new onResultDelegate(successCreateLogin), new onResultDelegate(genericFail), "POST");
    }

    /// <summary>
    /// Login does not use getUserInfoToSend, so it sends only credentials, version, game, flat
    /// idfa/idfv and the push id.
    /// </summary>
    public void Login(string email, string password, onResultRequest callBack)
    {

        JSON suscriber = new JSON();
        suscriber[EMAIL] = email;
        suscriber[PASSWORD] = password;
        suscriber[VERSION] = ContextAPI.versionCode;
        suscriber[IDFA] = ContextAPI.idfa;
        suscriber[IDFV] = ContextAPI.idfv;
        suscriber[GAME] = ContextAPI.game;

        // The push id comes from PlayerPrefs and is sent as an empty string if none was stored.
        suscriber[ONESIGNAL_ID] = PlayerPrefs.GetString("oneSignalUserID", string.Empty);
        
        JSON js = new JSON();
        js[USER] = suscriber;
        
        new RalrezoRequest(m_api, URL_LOGIN, js, callBack, new onResultDelegate(successCreateLogin), new onResultDelegate(genericFail), "POST");
    }

    public void LoginWithFb(string fbToken, string anonymousID, onResultRequest callBack)
    {
        JSON suscriber = getUserInfoToSend();
        suscriber[ANONYMOUSID] = anonymousID;

        JSON js = new JSON();
        js[USER] = suscriber;
        js[FBTOKEN] = fbToken;
        // Facebook login posts to the sign-up URL, with the token at the top level next to user
        // and always included, even when empty.
        new RalrezoRequest(m_api, URL_SIGNUP, js, callBack, new onResultDelegate(successCreateLogin), new onResultDelegate(genericFail), "POST");
    }

    /// <summary>
    /// Returns true only when a user is saved in PlayerPrefs and that saved user is Subscribed;
    /// otherwise the current user is left as it was.
    /// </summary>
    public bool LoginOffline()
    {
        bool isUserAvailable = User.IsUserInPlayerprefs();
        if (isUserAvailable) 
        {
            //load from saved PlayerPrefs
            JSON jsUser = new JSON();
            jsUser.serialized = User.LoadFromPlayerPrefs();
            User tempUser = User.ParseUserJSON(jsUser);
			// The session id of the user currently in memory carries over to the rebuilt user.
			tempUser.sessionID = RalrezoManager.GetInstance().user.sessionID;
            // Children are stored under the key childs and must all be added before
            // loadCurrentChild picks one.
            JSON[] jsChilds = jsUser.ToArray<JSON>("childs");
            for (int i = 0; i < jsChilds.Length; i++)
            {
                tempUser.addChild(Child.ParseJsonChild(jsChilds[i]));
            }
            tempUser.loadCurrentChild();

            isUserAvailable = tempUser.Subscribed;
            // Cookies are restored whenever a saved user exists, even if it turns out not to be
            // subscribed.
            this.restoreCookies();

            if (isUserAvailable) 
            {
                RalrezoManager.GetInstance().user = tempUser;
            }
        }
        return isUserAvailable;
    }

    public void LoginWithFbWithChildren(string fbToken, string anonymousID, Child child, onResultRequest callBack)
    {
        JSON suscriber = getUserInfoToSend();
        suscriber[ANONYMOUSID] = anonymousID;
        JSON childJson = new JSON();
        childJson[NAME] = child.name;
        childJson[AGE] = child.age;
        childJson[GENDER] = child.gender.ToString();
        childJson[LEVEL] = child.level;
        suscriber[CHILD_NESTED_ATTR] = new JSON[] { childJson };

        JSON ids = new JSON();
        ids[IDFA] = ContextAPI.idfa;
        ids[IDFV] = ContextAPI.idfv;
        // The same IDFA/IDFV pair that getUserInfoToSend already set is written again under the
        // nested attributes key.
        suscriber[IDFA_NESTED_ATTR] = new JSON[] { ids };

        JSON js = new JSON();
        js[USER] = suscriber;
        // The token sent here is the one read from FBManager.
        js[FBTOKEN] = FBManager.getAuthToken();
        new RalrezoRequest(m_api, URL_SIGNUP, js, callBack, new onResultDelegate(successCreateLogin), new onResultDelegate(genericFail), "POST");
    }

    public void Logout(onResultRequest callBack)
    {
        // Sends a DELETE with an empty body; the local cookie file and in-memory user are not
        // changed here.
        new RalrezoRequest(m_api, URL_LOGOUT, new JSON(), callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "DELETE");
    }

    public void EmailExist(string email, onResultRequest callBack)
    {
        new RalrezoRequest(m_api, URL_CHECK_EMAIL + email, new JSON(), callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "GET");
    }

    public void rememberPassword(string email, onResultRequest callBack)
    {
        JSON suscriber = new JSON();
        suscriber[EMAIL] = email;
        JSON js = new JSON();
        js[USER] = suscriber;
        // This URL is in the ignore-send list, so the ShouldIgnoreSendCookie check matches it.
        new RalrezoRequest(m_api, URL_RESET_PASSWORD, js, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }

    public void CreateChild(User user, Child child, onResultRequest callBack)
    {
        JSON childJson = new JSON();
        childJson[NAME] = child.name;
        childJson[AGE] = child.age;
        childJson[GENDER] = child.gender.ToString();
        childJson[LEVEL] = child.level;
        JSON js = new JSON();
        js[CHILD] = childJson;
        // The user argument only supplies the id in the URL; successCreateChild adds the parsed
        // child to the user held by RalrezoManager.
        string url = URL_CHILDREN.Replace("ID", user.id.ToString());
        new RalrezoRequest(m_api, url, js, callBack, new onResultDelegate(successCreateChild), new onResultDelegate(genericFail), "POST");
    }

    public void SendEvent(string json, onResultRequest callBack, int numRetries = 3)
    {
        JSON js = new JSON();
        // A null or empty string leaves the body as an empty JSON object instead of parsing it.
        if (json != null && json != string.Empty)
        {
            js.serialized = json;
        }
        
        var retriesForEvent = numRetries;
        // Failures go to eventsFail, which fills in error codes like genericFail but does not send
        // a log entry.
        new RalrezoRequest(m_api, URL_EVENTS, js, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(eventsFail), "POST", retriesForEvent);
    }

    public void RenovateSession(onResultRequest callBack)
    {
        // Renewal needs the saved cookie file. Without it, the callback is told false at once with
        // empty text and no codes, and no request is made.
        if (System.IO.File.Exists(cookiePath)) 
        {
            this.restoreCookies();
            JSON suscriber = new JSON();
            suscriber[VERSION] = ContextAPI.versionCode;
            suscriber[IDFA] = ContextAPI.idfa;
            suscriber[IDFV] = ContextAPI.idfv;
            suscriber[GAME] = ContextAPI.game;
            // The anonymous id comes from the user currently in memory.
            suscriber[ANONYMOUSID] = RalrezoManager.GetInstance().user.anonymousID;

            suscriber[ONESIGNAL_ID] = PlayerPrefs.GetString("oneSignalUserID", string.Empty);

            JSON js = new JSON();
            js[USER] = suscriber;
            // A successful renewal takes the same path as login, so the response's info object
            // replaces the current user.
            new RalrezoRequest(m_api, URL_RENOVATE_SESSION, js, callBack, new onResultDelegate(successCreateLogin), new onResultDelegate(genericFail), "POST");
        } 
        else 
        {
            callBack.Invoke(false, string.Empty, new int[0]);
        }
        
    }

    public void sendReceipt(JSON data, onResultRequest callBack)
    {
        // Posts a prebuilt body such as the one createReceipt returns.
        new RalrezoRequest(m_api, URL_RECEIPT_SEND, data, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }

    public string getReceiptUserId(JSON data)
    {
        // Reads receipt.user_id from a body built by createReceipt and returns an empty string
        // when it is absent.
        return data.ToJSON(RECEIPT).ToString(USERID, string.Empty);
    }

    /// <summary>
    /// Builds the receipt body wrapped under receipt without sending it; the caller posts it with
    /// sendReceipt(JSON).
    /// </summary>
    public JSON createReceipt(int months, string token, string orderID, string productID, double price, string platform)
    {
        JSON suscriber = new JSON();
        suscriber[USERID] = RalrezoManager.GetInstance().user.id;
        suscriber[IDFA] = ContextAPI.idfa;
        suscriber[PLATFORM] = platform;
        suscriber[MONTHS] = months;
        suscriber[TOKEN] = token;
        suscriber[ORDERID] = orderID;
        // In the dev environment a null or empty order id is replaced by a fixed placeholder so
        // the field is never blank there.
        if (Config.DevEnv() && string.IsNullOrEmpty(orderID)) 
        {
            suscriber[ORDERID] = "GPA-PREPRODUCTION";
        }
        suscriber[PRODUCTID] = productID;
        // The price string comes from double.ToString with the invariant culture, so 4.99 is
        // always sent as "4.99" whatever the device culture.
        suscriber[PRICE] = price.ToString(CultureInfo.InvariantCulture);
        // The experiment name is sent here but not by the sendReceipt overload that builds its own
        // body.
        suscriber[EXPERIMENT] = RalrezoManager.GetInstance().user.ExperimentName;
		suscriber[CURRENCY] = RalrezoManager.GetInstance().user.currency;
        // Source and feature come from whatever context Events last recorded for the subscription.
        suscriber[SOURCE] = Events.GetContextParam(Events.Context.Subscription, Events.Parameter.Source);
        suscriber[FEATURE] = Events.GetContextParam(Events.Context.Subscription, Events.Parameter.Feature);

        JSON js = new JSON();
        js[RECEIPT] = suscriber;
        return js;
    }

    /// <summary>
    /// Returns a flat body, not wrapped under receipt, holding the token as stripe_id with the
    /// current user's email; nothing is sent here.
    /// </summary>
    public JSON createReceiptForStripe(string token,string productId,string subscriptionId) 
    {
        JSON suscriber = new JSON();
        suscriber[STRIPEID] = token;
        suscriber[EMAIL] = RalrezoManager.GetInstance().user.email;
        suscriber[PRODUCTID] = productId;
        suscriber[SUBSCRIPTIONID] = subscriptionId;
        return suscriber;
    }

    /// <summary>
    /// Builds the same fields as createReceipt except the experiment name and the dev-environment
    /// order id substitution, logs the body and posts it.
    /// </summary>
    public void sendReceipt(DateTime receipt, int months, string token, string orderID, string productID, double price, string platform, onResultRequest callBack)
    {
        JSON suscriber = new JSON();
        suscriber[USERID] = RalrezoManager.GetInstance().user.id;
        suscriber[IDFA] = ContextAPI.idfa;
        suscriber[PLATFORM] = platform;
        suscriber[MONTHS] = months;
        suscriber[TOKEN] = token;
        suscriber[ORDERID] = orderID;
        suscriber[PRODUCTID] = productID;
        suscriber[PRICE] = price.ToString(CultureInfo.InvariantCulture);
		suscriber[CURRENCY] = RalrezoManager.GetInstance().user.currency;
        suscriber[SOURCE] = Events.GetContextParam(Events.Context.Subscription, Events.Parameter.Source);
        suscriber[FEATURE] = Events.GetContextParam(Events.Context.Subscription, Events.Parameter.Feature);

        JSON js = new JSON();
        js[RECEIPT] = suscriber;
        DebugSystem.Log("Send receipt => "+ suscriber.serialized);
        new RalrezoRequest(m_api, URL_RECEIPT_SEND, js, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }

    public void GetWeeklyReportData(int childId, onResultRequest callBack)
    {
        string url = string.Format(URL_REPORTS_WEEKLY, childId);
        // Report requests pass null as the body and return the raw response text to the callback
        // through genericSuccess.
        new RalrezoRequest(m_api, url, null, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "GET");
    }

    public void GetDailyReportData(int childId, onResultRequest callBack)
    {
        string url = string.Format(URL_REPORTS_DAILY, childId);
        new RalrezoRequest(m_api, url, null, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "GET");
    }

    public void GetCurrentUser(onResultRequest callBack)
    {
        // The response's user object goes through successRefreshUser and replaces the current user
        // just as a login does.
        string url = string.Format(URL_USERINFO, RalrezoManager.GetInstance().user.id, ContextAPI.game);
        new RalrezoRequest(m_api, url, null, callBack, new onResultDelegate(successRefreshUser), new onResultDelegate(genericFail), "GET");
    }

    public void UpdateTutorialPassed(bool tutorialPassed, onResultRequest callBack) 
    {
        // The update is a PUT of the whole device profile plus the tutorial flag, not of the flag
        // alone.
        JSON suscriber = getUserInfoToSend();
        suscriber[TUTORIAL_PASSED] = tutorialPassed;

        JSON js = new JSON();
        js[USER] = suscriber;
        string url = URL_UPDATE_USER.Replace ("#ID#", RalrezoManager.GetInstance().user.id);
        new RalrezoRequest(m_api, url, js, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "PUT");
    }

    public void ChangeAppState(int newState, onResultRequest callBack) 
    {
        JSON suscriber = getUserInfoToSend();
        suscriber[APP_STATE] = newState;
        // The state change time is sent as the Unix timestamp from ExtendedMethods.
        suscriber[CHANGE_APP_STATE_DATE] = ExtendedMethods.GetUnixTimestamp();

        JSON js = new JSON();
        js[USER] = suscriber;
        string url = URL_UPDATE_USER.Replace ("#ID#", RalrezoManager.GetInstance().user.id);
        new RalrezoRequest(m_api, url, js, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "PUT");
    }

    public void ShareContacts(JSON js, onResultRequest callBack) 
    {
        // Writes user_id into the caller's JSON object itself before sending it.
        js[USERID] = RalrezoManager.GetInstance().user.id;
        new RalrezoRequest(m_api, URL_SHARE_CONTACTS, js, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }

    public void RateRewards(string campaignID, onResultRequest callBack)
    {
        JSON suscriber = new JSON();
        suscriber[USERID] = RalrezoManager.GetInstance().user.id;
        suscriber[GAME] = ContextAPI.game;
        suscriber[CAMPAIGN] = campaignID;

        new RalrezoRequest(m_api, URL_RATE_REWARDS, suscriber, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }

    public void CancelStripeSubscription(onResultRequest callback) 
    {
        JSON js = new JSON();
        js[APPCODE] = ContextAPI.game;
        // at_period_end is sent as the string "true", not as a boolean.
        js[AT_PERIOD_END] = "true";
        new RalrezoRequest(m_api, URL_CANCEL_STRIPE, js, callback, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    } 

   
    
    #endregion
    
    #region delegates
    /// <summary>
    /// The account data sits under info. A parse failure here reports false to the callback, and
    /// SetUser has its own catch for later steps.
    /// </summary>
    private void successCreateLogin(string jsonData, onResultRequest callback)
    {
        try
        {
            JSON js = new JSON();
            js.serialized = jsonData;
            js = js.ToJSON("info");
            SetUser(js, callback);
        }
        catch (Exception e)
        {
            DebugSystem.LogError("Fail creating Login", e.Message);
            callback.Invoke(false, string.Empty, new int[0]);
        }
    }

    private void successRefreshUser(string jsonData, onResultRequest callback)
    {
        try
        {
            JSON js = new JSON();
            js.serialized = jsonData;
            // Refresh responses nest the account under user rather than info.
            js = js.ToJSON(USER);
            SetUser(js, callback);
        }
        catch (Exception e)
        {
            DebugSystem.LogError("Fail Refreshing User", e.Message);
            callback.Invoke(false, string.Empty, new int[0]);
        }
    }

    /// <summary>
    /// The order matters: parse the user, copy attribution, keep the session id, add all children
    /// before loadCurrentChild, save to PlayerPrefs, swap the user into RalrezoManager, then
    /// refresh the other services.
    /// </summary>
    private void SetUser(JSON js, onResultRequest callback) 
    {
        try
        {
            //convert request to Ojeto
            User user = User.ParseUserJSON(js);
            // Attribution is written to the user currently held by RalrezoManager, not to the
            // newly parsed one assigned a few lines below.
            ParseUserAttribution(RalrezoManager.GetInstance().user, js);
            user.sessionID = RalrezoManager.GetInstance().user.sessionID;
            JSON[] jsChilds = js.ToArray<JSON>("childs");
            for (int i = 0; i < jsChilds.Length; i++)
            {
                user.addChild(Child.ParseJsonChild(jsChilds[i]));
            }
            user.loadCurrentChild();

            // The raw JSON is saved so that LoginOffline can rebuild the same user without a
            // network call.
            User.SaveToPlayerPrefs (js);

            RalrezoManager.GetInstance().user = user;

            // These run after the swap so that they read the new user from RalrezoManager.
            CrashlyticsSetup.Configure(null);
            UXCamMgr.GetInstance().RefreshUser();
            callback.Invoke(true, string.Empty, new int[0]);
        }
        catch (Exception ex)
        {
            DebugSystem.LogError("Set User", ex.ToString());
            callback.Invoke(false, string.Empty, new int[0]);
        }
    }

    private void ParseUserAttribution(User user, JSON js) 
    {
        user.SetAttributionValue ("attributionTrackerToken", js.ToString(TRACKERTOKEN, string.Empty));
        user.SetAttributionValue ("attributionTrackerName", js.ToString(TRACKERNAME, string.Empty));
        user.SetAttributionValue ("attributionNetwork", js.ToString(NETWORK, string.Empty));
        user.SetAttributionValue ("attributionAdgroup", js.ToString(ADGROUP, string.Empty));
        user.SetAttributionValue ("attributionCreative", js.ToString(CREATIVE, string.Empty));
        user.SetAttributionValue ("attributionCampaign", js.ToString(CAMPAIGN, string.Empty));
    }


    /// <summary>
    /// Takes error codes from the response's mcode array; e.g. {"mcode":[401]} gives [401]. An
    /// empty body or no codes logs the text and reports [998], so callers never get an empty code
    /// list from here.
    /// </summary>
    private void genericFail(string txt, onResultRequest callBack)
    {
        int[] mcodes = null;
        if (txt != string.Empty)
        {
            JSON js = new JSON();
            js.serialized = txt;
            mcodes = js.ToArray<int>("mcode");
        }
        if (mcodes == null || mcodes.Length == 0) 
        {
            Events.Logs.SendLogInfo("Server response without errors", txt);
            mcodes = new int[] { 998 };
        }
        if (callBack != null) 
        {
            callBack.Invoke(false, txt, mcodes);
        }
    }

    /// <summary>
    /// Same code handling as genericFail, except that it sends no log entry.
    /// </summary>
    private void eventsFail(string txt, onResultRequest callBack)
    {
        int[] mcodes = null;
        if (txt != string.Empty)
        {
            JSON js = new JSON();
            js.serialized = txt;
            mcodes = js.ToArray<int>("mcode");
        }
        if (mcodes == null || mcodes.Length == 0) 
        {
            mcodes = new int[] { 998 };
        }
        if (callBack != null) 
        {
            callBack.Invoke(false, txt, mcodes);
        }
    }

    /// <summary>
    /// Same code handling as eventsFail; used only by CheckStartConnection.
    /// </summary>
    private void whoamiFail(string txt, onResultRequest callBack)
    {
        int[] mcodes = null;
        if (txt != string.Empty)
        {
            JSON js = new JSON();
            js.serialized = txt;
            mcodes = js.ToArray<int>("mcode");
        }
        if (mcodes == null || mcodes.Length == 0) 
        {
            mcodes = new int[] { 998 };
        }
        if (callBack != null)
        {
            callBack.Invoke(false, txt, mcodes);
        }
    }

    /// <summary>
    /// Unlike the other failure handlers, this adds no fallback code. It clears the in-memory
    /// cookies without touching the file or the native store.
    /// </summary>
    private void failRenovate(string txt, onResultRequest callback)
    {
        JSON js = new JSON();
        js.serialized = txt;
        int[] mcodes = js.ToArray<int>("mcode");
        m_cookies = null;
        if (callback != null) 
        {
            callback.Invoke(false, txt, mcodes);
        }
    }

    /// <summary>
    /// Parses the child object, adds it to the current user and marks that user as no longer
    /// anonymous; the callback gets the raw text.
    /// </summary>
    private void successCreateChild(string txt, onResultRequest callback)
    {
        JSON js = new JSON();
        js.serialized = txt;
        js = js.ToJSON(CHILD);
        Child c_child = Child.ParseJsonChild(js);
        User user = RalrezoManager.GetInstance().user;
        user.addChild(c_child);
        user.anonym = false;
        if (callback != null) 
        {
            callback.Invoke(true, txt, new int[0]);
        }
    }

    /// <summary>
    /// Passes the raw response text through, so callers parse what they need, e.g. report or
    /// email-check results.
    /// </summary>
    private void genericSuccess(string txt, onResultRequest callBack) 
    {
        if (callBack != null) 
        {	
            callBack.Invoke(true, txt, new int[0]);
        }
    }

    private void recoverReceiptSuccess(string txt, onResultRequest callBack) 
    {
        if (callBack != null) 
        {
            callBack.Invoke(true, txt, new int[0]);
        }
    }

    #endregion

    #region Galrotro

    //Compra Galrotro
    public void GalrotroBuy(string id_store, onResultRequest callBack)
    {
        // The body has the form {galrotro: {id_store: ...}}.
        JSON suscriber = new JSON();
        JSON galrotroParams = new JSON();
        galrotroParams["id_store"]=id_store;
        suscriber["galrotro"]= galrotroParams;
        new RalrezoRequest(m_api, URL_GALROTRO_BUY, suscriber, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }

    public void GalrotroCheckBuy(onResultRequest callBack) 
    {
        JSON suscriber = new JSON();
        JSON galrotroParams = new JSON();
        // The status check posts an empty galrotro object.
        suscriber["galrotro"]= galrotroParams;
        new RalrezoRequest(m_api, URL_GALROTRO_BUY_STATUS, suscriber, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }

    public void GalrotroCancelSubscription(onResultRequest callBack) 
    {
        JSON suscriber = new JSON();
        // Cancelling goes through the support-ticket endpoint with fixed subject and comment text.
        suscriber["subject"]="I want to cancel my galrotro subscription";
        suscriber["comment"]="I want to cancel my galrotro subscription";
        new RalrezoRequest(m_api, URL_CREATE_TICKET, suscriber, callBack, new onResultDelegate(genericSuccess), new onResultDelegate(genericFail), "POST");
    }
    #endregion
}
