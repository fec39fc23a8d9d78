/*
 * Builds the app's topic tree from a JSON array: each TopicMgr fills its categories, and each
 * CategoryMgr fills its activities. instantiate is the entry point; it stores the sorted list in
 * AppController._topics, then triggers the activity read, the first downloads and the per-activity
 * always-download check, in that order. The static batch methods and GetNumber read that stored
 * list, while the instance batch methods combine a topic's icon and tile with its categories'
 * batches.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class TopicMgr {

	/// <summary>
	/// Upper bound on how many activities get their UI batch downloaded up front by
	/// DownloadFirstTimeAssets.
	/// </summary>
	private const int FIRST_ACTIVITIES_UI_DOWNLOAD = 10;

	private string _id;
	private string _iconURL, _tileURL;
	private Color _primaryColor;
	private Color _secondaryColor;
	private Color _shadowColor;
	private string _name;
	private string _keyTranslate;
	private int _order;
	private List<CategoryMgr> _categories;

	public TopicMgr() {
		
	}

	public string ID {	get { return _id;}	}
	public string IconURL { get { return _iconURL;} }
	public string TileURL { get { return _tileURL;} }
	public Color PrimaryColor { get { return _primaryColor; } }
	public Color SecondaryColor { get { return _secondaryColor; } }
	public Color ShadowColor { get { return _shadowColor; } }
	public string Name { get { return _name;} }
	public string KeyTranslate {
		get { return this._keyTranslate; }
	}
	public int Order {
		get { return this._order; }
	}
	public List<CategoryMgr> Categories { get { return _categories;} }

	/// <summary>
	/// Replaces AppController's topic list; the caller's array is reordered in place as a side
	/// effect.
	/// </summary>
	public static void instantiate(JSON[] js) {
		List<TopicMgr> topics = new List<TopicMgr> ();
		// Entries without an order key sort last through int.MaxValue, so orders 2, none and 1
		// become 1, 2, none; Array.Sort is not stable, so equal orders keep no fixed sequence.
		Array.Sort (js, (JSON x, JSON y) => {
			int firstOrder = x.fields.ContainsKey("order") ? x.ToInt ("order",0) :  int.MaxValue;
			int secondOrder = y.fields.ContainsKey("order") ? y.ToInt ("order",0) :  int.MaxValue;
			return firstOrder.CompareTo(secondOrder);});

		for (int i = 0; i < js.Length; i++) {
			TopicMgr topic = new TopicMgr();
			topic.Fill(js[i]);
			topics.Add(topic);
		}
		
		// Stored before the later steps; GetNumber and the static GetTopicsBatch methods read
		// topics only from here.
		AppController.GetInstance()._topics = topics;

		// THIS LINE READS ALL ACTIVITIES FOR APP AND SAVE TO STATIC VARIABLE FOR APPCONTROLLER.GETINSTANCE().ACTIVITIES
		AppController.GetInstance ()._readAllActivities ();

		DownloadFirstTimeAssets(topics);

		CheckAlwaysDownload (topics);
	}

	/// <summary>
	/// Downloads the first time assets.
	/// </summary>
	/// <param name="topics">Topics.</param>
	public static void DownloadFirstTimeAssets(List<TopicMgr> topics)
	{
		// The activity list comes from AppController, not from the topics argument.
		List<ActivityInterface> activities = AppController.GetInstance().GetActivities(true, false, true);
		int max = Mathf.Min(FIRST_ACTIVITIES_UI_DOWNLOAD, activities.Count);
		// download 10 first activities to try avoid waiting for first activity.
		for(int i = 0; i < max; i++)
		{
			// With 25 activities only the first 10 get a UI batch; with 4, all 4 do.
			activities[i].GetBatchUI().Download();
		}
		for (int i = 0; i < topics.Count; i++) {
			TopicMgr topic = topics[i];
			topic.DownloadIcon();
		}
		// Every icon is requested before any tile, since the icon loop runs to the end first.
		for (int i = 0; i < topics.Count; i++) {
			TopicMgr topic = topics[i];
			topic.DownloadTile();
		}
	}

	/// <summary>
	/// Each of the three static batch methods walks AppController._topics and merges one kind of
	/// batch per topic into a fresh batch.
	/// </summary>
	public static ResourcesMgr.BatchObject GetTopicsBatchAll() {
		ResourcesMgr.BatchObject b = ResourcesMgr.instance.CreateBatch();
		List<TopicMgr> topics = AppController.GetInstance()._topics;
		for (int i = 0; i < topics.Count; i++) {
			b.AddBatch(topics[i].GetBatchAll());
		}
		return b;
	}
	
	public static ResourcesMgr.BatchObject GetTopicsBatchAllUI() {
		ResourcesMgr.BatchObject b = ResourcesMgr.instance.CreateBatch();
		List<TopicMgr> topics = AppController.GetInstance()._topics;
		for (int i = 0; i < topics.Count; i++) {
			b.AddBatch(topics[i].GetBatchAllUI());
		}
		return b;
	}
	
	public static ResourcesMgr.BatchObject GetTopicsBatchAllContent() {
		ResourcesMgr.BatchObject b = ResourcesMgr.instance.CreateBatch();
		List<TopicMgr> topics = AppController.GetInstance()._topics;
		for (int i = 0; i < topics.Count; i++) {
			b.AddBatch(topics[i].GetBatchAllContent());
		}
		return b;
	}

	/// <summary>
	/// Visits every activity of every category of every topic passed in, in list order.
	/// </summary>
	public static void CheckAlwaysDownload(List<TopicMgr> topics){

		for (int i = 0; i < topics.Count; i++) {
			for (int x = 0; x < topics[i].Categories.Count; x++) {
				for (int j = 0; j < topics[i].Categories[x].Activities.Count; j++) {
					topics[i].Categories[x].Activities[j].CheckAlwaysDownload();
				}
			}
		}

	}

	public void Fill(JSON js)
	{
		this._id = js.ToString("id",string.Empty);
		// A missing order reads as 0 here, while instantiate sorted a missing order last, so such
		// a topic sits at the end of the list but reports Order 0.
		this._order = js.ToInt("order",0);
		this._iconURL = js.ToString("iconUrl",string.Empty);
		this._tileURL = js.ToString("tileUrl",string.Empty);
		this._name = js.ToString("name",string.Empty);
		this._keyTranslate = js.ToString("keyToTranslate",string.Empty);
		// The three colors are parsed inside RunOnMainThread callbacks, as in CategoryMgr.Fill.
		RalrezoManager.RunOnMainThread( ()=>{
		ColorUtility.TryParseHtmlString(js.ToString("primaryColor",String.Empty),out this._primaryColor);
		});
		RalrezoManager.RunOnMainThread( ()=>{
		ColorUtility.TryParseHtmlString(js.ToString("secondaryColor",String.Empty), out this._secondaryColor);
		});
		RalrezoManager.RunOnMainThread( ()=>{
		ColorUtility.TryParseHtmlString(js.ToString("shadowColor",String.Empty),out this._shadowColor);
		});
		this._categories = new List<CategoryMgr>();
		JSON[] categories = js.ToArray<JSON>("categories");
		for (int i = 0; i < categories.Length; i++) {
			// Each category gets this topic as its _topicManager before it is filled.
			CategoryMgr cat = new CategoryMgr(this);
			cat.Fill(categories[i]);
			this._categories.Add(cat);
		}
		// Categories are sorted by Order only after all are filled; the sort is not stable.
		this._categories.Sort ((CategoryMgr c1, CategoryMgr c2)=>{
			return c1.Order.CompareTo(c2.Order);
		});
	}

	public CategoryMgr GetCategory(string id)
	{
		for (int i = 0; i < this._categories.Count; i++) {
			CategoryMgr cat = this._categories[i];
			if(cat.ID == id)
			{
				return cat;
			}
		}

		return null;
	}

	/// <summary>
	/// Searches categories in sorted order and returns the first match, so a duplicated activity id
	/// resolves to the earliest category.
	/// </summary>
	public ActivityInterface GetActivity(string activity_id) {
		for(int i = 0; i < this._categories.Count; i++) {
			CategoryMgr cat = this._categories[i];
			ActivityInterface activity = cat.GetActivity(activity_id);
			if(activity != null)
			{
				return activity;
			}
		}

		return null;
	}

	/// <summary>
	/// Flattens into a new list, by category order and then by activity order; changing the list
	/// does not affect the categories.
	/// </summary>
	public List<ActivityInterface> GetAllActivities() {
		List<ActivityInterface> acts = new List<ActivityInterface>();
		for (int i = 0; i < this.Categories.Count; i++) {
			for (int j = 0; j < this.Categories[i].Activities.Count; j++) {
				acts.Add(this.Categories[i].Activities[j]);
			}
		}
		return acts;
	}

	/// <summary>
	/// 1-based position in AppController._topics, so the third topic gives 3; a topic missing from
	/// that list gives 0, because IndexOf returns -1.
	/// </summary>
	public int GetNumber() {
		return AppController.GetInstance()._topics.IndexOf(this)+1;
	}

	/// <summary>
	/// Icon and tile only; GetBatchAll adds each category's full batch, GetBatchAllUI their UI
	/// batches, and GetBatchAllContent only their content, without these two images.
	/// </summary>
	public ResourcesMgr.BatchObject GetBatchUI() {
		ResourcesMgr.BatchObject b = ResourcesMgr.instance.CreateBatch();
		b.AddURL(this._iconURL, DownloaderMgr.TypeResource.IMAGE);
		b.AddURL(this._tileURL, DownloaderMgr.TypeResource.IMAGE);
		return b;
	}
	
	public ResourcesMgr.BatchObject GetBatchAll() {
		ResourcesMgr.BatchObject b = GetBatchUI();
		for (int i = 0; i < this.Categories.Count; i++) {
			b.AddBatch(this.Categories[i].GetBatchAll());
		}
		return b;
	}
	
	public ResourcesMgr.BatchObject GetBatchAllUI() {
		ResourcesMgr.BatchObject b = GetBatchUI();
		for (int i = 0; i < this.Categories.Count; i++) {
			b.AddBatch(this.Categories[i].GetBatchAllUI());
		}
		return b;
	}
	
	public ResourcesMgr.BatchObject GetBatchAllContent() {
		ResourcesMgr.BatchObject b = ResourcesMgr.instance.CreateBatch();
		for (int i = 0; i < this.Categories.Count; i++) {
			b.AddBatch(this.Categories[i].GetBatchAllContent());
		}
		return b;
	}

	/// <summary>
	/// Loads the single image directly instead of through a batch; DownloadTile does the same for
	/// the tile URL.
	/// </summary>
	public void DownloadIcon() {
		ResourcesMgr.instance.LoadFromURL(this._iconURL, DownloaderMgr.TypeResource.IMAGE, null, true);
	}

	public void DownloadTile() {
		ResourcesMgr.instance.LoadFromURL(this._tileURL, DownloaderMgr.TypeResource.IMAGE, null, true);
	}
}
