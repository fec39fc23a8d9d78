/*
 * Holds serialized scene references that ReferralController drives: the two canvas groups it
 * toggles for the rewarded and non-rewarded states, a set of share buttons for each state, and the
 * days-left slider with its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReferralComponents : MonoBehaviour
{
  [Header("Canvas")]
  public CanvasGroup canvasNoRewarded;
  public CanvasGroup canvasRewarded;

  [Header("Buttons")]
  public Buttons noRewardedButtons;
  public Buttons rewardedButtons;

  [Header("Slider")]
  public Slider daysLeftSlider;

  [Header("Texts")]
  public Text sliderText;

  [System.Serializable]
  public struct Buttons
  {
    public GameObject buttonFacebook;
    public GameObject buttonEmail;
    public GameObject buttonWhatsApp;
    public GameObject buttonOther;
  }
}
