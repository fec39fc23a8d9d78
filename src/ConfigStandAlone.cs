/*
 * Keeps a standalone configuration in a Unity component that is created on first access and kept
 * alive across scene loads. Init rebuilds the lesson lists from a JSON object and copies the first
 * scene, the payment entries, the unlock-all product, the minimum version and the default product,
 * leaving each field unchanged when its key is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigStandAlone : MonoBehaviour 
{
	public List<string> LessonsUnlocked;
	public List<string> LessonsLocked;

	public JSON[] Payment;

	public string LoadSceneWhenLogged = string.Empty;
	public string IAPUnlockAllGames = string.Empty;
	public string PaymentDefaultProduct = string.Empty;
	public string MinimunVersion = string.Empty;

	public static ConfigStandAlone instance
	{
		get
		{
			// The first access builds a new GameObject named ConfigStandAlone, attaches this
			// component to it and marks it DontDestroyOnLoad.
			if(_instance == null)
			{
				GameObject myGO = new GameObject("ConfigStandAlone");
				_instance = myGO.AddComponent<ConfigStandAlone>();
				DontDestroyOnLoad(myGO);
			}

			return _instance;
		}
	}
	private static ConfigStandAlone _instance = null;

	private void Init( JSON saConfig  )
	{
		LessonsUnlocked = new List<string>();
		LessonsLocked = new List<string>();

		var json = saConfig.fields;

		if( json.ContainsKey("unlockedLessons")) 
		{
			string[] array = saConfig.ToArray<string>("unlockedLessons");
			for (int i = 0; i < array.Length; i++) 
			{
				LessonsUnlocked.Add(array[i]);
			}
		}
		
		if( json.ContainsKey("lockedLessons")) 
		{
			string[] array = saConfig.ToArray<string>("lockedLessons");
			for (int i = 0; i < array.Length; i++) 
			{
				LessonsLocked.Add(array[i]);
			}
		}
		
		if( json.ContainsKey("firstScene"))
		{
			LoadSceneWhenLogged = saConfig.ToString("firstScene", string.Empty);
		}
		
		if( json.ContainsKey("payment"))
		{
			Payment = saConfig.ToArray<JSON>("payment");
		}

		if (json.ContainsKey("iapUnlockAllGames"))
		{
			IAPUnlockAllGames = saConfig.ToString("iapUnlockAllGames", string.Empty);
		}

		if(json.ContainsKey("minimunVersion"))
		{
			MinimunVersion = saConfig.ToString("minimunVersion", string.Empty);
		}

		if( json.ContainsKey("paymentDefaultProduct"))
		{
			// Only the google entry is read, whatever the platform.
			PaymentDefaultProduct = saConfig.ToJSON("paymentDefaultProduct").ToString("google", string.Empty);
		}
	}

	public bool IsLessonUnlocked(string lessonID)
	{
		// Only the unlocked list is consulted; LessonsLocked plays no part here.
		return LessonsUnlocked.Contains(lessonID);
	}

}
