/*
 * Replays the attached AudioSource with a pause between plays, fixed at minTime seconds or, when
 * random, drawn from minTime to maxTime. Update alternates two states: while playing it waits for
 * the clip to stop and then picks a new pause, and while waiting it plays once the pause has
 * passed.
 */
using UnityEngine;

public class PlaySoundZone : MonoBehaviour {

    public bool random;
    public int minTime;
    public int maxTime;
    AudioSource m_audio;
    float timeWait;
    float timeAcum; // tiempo que hemnos esperado
    float time;
    public bool playing;

    void Start()
    {
        if (!random)
        {
            // With equal bounds, Random.Range returns minTime.
            maxTime = minTime;
        }
        m_audio = GetComponent<AudioSource>();
        playing = m_audio.playOnAwake;
        timeAcum = 0;
        if (!playing)
        {
            // The int overload excludes the maximum: minTime 2 and maxTime 5 give 2, 3 or 4.
            timeWait = Random.Range(minTime, maxTime);
        }
    }

    void Update()
    {
        timeAcum += Time.deltaTime;
        if (playing)
        {
            if (timeAcum > m_audio.time && !m_audio.isPlaying)
            {
                    playing = false;
                    timeWait = Random.Range(minTime, maxTime);
                    timeAcum = 0;
            }
        }
        else
        {              
            if(timeAcum >= timeWait){
                playing = true;
                timeAcum = 0;
                m_audio.Play();
            }
        }
    }
}
