/*
 * Holds one word's id, name, and icon, image and audio URLs, read from a JSON object; any missing
 * key becomes an empty string.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Model
{
	[System.Serializable]
	public class Word
	{
		public string id;
		public string name;
		public string iconURL;
		public string imageURL;
		public string audioURL;
        
		public Word(JSON jsonData){
			SetData(jsonData);
		}

		/// <summary>
		/// A word can be used in a test only when both its image and audio URLs are set; the icon
		/// is not required.
		/// </summary>
		public bool HasAssetsToPlayTest(){
			return !string.IsNullOrEmpty(this.imageURL) && !string.IsNullOrEmpty(this.audioURL);
		}

		void SetData(JSON jsonData){
            id = jsonData.ToString("id", string.Empty);
            name = jsonData.ToString("name", string.Empty);
            iconURL = jsonData.ToString("icon_url", string.Empty);                        
            imageURL = jsonData.ToString("image_url", string.Empty);                        
            audioURL = jsonData.ToString("audio_url", string.Empty);                        
		}
	}
}
