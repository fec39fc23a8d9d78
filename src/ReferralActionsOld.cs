/*
 * Forwards UI button callbacks to the assigned ReferralControllerOld, so the manager field has to
 * be set before any button is pressed.
 */
using UnityEngine;

public class ReferralActionsOld : MonoBehaviour
{
    public ReferralControllerOld manager;

    public void OnShareFacebook()
    {
      manager.OnShareFacebook();
    }

    public void OnShareWhatsapp ()
    {
      manager.OnShareWhatsapp();
    }

    public void OnOtherShare()
    {
      manager.OnOtherShare();
    }

    public void OnDone()
    {
      manager.OnDone();
    }
}
