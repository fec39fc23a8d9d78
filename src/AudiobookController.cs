/*
 * Runs an audiobook reader. Start loads the current activity's info.json from its asset bundle,
 * picks a difficulty level for the current child and shows the cover. m_currentPage drives the
 * rest: 0 is the cover, 1 to m_maxPages are text pages, and m_maxPages + 1 is the end page.
 * CheckPagesButtons and then UpdatePage run after every change to it. While narration is on, each
 * text page plays its clips as one sequence in a coroutine, and Repeat appears when that sequence
 * ends. The info popup plays its own description sound, and Exit unregisters the back handler
 * before leaving.
 */
using UnityEngine;
using UnityEngine.UI;

using static Belsadex.Bravetor.Analytics.Events;
using Belsadex.Bravetor.Core.Audio;
using System.Collections;
using System.Collections.Generic;

public class AudiobookController : MonoBehaviour
{
    [Header("Pages")]
    public GameObject Cover;
    public GameObject Pages;
    public GameObject EndPage;

    [Header("Buttons")]
    public GameObject ButtonsObject;
    public GameObject PrevButton;
    public GameObject NextButton;
    public GameObject RepeatButton;
    public GameObject ListenButton;
    public GameObject InfoPopup;

    [Header("Images")]
    public Image CoverImage;
    public Image PagesImage;

    [Header("Texts")]
    public Text Title;
    public Text Subtitle;
    public Text Description;
    public Text Text;


    /// <summary>
    /// 0 is the cover, 1..m_maxPages are text pages, and m_maxPages + 1 is the end page; with
    /// m_maxPages 3, page 4 is the end page.
    /// </summary>
    private int m_currentPage = 0;
    /// <summary>
    /// Replaced in Start by the page count of the chosen level.
    /// </summary>
    private int m_maxPages = 3;
    /// <summary>
    /// Handle of the running narration coroutine, kept so ListenPage can stop it before starting
    /// another.
    /// </summary>
    private Coroutine m_listenPageCo;
    /// <summary>
    /// True while a page's narration plays; ClickRepeat ignores taps during that time.
    /// </summary>
    private bool m_listening = false;
    /// <summary>
    /// Auto-narration toggle; starts on and is flipped by ClickListen.
    /// </summary>
    private bool m_listenActive = true;
    private string m_imagesPath;
    private string m_soundsPath;
    /// <summary>
    /// Remains the level when GetLevel finds no level that the activity contains.
    /// </summary>
    private string m_currentLevel = "easy";
    /// <summary>
    /// Ordered from hardest to easiest; GetLevel walks forward through it, so a level the activity
    /// lacks falls back to an easier one.
    /// </summary>
    private string[] m_levelsAvailable = {"hard", "medium", "easy"};
    private ActivityAudiobook m_activity;

    private AssetBundle m_assetBundle;

    // Use this for initialization
    private void Start()
    {
        // Order matters here: m_activity, the level and m_maxPages must all be set before
        // CheckPagesButtons reads them.
        m_activity = (ActivityAudiobook)AppController.GetInstance().CurrentActivity;
        TextAsset ta = ResourcesMgr.instance.LoadFromBundle<TextAsset>("info.json", m_activity.ID);

        JSON props = new JSON();
        props.serialized = ta.text;
        // The activity is filled from info.json before its title, description or page data are
        // read.
        m_activity.FillJson(props);

        Title.text = m_activity.Title;
        Subtitle.text = m_activity.Subtitle;
        Description.text = m_activity.InfoDescription;

        // Kept for GetSound, which loads every clip from this bundle.
        m_assetBundle = ResourcesMgr.instance.GetBundle(m_activity.ID);
        // GetLevel must run before NumPages, because the page count depends on m_currentLevel.
        GetLevel();
        m_maxPages = m_activity.NumPages(m_currentLevel);
        
        m_imagesPath = "Assets/Audiobooks/" + m_activity.ID + "/Images/";
        m_soundsPath = "Assets/Audiobooks/" + m_activity.ID + "/Audio/";
        
        CoverImage.sprite = ResourcesMgr.instance.LoadFromBundle<Sprite>(m_imagesPath + "cover.png", m_activity.ID);

        // At page 0 this shows only the cover, so no narration starts yet.
        CheckPagesButtons();

        ListenButton.SetActive(true);
        RepeatButton.SetActive(false);
        
        // Registers Exit as the back action; Exit removes it again.
        AppController.AddBack(this.Exit);     
    }

