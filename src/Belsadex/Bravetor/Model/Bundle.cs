using System;
using System.Collections.Generic;

namespace Belsadex.Bravetor.Model {
	/// <summary>
	/// Bundle metadata parsed from server JSON; urls maps each platform to its download address,
	/// and entries whose key is not a Platform name are logged and skipped.
	/// </summary>
	[Serializable]
	public class Bundle {

		public enum Platform { Android, iOS, Editor }
		public enum Type { sounds, voices, scene, gaf, other, gaf_sd, gaf_hd, letter, letter_sd, letter_hd}

		public string name;
		public int version;
		public string group;
		public Dictionary<Platform, string> urls;
		public string activityId;

		public Bundle(string activityId ,JSON jsonData)
		{
			this.activityId = activityId;
			SetData(jsonData);
		}

		public void SetData(JSON jsonData) {
			name = jsonData.ToString("name", string.Empty);
			version = jsonData.ToInt("version", 0);

			group = jsonData.ToString("group", string.Empty);
			if(string.IsNullOrEmpty(group)) {
				// With no explicit group, the group is inferred from the name, e.g. "x_gaf_hd"
				// becomes "gaf_hd".
				group = GetMyType(name);
			}
			if (string.IsNullOrEmpty(group)) // letter and words goes within activity class
			{ 
				// Names matching no known suffix become their own group, so group is never empty
				// unless name is.
				group = name;
			}

			urls = new Dictionary<Platform, string>();
			if(jsonData.fields.ContainsKey("urls"))
			{
				Dictionary<string, object> jsonUrls = jsonData.ToJSON("urls").fields;
				foreach(KeyValuePair<string, object> json in jsonUrls){
					try
					{
						// Platform keys are matched case-insensitively, so "ios" and "iOS" both
						// map to Platform.iOS.
						Platform platform = (Platform) Enum.Parse(typeof(Platform), json.Key, true);
						urls.Add(platform, (string)json.Value);
					} catch(Exception err)
					{
						DebugSystem.LogError("Bundle_Set_Data", "Error while parsing bundle url platform (" + err + ")");
					}
				}
			}
		}
		/// <summary>
		/// Only name and version are written back; group, urls and activityId are not serialized.
		/// </summary>
		public JSON ToJSON() {
			JSON json = new JSON() {
				fields = {
					{"name",name},
					{"version",version}
				}
			};
			return json;
		}
		public string GetURL() {
			Platform platform = Platform.Editor;

			// The Editor default is replaced by iOS on an iOS device and by Android elsewhere;
			// null is returned if no URL was given for it.
#if UNITY_IOS && !UNITY_EDITOR
			platform = Platform.iOS;
#else
			platform = Platform.Android;
#endif
			string url = null;
			if (urls.ContainsKey(platform)) {
				url = urls[platform];
			}
			return url;
		}

		private string GetMyType(string name)
		{
			// This first check is case-sensitive, unlike the later ones, so "GAF_hd" falls through
			// to the other suffixes.
			if (name.Contains("gaf"))
			{
				if (name.ToLower().Contains("_hd")) {
					return Type.gaf_hd.ToString();
				}
				else if (name.ToLower().Contains("_sd")){
					return Type.gaf_sd.ToString();
				}
				else 
				{
					return Type.gaf.ToString();
				}
			}
			else if (name.ToLower().Contains("_scene"))
			{
				return Type.scene.ToString();
			} 
			else if (name.ToLower().Contains("_sounds"))
			{
				return Type.sounds.ToString();
			} 
			else if (name.ToLower().Contains("_voices"))
			{
				return Type.voices.ToString();
			}
			else if (name.ToLower().Contains("_other"))
			{
				return Type.other.ToString();
			}
			return null;
		}
	}

}
