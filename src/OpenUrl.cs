/*
 * Opens a URL directly, or only after ParentalControl.Create reports success through its callback.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {
	public OpenUrl(){
	
	}
	public void OpenURL(string url){
		Application.OpenURL (url);
	}
	public void OpenURLWithParentalControl(string url){
		ParentalControl.Create (delegate(bool success, object[] parameters) {
			if(success){
				Application.OpenURL (url);
			}
		}, new object[0]);
	}

}
