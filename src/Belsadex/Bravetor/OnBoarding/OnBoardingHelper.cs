using System.Collections.Generic;

namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// Turns app and server error codes into the texts shown under the onboarding fields.
	/// </summary>
	public static class OnBoardingHelper
	{
		public const int CONNECTION_ERROR = 998;
		public const string SERVER_ERROR_KEY = "onBoarding.serverError.";
		public const string SERVER_ERROR_GENERIC_KEY = "onBoarding.serverError.generic";

		private static readonly Dictionary<AppCode, string> m_appKeys = new Dictionary<AppCode, string>
		{
			{ AppCode.EMPTY_EMAIL, "onBoarding.emailInputErrorEmpty" },
			{ AppCode.EMAIL_NOT_VALID, "onBoarding.emailInputErrorNotValid" },
			{ AppCode.EMPTY_PASSWORD, "onBoarding.passwordInputErrorEmpty" },
			{ AppCode.PASSWORD_NOT_VALID, "onBoarding.passwordInputErrorNotValid" }
		};

		public static string AppResponseToString(AppCode code)
		{
			return Localization.GetText(m_appKeys[code]);
		}

		/// <summary>
		/// Localized, each code reads the text "onBoarding.serverError.&lt;code&gt;" (the generic one
		/// when it has none) and the texts are joined by line breaks; not localized, the codes are
		/// joined by commas, as analytics reasons.
		/// </summary>
		public static string ServerResponseToString(int[] errors, bool localized)
		{
			if (errors == null || errors.Length == 0)
			{
				errors = new int[] { CONNECTION_ERROR };
			}

			List<string> texts = new List<string>();
			foreach (int code in errors)
			{
				string text = code.ToString();
				if (localized)
				{
					text = Localization.HasText(SERVER_ERROR_KEY + code) ? Localization.GetText(SERVER_ERROR_KEY + code) : Localization.GetText(SERVER_ERROR_GENERIC_KEY);
				}
				if (!texts.Contains(text))
				{
					texts.Add(text);
				}
			}
			return string.Join(localized ? "\n" : ",", texts.ToArray());
		}
	}
}
