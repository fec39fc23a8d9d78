using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

// Error code: 70 = card error
//             50 = validation error
//             40 = connection error

public class StripeSDK
{
    private const string STRIPE_LISTENER_GAMEOBJECT_NAME = "StripeListener";
    private const string CREATE_TOKEN_METHOD = "OnCreateToken";
    private const string PARAM_TOKEN = "token";
    private const string PARAM_ERROR = "error";
    private const string PARAM_ERROR_CODE = "code";
    private const string PARAM_ERROR_DESCRIPTION = "description";
    private const string PARAM_ERROR_CARD_ERROR_CODE = "cardErrorCode";

    
    public static readonly string STPConnectionError = "40";
    public static readonly string STPInvalidRequestError = "50";
    public static readonly string STPAPIError = "60";
    public static readonly string STPCardError = "70";
    public static readonly string STPCancellationError = "80";
    public static readonly string STPCheckoutUnknownError = "5000";
    public static readonly string STPCheckoutTooManyAttemptsError = "5001";

    public static readonly string UnexpectedError = "9999";

    private static Dictionary<string, string> m_errorCodes = new Dictionary<string, string> () {
        { STPConnectionError    ,   "stripe.errors.STPConnectionError"    },
        { STPInvalidRequestError,   "stripe.errors.STPInvalidRequestError"},
        { STPAPIError           ,   "stripe.errors.STPAPIError"           },
        { STPCardError          ,   "stripe.errors.STPCardError"          },
        { STPCancellationError  ,   "stripe.errors.STPCancellationError"  },

        { STPCheckoutUnknownError,  "stripe.errors.STPCheckoutUnknownError" },
        { STPCheckoutTooManyAttemptsError, "stripe.errors.STPCheckoutTooManyAttemptsError" },

        { UnexpectedError       ,   "stripe.errors.UnexpectedError"       }
    };

    private static Dictionary<string, string> m_cardErrorCodes = new Dictionary<string, string> () {
        { "incorrect_number"    , "stripe.errors.incorrect_number" },
        { "invalid_number"      , "stripe.errors.invalid_number"   },
        { "invalid_expiry_month", "stripe.errors.invalid_expiry_month" },
        { "invalid_expiry_year" , "stripe.errors.invalid_expiry_year"  },
        { "invalid_cvc"         , "stripe.errors.invalid_cvc"          },
        { "expired_card"        , "stripe.errors.expired_card"         },
        { "incorrect_cvc"       , "stripe.errors.incorrect_cvc"        },
        { "card_declined"       , "stripe.errors.card_declined"        },
        { "processing_error"    , "stripe.errors.processing_error"     }
    };


    //-----------------------------------------------------
    public delegate void OnTokenCreatedDelegate (string token, TokenError error);
    public static event OnTokenCreatedDelegate OnTokenCreated;
    //-----------------------------------------------------
    

    //-----------------------------------------------------
    public class TokenError
    {
        public string code;
        public string description;
        public string cardErrorCode;
    }
    //-----------------------------------------------------


    //-----------------------------------------------------
    [DllImport("__Internal")] private static extern void Stripe_Init(string publicKey);
    [DllImport("__Internal")] private static extern string Stripe_SetupCard(string number, int month, int year, string cvc);
    [DllImport("__Internal")] private static extern void Stripe_CreateToken(string listener, string listenerMethod);
    //-----------------------------------------------------

    private static StripeListener m_stripeListener = null;
    //-----------------------------------------------------


    //-----------------------------------------------------
    public static void Init(string publicKey)
    {
        #if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass stripeJavaWrapper = new AndroidJavaClass("es.belsadex.stripewrapper.StripeWrapper");
        
        stripeJavaWrapper.CallStatic("Init", publicKey);
        #endif

        if (m_stripeListener == null)
        {
            GameObject stripeListenerGameObject = new GameObject(STRIPE_LISTENER_GAMEOBJECT_NAME);
            m_stripeListener = stripeListenerGameObject.AddComponent<StripeListener>(); ;
            GameObject.DontDestroyOnLoad(stripeListenerGameObject);
        }
        
        #if UNITY_IPHONE && !UNITY_EDITOR
        Stripe_Init(publicKey);
        #endif

    }
    //-----------------------------------------------------


    //-----------------------------------------------------
    public static string SetupCard(string number, int month, int year, string cvc) 
    {
        string response = string.Empty;

        #if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass stripeJavaWrapper = new AndroidJavaClass("es.belsadex.stripewrapper.StripeWrapper");
        response = stripeJavaWrapper.CallStatic<string>("SetupCard", number, month, year, cvc);
        #endif

        #if UNITY_IPHONE && !UNITY_EDITOR
        response = Stripe_SetupCard(number, month, year, cvc);
        #endif

        return response;
    }
    //-----------------------------------------------------

    //-----------------------------------------------------
    public static void CreateToken()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass stripeJavaWrapper = new AndroidJavaClass("es.belsadex.stripewrapper.StripeWrapper");
        stripeJavaWrapper.CallStatic("CreateToken", STRIPE_LISTENER_GAMEOBJECT_NAME, CREATE_TOKEN_METHOD);
#endif

#if UNITY_IPHONE && !UNITY_EDITOR
        Stripe_CreateToken(STRIPE_LISTENER_GAMEOBJECT_NAME, CREATE_TOKEN_METHOD);
#endif
    }
    //-----------------------------------------------------


    //-----------------------------------------------------
    public static void DispatchTokenCreated(string token, TokenError error)
    {
        if (OnTokenCreated != null)
        {
            OnTokenCreated(token, error);
        }
    }
    //-----------------------------------------------------


    //-----------------------------------------------------
    public static string GetErrorLocalizationKey(RalrezoIAP.ErrorResult error)
    {
        string localizationKey = null;

        if (error == null)
		{
			error = new RalrezoIAP.ErrorResult();
		}

        if (!m_errorCodes.TryGetValue(error.code, out localizationKey))
        {
            localizationKey = m_errorCodes[UnexpectedError];
        }

        if (error.code == STPCardError && error is StripeError)
        {
            // If this is a card error go deep down to obtain the proper localization error
            StripeError stripeError = (StripeError) error;
            localizationKey = GetCardErrorLocalizationKey(stripeError.GetCardErrorCode());
        }
        
        return localizationKey;
    }
    //-----------------------------------------------------

    //-----------------------------------------------------
    public static string GetCardErrorLocalizationKey(string code)
    {
        string localizationKey = null;

        if (!m_cardErrorCodes.TryGetValue(code, out localizationKey))
        {
            localizationKey = m_errorCodes[UnexpectedError];            
        }

        return localizationKey;
    }
    //-----------------------------------------------------

    //-----------------------------------------------------
    public static void ProcessStripeResponse(string jsonString)
    {
        JSON response = new JSON();
        response.serialized = jsonString;

        string token = response.ToString(PARAM_TOKEN, string.Empty);

        TokenError error = null;

        if (response.fields.ContainsKey(PARAM_ERROR))
        {
            error = new TokenError();

            JSON errorJSON = response.ToJSON(PARAM_ERROR);
            error.code = errorJSON.ToString(PARAM_ERROR_CODE, string.Empty);
            error.description = errorJSON.ToString(PARAM_ERROR_DESCRIPTION, string.Empty);
            error.cardErrorCode = errorJSON.ToString(PARAM_ERROR_CARD_ERROR_CODE, string.Empty);
        }

        DispatchTokenCreated(token, error);
    }
    //-----------------------------------------------------
}
