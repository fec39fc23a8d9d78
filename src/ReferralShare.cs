/*
 * Share channels used by ReferralController: mail, Facebook, WhatsApp and a generic Android send
 * intent. Each channel builds its text from ReferralMgr's per-channel text and URL: #URL# becomes
 * the channel link, and #USERID# inside that link becomes the current user's ID. Mail, WhatsApp
 * and the Android intent log a share-sent event tagged with the controller's source when tapped;
 * Facebook logs it only after a post ID comes back.
 */
using UnityEngine;
using Belsadex.Bravetor.Analytics;
using Facebook.Unity;
using System;

public class ReferralShare : MonoBehaviour
{
  public ReferralController controller;

  #region share strategies

  public void ShareOnMail()
  {
    Events.Referral.SendShareSent("email", controller.Source);

    // URL escaping turns spaces into '+', so '+' is then rewritten to %20. For example, "Join me"
    // becomes "Join+me" and then "Join%20me".
    string subject = WWW.EscapeURL(ReferralMgr.GetInstance().GetText("email_subject"));
    string body = WWW.EscapeURL(ReferralMgr.GetInstance().GetText("email_body").Replace("#URL#", GetURL("email")));

    body = body.Replace("+", "%20");
    subject = subject.Replace("+", "%20");

    Application.OpenURL(string.Format("mailto:?subject={0}&body={1}", subject, body));
  }

  public void ShareOnFacebook()
  {
    FB.ShareLink(
      new Uri(GetURL("facebook")),
      Localization.GetText("referral.shareFBTitle"), 
      Localization.GetText("referral.shareFBBody"), 
      new Uri(GetURL("facebookImage")), 
      ShareFBCallback
    );
  }
  /// <summary>
  /// Callback triggered after a user shares a link to Facebook.
  /// </summary>
  /// <param name="result">Result.</param>
  private void ShareFBCallback (IShareResult result)
  {
    // Only a result with a post ID sends the share-sent event. A cancel or an error is only
    // logged, and a result with neither an error nor a post ID does nothing.
    if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) 
    {
      UnityEngine.Debug.Log ("ShareLink Error: "+result.Error);
    } 
    else if (!String.IsNullOrEmpty(result.PostId)) 
    {
      Events.Referral.SendShareSent("fb", controller.Source);
      UnityEngine.Debug.Log ("ShareLink success! with postID: " + result.PostId);
    } 
  }

  public void ShareOnWhatsApp()
  {
    Events.Referral.SendShareSent("whatsapp", controller.Source);

    string cuerpo = WWW.EscapeURL(ReferralMgr.GetInstance().GetText("whatsapp").Replace("#URL#", GetURL("whatsapp")));

    cuerpo = cuerpo.Replace("+", "%20");

    Application.OpenURL("whatsapp://send?text=" + cuerpo); 

    DebugSystem.Log("Send by whatsapp => " + cuerpo); 
  }

  public bool IsWhatsappEnabled()
  {
    return AppInstalled.IsAppInstalled("whatsapp://", "com.whatsapp");
  }

  public void ShareOnOther()
  {
    Events.Referral.SendShareSent("other", controller.Source);

    // Not URL-escaped, since this text goes straight into the intent's EXTRA_TEXT.
    string cuerpo = ReferralMgr.GetInstance().GetText("other").Replace("#URL#", GetURL("other"));

    cuerpo = cuerpo.Replace("+", "%20");

    DebugSystem.Log("Send by other => " + cuerpo); 

    AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
    AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

    intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
    intentObject.Call<AndroidJavaObject>("setType", "text/plain");
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), cuerpo);



    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

    // Starts the share activity from Unity's current Android activity.
    currentActivity.Call("startActivity", intentObject);
  }

  #endregion

  #region private

  /// <summary>
  /// Gets the per-channel URL from ReferralMgr and fills in #USERID#. The channel keys used here
  /// are email, facebook, facebookImage, whatsapp and other.
  /// </summary>
  string GetURL(string source)
  {
    var result = ReferralMgr.GetInstance().GetUrl(source);

    return result.Replace("#USERID#", RalrezoManager.GetInstance().user.id);
  }

  #endregion
}
