/*
 * A persistent singleton that picks the voice language and builds bundle paths for voice clips. On
 * first launch, or when no language is saved, Awake either opens the selection popup prefab or
 * takes the device language. setLang and setDefaultLanguage store the choice in PlayerPrefs under
 * VOICE_SELECTED. loadVoice reads only the static lang, so it works without an instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Voices : MonoBehaviour
{
	public static Voices instance;

	public bool startPopUp = true;

	public bool portuguese = true;

	public static Dictionary<int, string> dic = new Dictionary<int, string>
	{
		{
			0,
			"en"
		},
		{
			1,
			"es"
		},
		{
			2,
			"zh"
		},
		{
			3,
			"pt"
		}
	};

	public static string lang = "en";

	private static string _lang;

	public static void setLang(Voices.VoicesLang language)
	{
		// Any value outside the four enum entries falls back to the device language.
		if ((int)language < 0 || (int)language > 3)
		{
			Voices.setDefaultLanguage();
		}
		else
		{
			Voices.lang = Voices.dic[(int)language];
		}
		PlayerPrefs.SetString("VOICE_SELECTED", Voices.lang);
	}

	private void Awake()
	{
		if (Voices.instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			Voices.instance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			Voices.lang = PlayerPrefs.GetString("VOICE_SELECTED");
			// GetInt returns 0 for a missing key, so only the very first run sets the flag.
			bool firstTime = PlayerPrefs.GetInt("VOICES_FIRST_TIME") == 0;
			if (firstTime)
			{
				PlayerPrefs.SetInt("VOICES_FIRST_TIME", 1);
			}
			else if (!String.IsNullOrEmpty(Voices.lang))
			{
				return;
			}
			if (this.startPopUp)
			{
				this.makeSelectVoicePopup();
			}
			else
			{
				Voices.setDefaultLanguage();
			}
		}
	}

	public static void setDefaultLanguage()
	{
		string deviceISOCode = Localization.deviceISOCode;
		// The Chinese variants are kept as they are, so lang can be "zh-hans" or "zh-hant", which
		// are not among dic's codes.
		if (!(deviceISOCode == "zh") && !(deviceISOCode == "zh-hans") && !(deviceISOCode == "zh-hant") && !(deviceISOCode == "es") && !(deviceISOCode == "pt"))
		{
			deviceISOCode = "en";
		}
		Voices.lang = deviceISOCode;
		PlayerPrefs.SetString("VOICE_SELECTED", Voices.lang);
	}

	private void makeSelectVoicePopup()
	{
		GameObject original = Resources.Load<GameObject>("Prefabs/SelectLanguagePopUp");
		UnityEngine.Object.Instantiate(original);
	}

	private void OnDestroy()
	{
		if (Voices.instance == this)
		{
			Voices.instance = null;
		}
	}

	public static AudioClip loadVoice(string voiceName, string format = ".wav")
	{
        // For example, lang "es" and name "hello" give
        // "Assets/Audio/Voices/Resources/es/hello.wav" in the voices bundle.
        string assetName = "Assets/Audio/Voices/Resources/" + Voices.lang + "/" + voiceName + format;
        return ResourcesMgr.instance.LoadFromBundle<AudioClip>(assetName, Belsadex.Bravetor.Model.Bundle.Type.voices);
	}

	public enum VoicesLang
	{
		english,
		spanish,
		chinese,
		portuguese
	}
}
