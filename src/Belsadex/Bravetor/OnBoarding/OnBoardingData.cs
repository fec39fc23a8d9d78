/*
 * Static checks of typed email and password, which the manager runs before any request is sent.
 */
using System.Text.RegularExpressions;

namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// Input rules of the email and password fields.
	/// </summary>
	public static class OnBoardingData
	{
		public const int PASSWORD_MIN_LENGTH = 6;

		private static readonly Regex m_emailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		public static bool ValidateEmail(string email)
		{
			return !string.IsNullOrEmpty(email) && m_emailRegex.IsMatch(email.Trim());
		}

		public static bool ValidatePassword(string password)
		{
			// Trimming must not shorten the text, so leading or trailing whitespace fails: "
			// abcdef" has 7 characters but is rejected.
			return !string.IsNullOrEmpty(password) && password.Length >= PASSWORD_MIN_LENGTH && password.Trim().Length == password.Length;
		}
	}
}
