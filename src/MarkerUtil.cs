/*
 * At Start, loads the marker elements for the current voice language into markerMgr.
 */
using UnityEngine;
using Belsadex.Bravetor.Lessons;

public class MarkerUtil : MonoBehaviour
{
    public MarkerManager markerMgr;
    public MarkerManagerArrayElement[] languagesMarker;

    private void Start()
    {
        // Each entry whose language equals Voices.lang clears and then reassigns the elements, so
        // if several entries match, the last one wins; if none match, markerMgr is left unchanged.
        for (int a = 0; a < languagesMarker.Length; a++)
        {
            if (Voices.lang == languagesMarker[a].language)
            {
                markerMgr.ClearMarkerElements();
                markerMgr.AssignMarkerElements(languagesMarker[a].elements);
            }
        }
    }

    [System.Serializable]
    public class MarkerManagerArrayElement
    {
        public string language;
        public MarkerManager.MarkerElement[] elements;
    }
}