    /// <summary>
    /// Advances one page, up to m_maxPages + 1 (the end page); once past the last text page, it
    /// hides the whole button group instead.
    /// </summary>
    private void NextPage(){
        if(m_currentPage <= m_maxPages){
            m_currentPage++;    
        }else{
            ButtonsObject.SetActive(false);
        }        
        
        CheckPagesButtons();
    }

    /// <summary>
    /// Stops at 0, the cover.
    /// </summary>
    private void PrevPage(){
        if(m_currentPage > 0){
            m_currentPage--;
        }

        CheckPagesButtons();    
    }

    /// <summary>
    /// Derives every visible panel and button from m_currentPage; with m_maxPages 3 and page 4,
    /// only Prev and the end page show. UpdatePage runs last so that content and audio follow the
    /// new page.
    /// </summary>
    private void CheckPagesButtons(){
        PrevButton.SetActive((m_currentPage > 0));
        NextButton.SetActive((m_currentPage <= m_maxPages));
        
        Cover.SetActive(m_currentPage == 0);
        Pages.SetActive(m_currentPage > 0 && m_currentPage <= m_maxPages);
        EndPage.SetActive(m_currentPage > m_maxPages);
        UpdatePage();
    }

    /// <summary>
    /// For a text page, it loads the text at zero-based index page - 1 and the image named by the
    /// one-based page number; page 2 uses entry 1 and "2.png". Reaching the end page silences all
    /// audio.
    /// </summary>
    private void UpdatePage(){
        if(m_currentPage > 0 && m_currentPage <= m_maxPages){
            Text.text = m_activity.GetPage(m_currentLevel, (m_currentPage - 1)).Text;
            PagesImage.sprite = ResourcesMgr.instance.LoadFromBundle<Sprite>(m_imagesPath + m_currentPage + ".png", m_activity.ID);

            if(m_listenActive)
                ListenPage();
        }else if(m_currentPage > m_maxPages){
            AudioEngine.StopAllSounds();
        }
    }

    /// <summary>
    /// Removes the back handler before exiting, so it is not left registered.
    /// </summary>
    private void Exit(){
        AppController.RemoveBack(this.Exit);
        AppController.GetInstance().ExitGame(true);
    }

    public void ON_CLICK_CLOSE()
    {
        this.Exit();
    }

    public void ON_CLICK_INFO()
    {
        ShowDescription();
    }

    public void ON_CLOSE_INFO()
    {
        CloseDescription();
    }

    public void ON_CLICK_PREVIOUS()
    {
        PrevPage();    
    }

    public void ON_CLICK_NEXT()
    {
        NextPage();
    }

    public void ON_CLICK_END()
    {
        Exit();
    }

    public void ON_CLICK_READ_LISTEN()
    {
        ClickListen();
    }

    public void ON_CLICK_REPEAT()
    {
        ClickRepeat();
    }

    /// <summary>
    /// Toggles narration. Turning it on mid-book starts the current text page at once. Turning it
    /// off stops all sounds and hides Repeat. Both cases report the mode, "audio" or "mute", to
    /// analytics.
    /// </summary>
    void ClickListen()
    {
        m_listenActive = !m_listenActive;
        ListenButton.SetActive(m_listenActive);
        string listenStr = string.Empty;
        if(m_listenActive){
            listenStr = "audio";
            if (m_currentPage > 0 && m_currentPage <= m_maxPages) ListenPage();
        }else{
            listenStr = "mute";
            AudioEngine.StopAllSounds();
            RepeatButton.SetActive(false);
        }
        Home.SendActivityAudiobookMode(m_activity.ID, listenStr);
    }

    /// <summary>
    /// Replays only when nothing is playing and narration is on.
    /// </summary>
    void ClickRepeat()
    {
        if (!m_listening && m_listenActive)
        {
            ListenPage();
        }
    }

