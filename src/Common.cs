/*
 * Static helpers shared across the game: colors, the screen aspect ratio, a delayed call and a
 * back-key check.
 */
using UnityEngine;
using System.Collections;

public class Common {
	public static Color generalColor;
	public static Color adsPopupColor;
	public static Color adsIconBackgroundColor;
	// Url Facebook
	public const string FACEBOOK_URL = "https://www.facebook.com/belsadex"; 
	// Url Twitter
	public const string TWITTER_URL = "http://www.twitter.com/belsadexgames";
	//Relación entre la anchura y la altura de la pantalla
	public static float ASPECT_RATIO
	{
		get{
			// The casts avoid integer division. For example, 1920x1080 gives 1.78 instead of 1.
			return (float)Screen.width / (float)Screen.height;
		}
	}
	
	/// <summary>
	/// Must be run with StartCoroutine. It calls the function once after delay seconds.
	/// </summary>
	public static IEnumerator functionWithDelay (SimpleFunction function, float delay)
	{
		yield return new WaitForSeconds(delay); 
		function();
	}

	public static float lastBackButtonClick = 0;
	/// <summary>
	/// Time.time is the same throughout a frame, so only the first call in that frame returns true.
	/// </summary>
	public static bool clickBackButton()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(lastBackButtonClick == Time.time)
			{
				return false;
			}else{
				lastBackButtonClick = Time.time;
				return true;
			}
		}

		return false;
	}
}
