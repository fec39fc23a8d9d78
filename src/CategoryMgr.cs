/*
 * Holds one category of a topic, filled from a JSON object with its id, order, icon, name,
 * translation key, colors and a list of activities built through ActivityInterface.Factory. Fill
 * must run before the getters or batch methods, since _activities stays null until then. The batch
 * methods gather download URLs by combining the category icon with the matching batch from each
 * activity.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CategoryMgr {

	private string _id;
	private string _iconURL;
	private Color _bgColor;
	private Color _textColor;
	private string _name;
	private string _keyTranslate;
	private int _order;
	private List<ActivityInterface> _activities;
	/// <summary>
	/// Set once by the constructor; TopicMgr.Fill passes itself in when it creates each category.
	/// </summary>
	public TopicMgr _topicManager;

	public CategoryMgr(TopicMgr t) {
		this._topicManager = t;
	}

	public string ID {	get { return _id;}	}
	public string IconURL { get { return _iconURL; } }
	public Color ColorBackground { get { return _bgColor; } }
	public Color ColorText { get { return _textColor; } }
	public string Name { get { return _name; } }
	public string KeyTranslate {
		get { return this._keyTranslate; }
	}
	public int Order {
		get {
			return this._order;
		}
	}
	public List<ActivityInterface> Activities { get { return _activities; } }

	public void Fill(JSON js)
	{
		this._id = js.ToString("id",string.Empty);
		this._order = js.ToInt("order",0);
		this._iconURL = js.ToString("iconUrl",string.Empty);
		this._name = js.ToString("name",string.Empty);
		this._keyTranslate = js.ToString("keyToTranslate",string.Empty);
		// Both colors are parsed inside callbacks handed to RalrezoManager.RunOnMainThread rather
		// than inline.
		RalrezoManager.RunOnMainThread( ()=>{
			ColorUtility.TryParseHtmlString(js.ToString("bgColor",String.Empty),out this._bgColor);
		});
		RalrezoManager.RunOnMainThread( ()=>{
			ColorUtility.TryParseHtmlString(js.ToString("textColor",String.Empty),out this._textColor);
		});

		_activities = new List<ActivityInterface>();
		JSON[] activities = js.ToArray<JSON>("activities");
		// Printables are hidden only when the "printables" feature has hideActivities set to true;
		// the type check lowercases first, so "Printable" is dropped too.
		bool hidePrintables = ConfigJSONReader.getFeature("printables").ToBoolean("hideActivities", false);
		for (int i = 0; i < activities.Length; i++) {
			ActivityInterface activity = ActivityInterface.Factory(activities[i].ToString("type", string.Empty), this);
			// A type the factory does not recognise yields null and is skipped before Fill runs.
			if(activity == null)
			{
				continue;
			}
			activity.Fill(activities[i]);

			if (activity.Type.ToLower() == "printable" && hidePrintables)
			{
				continue;
			}

			_activities.Add(activity);
		}
		// List.Sort is not stable, so activities that share an Order may end up in any relative
		// order.
		this._activities.Sort ((ActivityInterface a1, ActivityInterface a2)=>{
			return a1.Order.CompareTo(a2.Order);
		});
	}

	/// <summary>
	/// Linear search that returns the first activity with this ID, or null if none matches.
	/// </summary>
	public ActivityInterface GetActivity(string id)
	{
		for (int i = 0; i < this._activities.Count; i++) {
			ActivityInterface act = this._activities[i];
			if(act.ID == id)
			{
				return act;
			}
		}

		return null;
	}

	public ResourcesMgr.BatchObject GetBatchUI() {
		ResourcesMgr.BatchObject b = ResourcesMgr.instance.CreateBatch();
		b.AddURL(this._iconURL, DownloaderMgr.TypeResource.IMAGE);
		return b;
	}
	
	/// <summary>
	/// Own icon plus each activity's full batch; GetBatchAllUI takes only each activity's UI batch,
	/// and GetBatchAllContent leaves out the category icon and uses each activity's GetBatch.
	/// </summary>
	public ResourcesMgr.BatchObject GetBatchAll() {
		ResourcesMgr.BatchObject b = GetBatchUI();
		for (int i = 0; i < this._activities.Count; i++) {
			b.AddBatch(this._activities[i].GetBatchAll());
		}
		return b;
	}
	
	public ResourcesMgr.BatchObject GetBatchAllUI() {
		ResourcesMgr.BatchObject b = GetBatchUI();
		for (int i = 0; i < this._activities.Count; i++) {
			b.AddBatch(this._activities[i].GetBatchUI());
		}
		return b;
	}
	
	public ResourcesMgr.BatchObject GetBatchAllContent() {
		ResourcesMgr.BatchObject b = ResourcesMgr.instance.CreateBatch();
		for (int i = 0; i < this._activities.Count; i++) {
			b.AddBatch(this._activities[i].GetBatch());
		}
		return b;
	}
}
