using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the kids' home scene ("KidsMode") holds beyond the scene table: its objects under the home (which outlives
/// the scene), the carousels' rects and markers, the video player's plug-in, both eyes, the preview contents,
/// the star of the new-content popup and the LK Live teaser's screens. Run by Host.SceneSetups once the table's objects are built, before their Awake.
/// </summary>
public static class KidsScenes
{
	static GameObject Child(Component parent, string name, params System.Type[] types)
	{
		GameObject go = new GameObject(name, types);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	public static void KidsMode()
	{
		KidsModeController home = Object.FindObjectOfType<KidsModeController>();
		// The home keeps itself across scenes (DontDestroyOnLoad), so the scene's other objects hang under it.
		foreach (string name in new[] { "Actions", "View", "Video", "Tutorial", "Animations", "LeftEye", "RightEye", "ChangeScroll", "Scroll", "History", "Activities" })
			GameObject.Find(name).transform.SetParent(home.transform, false);

		KidsModeScroll scroll = Find<KidsModeScroll>("Scroll");
		scroll.historyScroll = Find<KidsHistoryCarousel>("History");
		scroll.activitiesScroll = Find<KidsActivitiesCarousel>("Activities");
		foreach (KidsActivitiesCarousel carousel in new[] { scroll.historyScroll, scroll.activitiesScroll })
		{
			carousel.viewport.sizeDelta = new Vector2(1600f, 500f);
			carousel.marker.gameObject.AddComponent<Image>();
		}

		KidsModeAnimations animations = Find<KidsModeAnimations>("Animations");
		animations.leftEye = Find<EyeMovement>("LeftEye");
		animations.rightEye = Find<EyeMovement>("RightEye");

		Child(Find<KidsVideoController>("Video"), "Player", typeof(MediaPlayerCtrl));
		Find<KidsModeView>("View").mouthElements = new[] { Child(home, "Mouth", typeof(CanvasGroup)).GetComponent<CanvasGroup>() };

		home.videoMode.content = Preview(home, "VideoMode");
		home.interactableMode.content = Preview(home, "InteractableMode");
		home.premiumMode.content = Preview(home, "PremiumMode");

		// The LK Live teaser's screens (EID244 opens it from this home), as the parents' area lists them.
		ParentsScenes.ForParents();
		// The popup's star prefabs (an array the prefab table can't fill).
		Resources.Load<NewContentController>("UI/UI - New Content").starPrefabs = new[] { Resources.Load<NewContentStar>("UI/UI - New Content/Star") };
	}

	static KidsModeController.PreviewModeContent.Content[] Preview(Component home, string name)
	{
		GameObject mode = Child(home, name);
		return new[] { new KidsModeController.PreviewModeContent.Content { background = Child(mode.transform, "Background"), foreground = Child(mode.transform, "Foreground"), title = Child(mode.transform, "Title", typeof(Text)).GetComponent<Text>() } };
	}
}
