/*
 * Repeats a spoken prompt while the present waits to be tapped.
 */
using UnityEngine;
using System.Collections;
using Belsadex.Bravetor.Core.Audio;

public class PresentTimeout : MonoBehaviour
{
    public float timeout = 5;
    private float _time;
    private bool _ready;

    /// <summary>
    /// Each time it is enabled, the collider is switched off and the timer reset, and the prompt
    /// plays. Tapping becomes possible only once the prompt has finished.
    /// </summary>
    void OnEnable()
    {
        GetComponent<Collider2D>().enabled = false;
        _time = 0;
        _ready = false;
        StartCoroutine(playVoice());
    }

    private IEnumerator playVoice()
    {
        yield return new WaitForSeconds(AudioEngine.Voice("Other/55", string.Empty, ".mp3")
                .SetPriority(9)
                .Play(false)
                .GetLength());
        GetComponent<Collider2D>().enabled = true;
        _ready = true;
    }

    void Update()
    {
        if (_ready)
        {
            // The timer counts only while _ready is set, so each wait of timeout seconds (5 by
            // default) starts after the prompt ends.
            _time += Time.deltaTime;

            if (_time >= timeout)
            {
                _time = 0;
                _ready = false;
                StartCoroutine(playVoice());
            }
        }
    }


}
