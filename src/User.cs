/*
 * Holds one signed-in or anonymous user's account state: identity, subscription details, app
 * state, experiment and cohort assignment, attribution variables and the list of children.
 * ParseUserJSON turns a server JSON object into a User by reading each field with a default,
 * passing most of them to the full constructor and setting the rest directly. Init runs in both
 * constructors and comes first, because the constructor then overwrites its defaults. Some setters
 * write straight to PlayerPrefs (user id and current child id), while the raw user JSON goes to
 * secure prefs under one key.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using UnityEngine;

using Belsadex.Bravetor;
using Belsadex.Bravetor.Analytics;
using DG.Tweening.Core;
using DG.Tweening;

/// <summary>
/// User Class to store user data.
/// </summary>
public class User
{

	/// <summary>
	/// The numeric values are what ParseUserJSON reads from app_state; -1 is mapped there to BASIC
	/// or PREMIUM.
	/// </summary>
	public enum AppStateType
	{
		UNKNOWN = -1,
		STAND_ALONE = 0,
		BASIC = 1,
		TRIAL = 2,
		PREMIUM =3
	};

	/// <summary>
	/// Key for the serialized user JSON in secure prefs.
	/// </summary>
	private const string PLAYERPREF_KEY = "userJson";
	
	public const string PLAYERPREF_KEY_CURRENT_CHILD_ID = "current-child";
	public const string PLAYERPREF_KEY_CURRENT_USER_ID = "current-user-id";


	/// <summary>
	/// Attribution key/value pairs; SaveAttributionData writes each one to PlayerPrefs under its
	/// own key.
	/// </summary>
	public Dictionary<string, string> AttributionVars;

	private string m_id = string.Empty;
	private string m_email = "Sin_email@mail.example";
	private string m_password;
	private string m_session_id = string.Empty;
	private string m_country = string.Empty;
	private string m_cohort = string.Empty;
	private string m_signup_provider = string.Empty;
	private string ad_group 		= string.Empty;
	private string ad_group_code 	= string.Empty;
	private int m_signinCount = 0;

	/// <summary>
	/// Starts true; the full constructor sets it to false.
	/// </summary>
	private bool m_anonym = true;
	private string m_anonymousID = string.Empty;
    private List<Child> m_childs;
    /// <summary>
    /// Holds a child id, not a list index; getCurrentChild maps it to an index.
    /// </summary>
    private int m_currentChild;
	private DateTime m_createDate;
	private string m_createDateString;
	private DateTime m_timeStartApp;
	private string m_referralUserId;
	private string m_promotionCampaign;
	private List<RewardDef> m_rewards;
	private bool m_subscribed;
	private bool m_fromGalrotro;
	private DateTime m_subscription_expiration_date;
	private DateTime m_subscription_date;
	private string m_customer_status;
	private bool m_trial_enjoyed;
	private string m_currency;
	private string m_subscriptionPlatform;
	private string m_subscriptionProduct;
	private int m_subscriptionMonths;
	private decimal m_subscriptionPrice;
	private string m_subscriptionCurrency;
	private bool m_tutorialPassed;

	//Appstate
	private AppStateType m_appState = AppStateType.BASIC;
	private int m_changeAppStateTs;

	private bool m_sticky = false;
	/// <summary>
	/// Default experiment until calculateExperimentID or the constructor assigns another.
	/// </summary>
	private string m_experimentID = "baseline";
	private string m_experimentName = String.Empty;

	/// <summary>
	/// Cohort test override shared by all users and read by Init and ParseUserJSON.
	/// </summary>
	private static bool cohortTestEnable;
	private static string cohortTestName;

	// Constructors
	public User() {
		Init();	
	}
	
	/// <summary>
	/// Calls Init first so its defaults, a random cohort and a new anonymous id, exist before the
	/// given values replace them. Setting id here also stores it in PlayerPrefs.
	/// </summary>
	public User(string a_id, bool a_subscribed, DateTime a_subscription_expiration_date, DateTime a_subscription_date, DateTime a_createDate, DateTime a_startTimeApp, string a_email, string a_createDateString, string a_signup_provider, string a_country, string a_cohort, bool a_sticky, string a_experimentID, bool tutorialPassed, int a_signinCount, AppStateType a_appState, int a_changeAppStateTs, string a_adGroup, bool a_trial_enjoyed, bool a_fromGalrotro)
	{
		this.Init();
		this.id = a_id;
		this.Subscribed = a_subscribed;
	    this.subscription_expiration_date = a_subscription_expiration_date;
		this.subscription_date = a_subscription_date;
		this.createDate = a_createDate;
		this.AppStartTime = a_startTimeApp;
		this.email = a_email;
		this.createDateString = a_createDateString;
		this.signup_provider = a_signup_provider;
		this.country = a_country;
		this.cohort = a_cohort;
		this.Sticky = a_sticky;
		this.ExperimentID = a_experimentID;
		this.anonym = false;
		this.m_tutorialPassed = tutorialPassed;
		this.m_signinCount = a_signinCount;

		//Set appstate
		this.m_appState = a_appState;
		this.m_changeAppStateTs = a_changeAppStateTs;

		this.adGroup = a_adGroup;		
		this.FromGalrotro = a_fromGalrotro;
		this.TrialEnjoyed = a_trial_enjoyed;

		if(!string.IsNullOrEmpty(this.adGroup))
		{
			// The ad group code is the second '#'-separated part: "a#42#x" gives "42"; with no '#'
			// it stays empty.
			string[] parts = a_adGroup.Split(new char[] {'#'});
			if(parts.Length > 1)
				this.adGroupCode = parts[1];
		}
		
		// The experiment name is looked up only when the ID is not null or empty.
		if(!string.IsNullOrEmpty(a_experimentID))
		{
			this.ExperimentName = ExperimentMgr.GetInstance().getExperimentName(a_experimentID);
		}
		
		// A non-sticky user is assigned a new experiment, which replaces the passed experiment ID
		// and name; a sticky user keeps them.
		if(!this.Sticky)
		{
			this.calculateExperimentID();
		}
	}
	
	/// <summary>
	/// Each call creates a new anonymous GUID, an empty child list and an empty attribution map;
	/// with the cohort test enabled, the test name replaces the random cohort.
	/// </summary>
	private void Init()
	{
		m_childs = new List<Child>();
		if(cohortTestEnable)
		{
			this.cohort = cohortTestName;
			DebugSystem.Log("Testing Cohort: " + cohortTestName);
		}
		else
		{
			m_cohort = User.generateRandomCohort();
		}
		m_currency = string.Empty;
		this.m_anonymousID = System.Guid.NewGuid().ToString();
		//Vars that we are going to use for attribution.
		this.AttributionVars = new Dictionary<string, string>();
	}

	/// <summary>
	/// Adds the key or overwrites its value, so a key is never stored twice.
	/// </summary>
	public void SetAttributionValue(string key, string value)
	{
		if(this.AttributionVars.ContainsKey(key))
			this.AttributionVars[key] = value;
		else
			this.AttributionVars.Add(key, value);
	}

	/// <summary>
	/// Writes every pair as a PlayerPrefs string, then calls Save to flush them to disk.
	/// </summary>
	public void SaveAttributionData()
	{
		foreach(KeyValuePair<string, string> vars in AttributionVars)
		{
			PlayerPrefs.SetString(vars.Key, vars.Value);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Creates a new GUID on each call; nothing here persists it.
	/// </summary>
	public void GenerateNewSessionID()
	{
		this.m_session_id = System.Guid.NewGuid().ToString();
	}

	/// <summary>
	/// Generates the random cohort.
	/// </summary>
	/// <returns>A randomly generated cohort.</returns>
	public static string generateRandomCohort()
	{
		// An automation config override takes precedence over the idfa-based choice.
		if(AutomatizerConfigManager.data.cohortTestEnable == true)
			return AutomatizerConfigManager.data.cohortTestName;

		string cohort = "A";
		// Generamos el cohort en base al idfa
		// Generamos en cada llamada y no en la carga de datos del usuario
		// para algunos modelos los valores de idfa/idfv se cargan en diferido
		string identificador = ContextAPI.idfa;
		// Splits the idfa on '-' and sums every part read as a hexadecimal number, so the same
		// idfa always yields the same sum and therefore the same letter. Example: "0A-1F" gives 10
		// + 31 = 41.
		string[] partes = identificador.Split('-');
		long datoNumerico = 0;
		for (int a = 0; a < partes.Length; a++)
		{
			long temporal = 0;
			// Si la parte es un número largo
			if (long.TryParse(partes[a], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out temporal))
				// es un identificador valido así que la añadimos al dato numérico
				datoNumerico += temporal;
			else
			{
				// Si la parte no es un número largo
				// Recorremos la parte en segmentos de 4 caracteres,
				// comprobando si hay números en ellos.
				int desplazamiento = 4;
				// A part that does not parse as a whole (too long, or not hex) is read in
				// 4-character chunks. A chunk that still fails adds only its first character's hex
				// value, and long.Parse throws if that character is not a hex digit.
				for (int b = 0; b < partes[a].Length; b+=desplazamiento)
				{
					// The last chunk takes whatever remains; a 10-character part gives chunks of
					// 4, 4 and 2.
					int longitud = ((b + desplazamiento) > partes[a].Length) ? (partes[a].Length - b) : desplazamiento;
					string temp = partes[a].Substring(b, longitud);
					if (long.TryParse(temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out temporal))
						datoNumerico += temporal;
					else	// Si el segmento no es un numero, añadimos su valor long del primer caracter
						datoNumerico += long.Parse(temp[0].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				}
			}
		}
		long seed = datoNumerico;
		// The sum is truncated to int and used to seed Unity's shared random generator, which also
		// affects later Random calls elsewhere.
		UnityEngine.Random.seed = (int)seed;
		int range = 26;
		int rangeFinal = Mathf.Min(range, "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length);
		// Random.Range with int bounds excludes the maximum, so the index runs from 0 to 25 and
		// picks one letter from A to Z.
		cohort = "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[UnityEngine.Random.Range(0, rangeFinal)].ToString();

		return cohort;
	}

    #region Child Methods
    public void addChild(Child c)
    {
        m_childs.Add(c);
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside the list; containsChild checks that
    /// range.
    /// </summary>
    public Child getChild(int index)
    {
        return m_childs[index];
    }

    /// <summary>
    /// Returns null when no child has that id.
    /// </summary>
    public Child getChildById(int id)
    {
        return m_childs.Find(obj => obj.id == id);
    }

	/// <summary>
	/// Returns -1 when the id is absent.
	/// </summary>
	public int getChildIndex( int id )
	{
		return m_childs.FindIndex( obj => obj.id == id );
	}

    /// <summary>
    /// An id not in the list gives index -1, which is clamped to 0, so the first child is returned
    /// instead; the result is null only when there are no children.
    /// </summary>
    public Child getCurrentChild()
    {
		int currentChildIndex = getChildIndex( m_currentChild );
		currentChildIndex = Mathf.Max( 0, currentChildIndex );
        return m_childs.Count>0 ? m_childs[currentChildIndex] : null;
    }

    /// <summary>
    /// Falls back to the first child's id when the value is unknown and children exist, and always
    /// stores the result in PlayerPrefs.
    /// </summary>
    public int CurrentChildID
    {
        get { return m_currentChild; }
        set {
            m_currentChild = value;
            if (!containsChildById(m_currentChild) && m_childs.Count > 0)
            {
                m_currentChild = m_childs[0].id;
            }
            PlayerPrefs.SetInt(PLAYERPREF_KEY_CURRENT_CHILD_ID, m_currentChild);
        }
    }
    public bool containsChild(int index)
    {
        return ((index < m_childs.Count) && (index >= 0));
    }
    public bool containsChildById(int id)
    {
        return m_childs.Exists(obj => obj.id == id);
    }

    /// <summary>
    /// Restores the saved current child if it still exists; otherwise it uses the first child, or 0
    /// when the list is empty. Children must be added before this is called.
    /// </summary>
    public void loadCurrentChild()
    {
        if (PlayerPrefs.HasKey(PLAYERPREF_KEY_CURRENT_CHILD_ID))
        {
            int child_id = PlayerPrefs.GetInt(PLAYERPREF_KEY_CURRENT_CHILD_ID);
            bool contains_child = containsChildById(child_id);
            if (contains_child)
            {
                CurrentChildID = child_id;
            }
            else
            {
                if (m_childs.Count == 0)
                {
                    CurrentChildID = 0;
                }
                else
                {
                    CurrentChildID = m_childs[0].id;
                }
            }
        }
        else
        {
            if (m_childs.Count == 0)
            {
                CurrentChildID = 0;
            }
            else
            {
                CurrentChildID = m_childs[0].id;
            }
        }
    }

    public bool hasChildren()
    {
        return m_childs.Count > 0;
    }
    #endregion

	/// <summary>
	/// Calculates the ExperimentID for this user.
	/// </summary>
	public void calculateExperimentID() {
		// Resets to the baseline, non-sticky defaults first, so those remain when ExperimentMgr
		// returns null.
		this.m_experimentID = "baseline";
		this.m_experimentName = string.Empty;
		this.m_sticky = false;
		
		JSON exp = ExperimentMgr.GetInstance().calculateExperimentID();
		if(exp != null) {
			this.m_experimentID = exp.ToString("eid", string.Empty);
			this.m_experimentName = ExperimentMgr.GetInstance().getExperimentName(this.m_experimentID);
			this.m_sticky = exp.ToBoolean("sticky", false);
		}
	}

	#region User Properties

	/// <summary>
	/// Setting the id also stores it in PlayerPrefs under the current user key.
	/// </summary>
	public string id {
		get { return m_id;} 
		set { 
			m_id = value;
            PlayerPrefs.SetString(PLAYERPREF_KEY_CURRENT_USER_ID, m_id);
		}
	}

	public string email {
		get { return m_email;} 
		set { m_email = value;}
	}

	public string password {
		get { return m_password;} 
		set { m_password = value;}
	}

	public string sessionID {
		get { return m_session_id;} 
		set { m_session_id = value; }
	}
	
	public string signup_provider {
		get { return m_signup_provider;} 
		set { m_signup_provider = value;}
	}

	public string country {
		get { return m_country;} 
		set { m_country = value;}
	}

	public DateTime subscription_expiration_date {
		get { return m_subscription_expiration_date;} 
		set { m_subscription_expiration_date = value;}
	}

	public DateTime subscription_date 
	{
		get { return m_subscription_date;} 
		set { m_subscription_date = value;}
	}

	public string cohort {
		get { return m_cohort;} 
		set { m_cohort = value;}
	}
	
	public string adGroup {
		get { return ad_group;} 
		set { ad_group = value;}
	}

	public string adGroupCode {
		get { return ad_group_code;} 
		set { ad_group_code = value;}
	}

	public bool anonym {
		get { return m_anonym;} 
		set { m_anonym = value;}
	}

	public string anonymousID {
		get { return m_anonymousID;} 
		set { m_anonymousID = value;}
	}

	public DateTime createDate {
		get { return m_createDate;}
		set { m_createDate = value; }
	}
	
	public string createDateString {
		get { return m_createDateString;} 
		set { m_createDateString = value;}
	}
	
	public string currency {
		get { return m_currency;} 
		set { m_currency = value;}
	}
	
	public DateTime AppStartTime {
		get { return m_timeStartApp;} 
		set { m_timeStartApp = value;}
	}

	public bool TutorialPassed {
		get { return this.m_tutorialPassed; }
		set { this.m_tutorialPassed = value; }
	}

	public int SigninCount {
		get { return this.m_signinCount; }
		set { this.m_signinCount = value; }
	}

	//AppState
	public AppStateType AppState
	{
		get { return m_appState; }
		set { m_appState = value; }
	}

	public int ChangeAppStateTS
	{
		get { return m_changeAppStateTs; }
		set { this.m_changeAppStateTs = value; }
	}

	public bool FromGalrotro
	{
		get { return this.m_fromGalrotro; }
		set { this.m_fromGalrotro = value; }
	}

	public bool TrialEnjoyed
	{
		get { return this.m_trial_enjoyed; }
		set { this.m_trial_enjoyed = value; }
	}
	
	public string ReferralUserId {
		get { return m_referralUserId;} 
		set { m_referralUserId = value;}
	}

	public string PromotionCampaign {
		get { return m_promotionCampaign;} 
		set { m_promotionCampaign = value;}
	}

	public string CustomerStatus
	{
		get { return this.m_customer_status; }
		set { this.m_customer_status = value; }
	}

	public List<RewardDef> Rewards {get { return m_rewards; } set { m_rewards = value; }}
	
	public bool Subscribed {
		get { return m_subscribed;} 
		set { m_subscribed = value;}
	}

    public bool Sticky {
        get { return this.m_sticky; }
        set { this.m_sticky = value; }
    }

	public string ExperimentID {
		get {return this.m_experimentID;}
		set {this.m_experimentID = value;}
	}

	public string ExperimentName {
		get {return this.m_experimentName;}
		set {this.m_experimentName = value;}
	}

	/// <summary>
	/// The subscription fields are read-only here and are set only by ParseUserJSON.
	/// </summary>
	public string SubscriptionPlatform {
		get { return this.m_subscriptionPlatform; }
	}

	public string SubscriptionProduct {
		get { return this.m_subscriptionProduct; }
	}

	public int SubscriptionMonths {
		get { return this.m_subscriptionMonths; }
	}

	public decimal SubscriptionPrice {
		get { return this.m_subscriptionPrice; }
	}

	public string SubscriptionCurrency {
		get { return this.m_subscriptionCurrency; }
	}

	#endregion


	#region Time management

	/// <summary>
	/// Returns the seconds of trial left: creation time plus trial.hours, minus the app start time,
	/// both as Unix seconds. An unreadable trial.hours counts as 0 hours. Example: 48 trial hours
	/// and an app start 24 hours after creation give 86400.
	/// </summary>
	public double GetTrialTimeAvailable( )
	{
		int trialHours = 0;
		Int32.TryParse(ConfigJSONReader.GetString( "trial.hours" ), out trialHours);
		double subscriptionStartTime = Double.Parse( ExtendedMethods.TimeToUnixTimestamp(createDate.AddHours(trialHours), ExtendedMethods.TimeMeasure.Second, false));
		double timeDuration = subscriptionStartTime - Double.Parse(ExtendedMethods.TimeToUnixTimestamp(AppStartTime, ExtendedMethods.TimeMeasure.Second, true));
		return timeDuration;
	}

	/// <summary>
	/// Exactly zero seconds left already counts as expired.
	/// </summary>
	public bool HasExpiredTrial()
	{
		return this.GetTrialTimeAvailable() <= 0;
	}

	#endregion

	#region Cohort Test

	/// <summary>
	/// These statics affect users created afterwards; users already built keep their cohort.
	/// </summary>
	public static void EnableCohortTest(bool enable)
	{
		cohortTestEnable = enable;
	}

	public static bool IsCohortTestEnabled()
	{
		return cohortTestEnable;
	}

	public static void SetCohortTestName(string name)
	{
		cohortTestName = name;
	}

	public static string GetCohortTestName()
	{
		return cohortTestName;
	}

	#endregion

	#region JSON

	/// <summary>
	/// Missing scalar keys fall back to the defaults given in each read, so a sparse JSON still
	/// yields a User.
	/// </summary>
	public static User ParseUserJSON(JSON js)
	{
		string id = js.ToString("id", string.Empty);
		bool customer = js.ToBoolean("customer", false);
		// Timestamps are read with ToInt and converted to dates; a missing key gives the date for
		// 0.
		DateTime subscription_expiration_date = ExtendedMethods.TimeStampToDate(js.ToInt( "subscription_expiration_date_ms", 0));
		DateTime subscription_date = ExtendedMethods.TimeStampToDate(js.ToInt( "subscription_original_date_ms", 0));
		DateTime createDate = ExtendedMethods.TimeStampToDate(js.ToInt( "created_at_ms", 0));
		DateTime timeStartApp = ExtendedMethods.TimeStampToDate(js.ToInt( "timestamp", 0));
		string email = js.ToString("email", string.Empty);
		string createDateString = js.ToString("created_at", string.Empty);
		string signup_provider = js.ToString("signup_provider", string.Empty);
		string country = js.ToString("country", string.Empty);

		// The provider falls back from signup_provider to provider, then to "email".
		if (string.IsNullOrEmpty(js.ToString("signup_provider", string.Empty)))
		{
			signup_provider = js.ToString("provider", string.Empty);

			if (string.IsNullOrEmpty(signup_provider))
			{
				signup_provider = "email";
			}
		}
			
		string cohort = js.ToString("cohort", string.Empty);
		// An empty cohort is generated from the idfa; a stored one is replaced only when the
		// cohort test is on.
		if(string.IsNullOrEmpty(cohort) == true)
		{
			//Generamos el cohort
			cohort = generateRandomCohort();
		}
		else if(cohortTestEnable)
		{
			cohort = cohortTestName;
			DebugSystem.Log("Testing Cohort: " + cohortTestName);
		}

		// Sticky means the JSON carries a non-empty eid; the user then keeps that experiment
		// instead of getting a new one in the constructor.
		bool sticky = (js.fields.ContainsKey("eid") && string.IsNullOrEmpty(js.ToString("eid", string.Empty)) == false);
		string experimentID = string.Empty;
		if(sticky)
		{
			experimentID = js.ToString("eid", string.Empty);
		}

		bool tutorialPassed = js.ToBoolean("tutorial_passed", false);
		int signinCount = js.ToInt("sign_in_count", 0);

		// A missing app_state gives STAND_ALONE, not UNKNOWN; only an explicit -1 is mapped to
		// BASIC, or to PREMIUM for a customer.
		AppStateType appState = (AppStateType) js.ToInt("app_state", (int) AppStateType.STAND_ALONE);
		if(appState == AppStateType.UNKNOWN)
		{
			appState = AppStateType.BASIC;
			if(customer)
				appState = AppStateType.PREMIUM;
		}

		//Get the timestamp when the last change was changed
		int changeAppStateTs = js.ToInt("change_app_state_date", 0);

		string adGroup = js.ToString( "adgroup", string.Empty);

		// An exact, case-sensitive match on the platform string.
		bool fromGalrotro = (js.ToString("subscription_platform", string.Empty) == "galrotro");
		bool trialEnjoyed = js.ToBoolean( "trial_enjoyed", false);

		User u = new User(
			id,
			customer, 
			subscription_expiration_date, 
			subscription_date, 
			createDate, 
			timeStartApp, 
			email, 
			createDateString, 
			signup_provider, 
			country, 
			cohort, 
			sticky,
			experimentID,
			tutorialPassed,
			signinCount,
			appState,
			changeAppStateTs,
			adGroup,
			trialEnjoyed,
			fromGalrotro
		);

		// Fields without constructor parameters are set directly after construction.
		u.m_referralUserId = js.ToString("referral_user_id", string.Empty);
		u.m_promotionCampaign = js.ToString("promotion_campaign", string.Empty);
		u.m_rewards = new List<RewardDef>();
		JSON[] jrews = js.ToArray<JSON>("rewards");
		for(int a=0;a<jrews.Length; a++){
			RewardDef reward = new RewardDef(jrews[a]);
			u.m_rewards.Add(reward);
		}
		u.m_customer_status = js.ToString("subscription_status",string.Empty);
		u.m_subscriptionPlatform = js.ToString("subscription_platform", string.Empty);
		u.m_subscriptionProduct = js.ToString("subscription_product", string.Empty);
		u.m_subscriptionMonths = js.ToInt("subscription_months", 0);
		// The price is read as a float and then converted to decimal, so it carries only float
		// precision.
		u.m_subscriptionPrice = (decimal) js.ToFloat("subscription_price", 0f);
		u.m_subscriptionCurrency = js.ToString("subscription_currency", string.Empty);
		return u;
	}
	
	/// <summary>
	/// Stores the raw serialized JSON, not the User object; LoadFromPlayerPrefs returns that
	/// string, and IsUserInPlayerprefs tells whether it exists.
	/// </summary>
	public static void SaveToPlayerPrefs(JSON js)
	{
		SecPlayerPrefs.SecurePlayerPrefs.SetString(User.PLAYERPREF_KEY, js.serialized);
	}

	public static string LoadFromPlayerPrefs()
	{
		return SecPlayerPrefs.SecurePlayerPrefs.GetString(User.PLAYERPREF_KEY);
	}
	
	public static bool IsUserInPlayerprefs()
	{
		return SecPlayerPrefs.SecurePlayerPrefs.HasKey(User.PLAYERPREF_KEY);
	}

	#endregion
}