    void ShowEnd()
    {

    }

    /// <summary>
    /// Stops all sounds and any earlier narration coroutine first, so a fast page turn never leaves
    /// two narrations running.
    /// </summary>
    void ListenPage()
    {
        AudioEngine.StopAllSounds();
        if(m_listenPageCo!=null)
            StopCoroutine(m_listenPageCo);
        m_listenPageCo = StartCoroutine(ListenPageCoroutine());
    }

    /// <summary>
    /// Queues every clip of the page in order with no gap, plays the sequence, and waits its total
    /// length before offering Repeat again. Repeat reappears only if narration is still on.
    /// </summary>
    IEnumerator ListenPageCoroutine()
    {
        m_listening = true;
        RepeatButton.SetActive(false);
        ActivityAudiobook.AudiobookPage curPage = m_activity.GetPage(m_currentLevel, (m_currentPage - 1));
        AudioSequence audioPage = AudioEngine.SoundSequence("pageAudio");
        for (int i = 0; i < curPage.AudioSequence.Count; i++)
        {
            audioPage.Add(this.GetSound(m_soundsPath + curPage.AudioSequence[i], string.Empty), 0f);
        }

        float audioLength = audioPage.Play().GetLength(false);
        yield return new WaitForSeconds(audioLength);
        m_listening = false;
        RepeatButton.SetActive(m_listenActive);
    }

    /// <summary>
    /// The description clip is played with id "description", so CloseDescription can stop just that
    /// sound.
    /// </summary>
    void ShowDescription()
    {
        InfoPopup.SetActive(true);
        this.GetSound(this.m_soundsPath + "description", "description").Play(false);
    }

    void CloseDescription()
    {
        InfoPopup.SetActive(false);
        AudioEngine.StopSound("description");
    }

    /// <summary>
    /// Builds a clip setup for an mp3 named by path, at volume 100, loaded from this activity's
    /// bundle with a non-relative path.
    /// </summary>
    private AudioSetup GetSound(string path, string id)
    {
        return AudioEngine.Sound(path, id, "mp3").SetVolume(100f).SetFromBundle(true).SetBundle(this.m_assetBundle).SetRelativePath(!true);
    }

    /// <summary>
    /// Picks m_currentLevel from the child's numeric level. The audiobooks config maps each level
    /// name to a list of child levels. The last name whose list holds the child's level wins, and
    /// index 0 (hard) is used when none does. From there it moves toward easier levels and takes
    /// the first one this activity contains. Example: child level 4 listed under medium gives index
    /// 1; an activity with only easy then gets easy.
    /// </summary>
    private void GetLevel()
    {
        JSON audiobooksConfig = ConfigJSONReader.getFeature("audiobooks");
        int childLevel = RalrezoManager.GetInstance().user.getCurrentChild().level;

        Dictionary<string, List<int>> levels = new Dictionary<string, List<int>>();
        
        for (int i = 0; i < m_levelsAvailable.Length; i++)
        {
            levels[m_levelsAvailable[i]] = ReadLevel(m_levelsAvailable[i], audiobooksConfig.ToArray<string>(m_levelsAvailable[i]));
        }

        int levelId = 0;
        for (int i = 0; i < m_levelsAvailable.Length; i++)
        {
            if(levels[m_levelsAvailable[i]].Contains(childLevel))
            {
                levelId = i;
            }
        }

        for (int i = levelId; i < m_levelsAvailable.Length; i++)
        {
            if(this.m_activity.ContainsLevel(m_levelsAvailable[i]))
            {
                this.m_currentLevel = m_levelsAvailable[i];
                break;
            }
        }
    }

    /// <summary>
    /// Converts the config's string entries to ints; int.Parse throws on an entry that is not a
    /// whole number.
    /// </summary>
    private List<int> ReadLevel(string level, string[] levelsArray)
    {
        List<int> result = new List<int>();
        
        for (int i = 0; i < levelsArray.Length; i++)
        {
            result.Add(int.Parse(levelsArray[i]));
        }

        return result;
    }
}
