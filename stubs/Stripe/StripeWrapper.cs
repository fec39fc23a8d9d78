// Stand-in for the native Stripe card plug-in (Java class es.belsadex.stripewrapper.StripeWrapper, reached through the Java bridge): checks the card, and its tokens are declined unless a test completes one.
using System;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace es.belsadex.stripewrapper
{
	public static class StripeWrapper
	{
		public const string JAVA_CLASS = "es.belsadex.stripewrapper.StripeWrapper";

		static string publicKey;
		static bool cardReady;
		static string nextToken;

		// Stand-in only: the next CreateToken for a checked card gives this token (as if the card had been charged), once.
		public static void StandIn_CompleteNextPurchase(string token = "tok_standin") { nextToken = token; }

		// Stand-in only: forget the key, the card and a pending token; answer the Java bridge's calls on the wrapper's class.
		public static void StandIn_Reset()
		{
			publicKey = null; cardReady = false; nextToken = null;
			AndroidJavaObject.StandIn_Classes[JAVA_CLASS] = Call;
		}

		static object Call(string method, object[] args)
		{
			switch (method)
			{
				case "Init": publicKey = (string)args[0]; return null;
				case "SetupCard": return SetupCard((string)args[0], (int)args[1], (int)args[2], (string)args[3]);
				case "CreateToken": CreateToken((string)args[0], (string)args[1]); return null;
			}
			return null;
		}

		// "" for a card that passes the checks, else the card error code of its first bad field.
		static string SetupCard(string number, int month, int year, string cvc)
		{
			cardReady = false;
			string digits = (number ?? string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);
			if (digits.Length < 12 || digits.Length > 19 || !digits.All(char.IsDigit) || !Luhn(digits)) return "invalid_number";
			if (month < 1 || month > 12) return "invalid_expiry_month";
			if (year < 100) year += 2000;
			DateTime now = DateTime.Now;
			if (year < now.Year || year > now.Year + 50) return "invalid_expiry_year";
			if (year == now.Year && month < now.Month) return "invalid_expiry_month";
			if (cvc == null || cvc.Length < 3 || cvc.Length > 4 || !cvc.All(char.IsDigit)) return "invalid_cvc";
			cardReady = true;
			return string.Empty;
		}

		static bool Luhn(string digits)
		{
			int sum = 0;
			for (int i = 0; i < digits.Length; i++)
			{
				int d = digits[digits.Length - 1 - i] - '0';
				if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
				sum += d;
			}
			return sum % 10 == 0;
		}

		// Answers {token} or {error{code, description, cardErrorCode}} to the listener object's method on a later frame.
		static void CreateToken(string listener, string listenerMethod)
		{
			object answer;
			if (string.IsNullOrEmpty(publicKey) || !cardReady)
				answer = new { error = new { code = "50", description = "No key or no checked card", cardErrorCode = string.Empty } };
			else if (nextToken != null)
				answer = new { token = nextToken };
			else
				answer = new { error = new { code = "70", description = "Your card was declined.", cardErrorCode = "card_declined" } };
			nextToken = null;
			string json = JsonSerializer.Serialize(answer);
			StandInLoop.Next(() => { GameObject go = GameObject.Find(listener); if (go != null) go.SendMessage(listenerMethod, json); });
		}
	}
}
