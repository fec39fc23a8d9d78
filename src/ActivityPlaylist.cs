/*
 * Represents an activity made of other activities, listed by ID under activity_data.playlist. Its
 * download batch gathers every listed activity's download requests, and its play list resolves
 * each ID through AppController in the listed order.
 */
using Belsadex.Bravetor.Analytics;
using System.Collections.Generic;

public class ActivityPlaylist : ActivityInterface
{
    string[] _playlist;

    public ActivityPlaylist(CategoryMgr mngr) : base(mngr) {}

    //Fill playlist
    protected override void FillActivity(JSON js)
    {
        JSON jsonData = js.ToJSON("activity_data");
        _playlist = jsonData.ToArray<string>("playlist");
    }

    /// <summary>
    /// Copies each request's URL and type into a new batch rather than nesting the child batches;
    /// this also creates each child's cached batch.
    /// </summary>
    public override ResourcesMgr.BatchObject CreateBatch()
    {
        ResourcesMgr.BatchObject batch = ResourcesMgr.instance.CreateBatch();

        for (int i = 0; i < _playlist.Length; i++)
        {
            ResourcesMgr.BatchObject auxBatch = AppController.GetInstance().GetActivity(_playlist[i]).GetBatch();
            List<ResourcesMgr.BatchObject.DownloadRequest> requests = auxBatch.requests;
            for (int j = 0; j < requests.Count; j++)
            {
                batch.AddURL(requests[j].url, requests[j].type);
            }
        }

        return batch;
    }

    /// <summary>
    /// Play goes through the entries from BuildPlayList, so this only logs an error.
    /// </summary>
    public override void PlayActivity()
    {
        DebugSystem.LogError("ActivityPlayList", "Play activity must never be called");
    }

    public override List<ActivityInterface> BuildPlayList()
    {
        List <ActivityInterface> result = new List<ActivityInterface>();
        for (int i = 0; i < _playlist.Length; i++)
        {
            result.Add(AppController.GetInstance().GetActivity(_playlist[i]));
        }
        return result;
    }
}
