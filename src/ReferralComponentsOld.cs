/*
 * On Start, shows the WhatsApp button only when the manager reports WhatsApp as installed; the
 * other buttons stay as placed.
 */
using UnityEngine;

public class ReferralComponentsOld : MonoBehaviour
{
  public ReferralControllerOld m_manager;

  public GameObject _facebookButton;
  public GameObject _whatsappButton;
  public GameObject _otherButton;
  public GameObject _doneButton;

  void Start()
  {
    _whatsappButton.SetActive(m_manager.IsWhatsappEnabled());
  }
}
