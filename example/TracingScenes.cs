using System.Runtime.CompilerServices;
using Belsadex.Bravetor.WordRecognition;
using FTRuntime;
using UnityEngine;

/// <summary>
/// What the tracing scenes and their prefabs hold beyond Host's tables. Letter tracing ("Traceable"): the camera,
/// the recognition prefab and its margin, letter a's animation references. Word tracing ("WordTracing", the scene a
/// caller of WordRecognitionLauncher would be in): the camera, the launcher's recognition prefab and hint hand,
/// letter t's animation values.
/// </summary>
public static class TracingScenes
{
	[ModuleInitializer]
	internal static void Register()
	{
		Host.SceneSetups["Traceable"] = Traceable;
		Host.SceneSetups["WordTracing"] = WordTracing;
		Host.PrefabSetups["Letters/a"] = LetterA;
		Host.PrefabSetups["Letters/t/animation"] = AnimationT;
	}

	static void Traceable()
	{
		LessonScenes.Camera();
		Resources.Load<LetterRecognitionController>("Letters/Recognition").CameraMargin = 3f;
		UnityEngine.Object.FindObjectOfType<NewTraceable>().RecognitionPrefab = Resources.Load<GameObject>("Letters/Recognition");
	}

	// Letter a's prefab (its letter.asset in bundle "a" names it): the data and the audio follow the letter's animation.
	static void LetterA(string path)
	{
		GameObject letter = Resources.Load<GameObject>(path);
		SwfClipController anim = letter.GetComponentInChildren<SwfClipController>(true);
		letter.GetComponent<LetterRecognitionData>().Animation = anim;
		letter.GetComponent<LetterAudio>().Animation = anim.GetComponent<SwfClip>();
	}

	static void WordTracing()
	{
		LessonScenes.Camera();
		WordRecognitionLauncher launcher = UnityEngine.Object.FindObjectOfType<WordRecognitionLauncher>();
		launcher.m_wordRecognition = WordRecognition();
		// The hint hand: its finger, hidden, shows while HandTimeout (off in the prefab) is on and no finger is down.
		launcher.m_hand = Host.Prefab("WordRecognition/Hand", typeof(HandTimeout));
		launcher.m_hand.GetComponent<HandTimeout>().enabled = false;
		GameObject finger = Host.Prefab("WordRecognition/Hand/Finger", typeof(SpriteRenderer));
		finger.transform.SetParent(launcher.m_hand.transform, false);
		finger.SetActive(false);
	}

	// The recognition prefab: its own main camera (the app's is off meanwhile) and the mask's brush camera, the brushes,
	// the dots that show the stroke and the next arrow (a tap sends "click" to its WordRecognitionNextButton); the quad
	// and the dots' parent are its blank children.
	static GameObject WordRecognition()
	{
		GameObject prefab = Host.Prefab("WordRecognition/WordRecognition", typeof(WordRecognitionManager));
		WordRecognitionManager m = prefab.GetComponent<WordRecognitionManager>();
		m.m_cameraMain.tag = "MainCamera";
		foreach (Camera c in new[] { m.m_cameraMain, m.m_cameraBrush })
		{
			c.orthographic = true;
			c.orthographicSize = 5f;
			c.transform.localPosition = new Vector3(0f, 0f, -10f);
		}
		m.m_brushColor = Color.blue;
		m.normalPrePointColor = Color.white;
		m.lastPrePointColor = Color.green;
		m.m_brushVisible = Host.Prefab("WordRecognition/Brush", typeof(SpriteRenderer));
		m.m_brushPaint = Host.Prefab("WordRecognition/BrushPaint", typeof(SpriteRenderer));
		m.m_pointPreAction = Host.Prefab("WordRecognition/PrePoint", typeof(SpriteRenderer));
		m.m_nextArrow = Host.Prefab("WordRecognition/NextArrow", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(WordRecognitionNextButton), typeof(Belsadex.Utilities.Button));
		m.m_nextArrow.GetComponent<Belsadex.Utilities.Button>().listener = m.m_nextArrow;
		return prefab;
	}

	// Letter t's animation: the GAF clip of the bundle's t_animation.asset, the letter's sound t.mp3.
	static void AnimationT(string path)
	{
		GameObject anim = Resources.Load<GameObject>(path);
		anim.GetComponent<WordRecognitionAnimatorController>().soundName = "t.mp3";
		anim.GetComponentInChildren<WordRecognitionGaf>(true).m_nameAsset = "t_animation.asset";
	}
}
