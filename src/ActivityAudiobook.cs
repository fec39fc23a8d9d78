/*
 * Holds an audiobook activity's text metadata and its pages, grouped by difficulty level. FillJson
 * reads the title, subtitle and description. It then builds a new level-to-pages map from the
 * easy, medium and hard arrays under levels. Each page keeps its text and its ordered audio names.
 * Callers can check a level with ContainsLevel or NumPages before calling GetPage, which clamps an
 * index past the end to the last page.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityAudiobook : ActivityWithBundle
{
    private string m_title;
    public string Title { get { return m_title; }}


    private string m_subtitle;
    public string Subtitle { get { return m_subtitle; } }
    
    
    private string m_coverImage;
    public string CoverImage { get { return m_coverImage; } }


    private string m_infoAudio;
    public string InfoAudio { get { return m_infoAudio; } }


    private string m_infoDescription;
    public string InfoDescription { get { return m_infoDescription; } }


    /// <summary>
    /// Keyed by the level names passed to ReadPages and filled only by FillJson, so the query
    /// methods need FillJson to have run first.
    /// </summary>
    private Dictionary<string, List<AudiobookPage>> m_pagesDictionary;



    public ActivityAudiobook(CategoryMgr mngr) : base(mngr) { }


    public int NumPages(string level)
    {
        if (m_pagesDictionary.ContainsKey(level))
            return m_pagesDictionary[level].Count;
        return 0;
    }

    public bool ContainsLevel(string level)
    {
        return m_pagesDictionary.ContainsKey(level) && m_pagesDictionary[level].Count > 0;
    }

    public AudiobookPage GetPage(string level, int index)
    {
        // A level that is not a key throws KeyNotFoundException, which ContainsLevel lets callers
        // avoid.
        return GetPage(m_pagesDictionary[level], index);
    }


    public void FillJson(JSON js)
    {
        m_title = js.ToString("title");
        m_subtitle = js.ToString("subtitle");
        m_infoDescription = js.ToString("infoDescription");

        m_pagesDictionary = new Dictionary<string, List<AudiobookPage>>();

        JSON jsonLevels = js.ToJSON("levels");
        ReadPages("easy", jsonLevels);
        ReadPages("medium", jsonLevels);
        ReadPages("hard", jsonLevels);
    }

    private void ReadPages(string level, JSON levels)
    {
        JSON[] pagesObject = levels.ToArray<JSON>(level);
        List<AudiobookPage> pages = new List<AudiobookPage>();
        for (int i = 0; i < pagesObject.Length; i++)
        {
            AudiobookPage audiobookPage = new AudiobookPage();
            audiobookPage.Text = pagesObject[i].ToString("text");
            audiobookPage.AudioSequence = new List<string>();
            string[] audios = pagesObject[i].ToArray<string>("audio");
            for (int j = 0; j < audios.Length; j++)
            {
                audiobookPage.AudioSequence.Add(audios[j]);
            }

            pages.Add(audiobookPage);
        }

        // Assigning by key adds an entry even for an empty array; NumPages then gives 0 and
        // ContainsLevel gives false.
        m_pagesDictionary[level] = pages;
    }

    private AudiobookPage GetPage(List<AudiobookPage> pages, int index)
    {
        // Example: with 3 pages, index 5 returns pages[2], the last page.
        if (index < pages.Count)
            return pages[index];
        return pages[pages.Count - 1];
    }


    public struct AudiobookPage
    {
        public string Text;
        public List<string> AudioSequence;
    }

}
