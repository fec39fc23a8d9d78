/*
 * Models an activity whose content is only a web address, read from the url field of its JSON.
 * Playing it first shows the parental-control gate and opens the address in the system browser
 * only when the gate succeeds. With nothing to download, it builds no batch and reports itself
 * ready.
 */
using static Belsadex.Bravetor.Analytics.Events;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Model;
using UnityEngine;

public class ActivityAdditionalMaterial : ActivityInterface
{
    private string _url;
    public string URL
    {
        get
        {
            return _url;
        }
    }

    public ActivityAdditionalMaterial(CategoryMgr mngr) : base(mngr)
    {
    }

    protected override void FillActivity(JSON js)
    {
        _url = js.ToString("url");
    }

    public override void PlayActivity()
    {
        ParentalControl.Create((success, parameters) =>
        {
            // The gate result is sent to analytics before the branch, so failed attempts are
            // recorded too.
            Home.SendActivityParentalControl("launcher", success);
            if (success)
            {
                Application.OpenURL(_url);
            }
        });
    }

    public override ResourcesMgr.BatchObject CreateBatch()
    {
        return null;
    }

    public override void Download(bool onlyDownload = false)
    {
        Logs.SendLogInfo("Additional material activity - download", "This will never be called");
    }

    public override void UpdateDownloadStatus()
    {
        // No download step, so the status goes straight to READY.
        downloadStatus = DownloadStatus.READY;
    }

    public override void Dispose()
    {
        
    }
}
