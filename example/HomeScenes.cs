using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the educators' home ("Home") and the storage manager ("DiskManagement") hold beyond the scene table: the home's
/// objects under the home (which outlives the scene), the scroll views' rects and contents, each list's own
/// EducatorsModeScroll, and the prefabs the scenes reference (a topic button, a storage row). Run by Host.SceneSetups
/// once the table's objects are built, before their Awake.
/// </summary>
public static class HomeScenes
{
	// The objects of "Home" (and of "HomeExperiment", the same home with the scroll at the right).
	public static readonly string[] HomeObjects = { "TopicScroll: ScrollSnap, ScrollNotifyVisible", "Content: ActivitiesScrollLayout, EducatorsModeScroll", "Favorites: FavoritesScrollLayout, EducatorsModeScroll", "View: EducatorsModeView", "Actions: EducatorsModeActions", "Components: EducatorsModeComponents", "Home: EducatorsModeController" };
	public static readonly string[] DiskObjects = { "DiskScroll: ScrollNotifyVisible", "DiskComponents: DiskMgrComponents", "DiskActions: DiskMgrActions", "DiskMgr: DiskMgrController" };

	static GameObject Child(Component parent, string name, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// The scene's own instance: the newest, as a home kept from an earlier load may still be alive.
	static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().OrderBy(o => o.GetInstanceID()).Last(); }

	// A prefab the scene references (not loaded by the code from Resources): a template built from these types.
	static GameObject Prefab(string name, params Type[] types)
	{
		return Host.Prefab("Scene prefabs/" + name, types);
	}

	public static void Home()
	{
		// The scene's own parts (a home kept from an earlier load may still be alive: this scene's copy then destroys itself).
		EducatorsModeController home = One<EducatorsModeController>();
		EducatorsModeComponents c = home.components = One<EducatorsModeComponents>();
		home.view = One<EducatorsModeView>();
		home.actions = One<EducatorsModeActions>();
		c.topicScrollSnap = One<ScrollSnap>();
		c.topicScrollNotifyVisible = c.topicScrollSnap.GetComponent<ScrollNotifyVisible>();
		ActivitiesScrollLayout content = c.contentScroll = One<ActivitiesScrollLayout>();
		FavoritesScrollLayout favorites = c.favoritesScroll = One<FavoritesScrollLayout>();
		foreach (Component part in new Component[] { home.view, home.actions, c })
			part.transform.SetParent(home.transform, false);
		// The lists are drawn on the home canvas; the grid shows in the content node, the favourites in theirs.
		foreach (GameObject node in new[] { c.topicScrollSnap.gameObject, c.contentNode, c.favoritesNode })
			node.transform.SetParent(c.homeCanvas.transform, false);
		content.transform.SetParent(c.contentNode.transform, false);
		favorites.transform.SetParent(c.favoritesNode.transform, false);

		ScrollRect topics = c.topicScrollSnap.GetComponent<ScrollRect>();
		topics.content = (RectTransform)Child(topics, "Topics", typeof(RectTransform)).transform;
		((RectTransform)topics.transform).sizeDelta = new Vector2(200f, 1200f);
		c.topicsParent = topics.content;
		c.topicPrefab = Prefab("Topic", typeof(TopicItemController), typeof(LazyloadingComponent), typeof(RectTransform));

		content.scroll = content.GetComponent<EducatorsModeScroll>();
		content.viewport.sizeDelta = new Vector2(900f, 1200f);
		favorites.scroll = favorites.GetComponent<EducatorsModeScroll>();
		favorites.viewport.sizeDelta = new Vector2(900f, 1200f);
	}

	public static void DiskManagement()
	{
		DiskMgrComponents c = One<DiskMgrComponents>();
		c.scrollNotifyVisible = One<ScrollNotifyVisible>();
		c.itemPrefab = Prefab("DiskItem", typeof(DiskItemController), typeof(DiskItemComponents), typeof(DiskItemActions), typeof(DiskItemView), typeof(LazyloadingComponent), typeof(RectTransform));
		c.itemCategories.games = Category(c.scrollNotifyVisible, "Games");
		c.itemCategories.videos = Category(c.scrollNotifyVisible, "Videos");
		c.itemCategories.playlists = Category(c.scrollNotifyVisible, "Playlists");
		GameObject dialog = Child(c, "Dialog", typeof(CanvasGroup));
		c.dialog = new DiskMgrComponents.DeleteDialog { go = dialog, canvasGroup = dialog.GetComponent<CanvasGroup>(), iconForDelete = Child(dialog.transform, "IconForDelete", typeof(Image)).GetComponent<Image>(), iconForCancel = Child(dialog.transform, "IconForCancel", typeof(Image)).GetComponent<Image>(), caseDeleteItem = Child(dialog.transform, "DeleteItem"), caseCancelItem = Child(dialog.transform, "CancelItem"), caseDeleteAll = Child(dialog.transform, "DeleteAll") };
	}

	static DiskMgrComponents.ItemCategories.ItemCategory Category(Component parent, string name)
	{
		GameObject container = Child(parent, name, typeof(RectTransform));
		return new DiskMgrComponents.ItemCategories.ItemCategory { container = container, list = Child(container.transform, "List", typeof(RectTransform)).transform, items = new List<DiskItemController>() };
	}
}
