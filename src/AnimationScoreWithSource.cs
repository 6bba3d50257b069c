

/*
 * Plays the AudioSource on this object at the SFX volume when the component starts, stops it on a
 * "skip" UI command or when disabled, and pauses and resumes it with application pause events.
 * Pauses nest through a counter, and once the source is stopped, pause and resume requests are
 * ignored.
 */
using UnityEngine;

/// <summary>
/// Guarantees the AudioSource that Start fetches and uses without a null check.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AnimationScoreWithSource : MonoBehaviour
{
    ZEventBank m_EventBank = null;

    AudioSource m_Obj = null;

    int m_PauseCount = 0;
    bool m_Stopped = false;

    private void OnEnable()
    {
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent),
            ZEventBank.Listener<ApplicationPauseEvent>(OnApplicationPauseEvent)
        );
    }
    private void OnDisable()
    {
        m_EventBank.RemoveAll();

        if (m_Obj != null)
        {
            m_Obj.Stop();

            m_Stopped = true;
        }
    }

    private void OnUIMessageEvent(UIMessageEvent e)
    {
        switch (e.buttonZ.m_ClickCommand)
        {
            case "skip":
                if (m_Obj != null)
                {
                    m_Obj.Stop();
                    
                    m_Stopped = true;
                }
                break;
            default:
                break;
        }
    }
    private void OnApplicationPauseEvent(ApplicationPauseEvent e)
    {
        if (e.pause)
        {
            Pause();
        }
        else
        {
            Unpause();
        }
    }

    public void Pause()
    {
        if (m_Stopped)
        {
            return;
        }

        ++m_PauseCount;
        m_Obj.Pause();
    }
    public void Unpause()
    {
        if (m_Stopped)
        {
            return;
        }

        --m_PauseCount;
        // Resume only after every Pause has a matching Unpause; two pauses need two unpauses
        // before the source plays again.
        if (m_PauseCount > 0)
        {
            return;
        }

        m_Obj.UnPause();
    }

    private void Start()
    {
        m_Obj = GetComponent<AudioSource>();
        m_Obj.volume = zAudioController.GetAudioSFXVolume();
        m_Obj.Play();
    }
}
