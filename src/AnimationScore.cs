

/*
 * Plays the audio item named by m_Score when the component starts, stops it on a "skip" UI
 * command, and pauses and resumes it with application pause events, counting nested pauses. On
 * resume the item is unpaused, or, if it has been destroyed, played anew from the time saved at
 * the last pause.
 */
using UnityEngine;

public class AnimationScore : MonoBehaviour
{
    ZEventBank m_EventBank = null;

    zAudioController.zAudioItem m_Obj = null;

    /// <summary>
    /// Pauses not yet matched by Unpause; playback resumes only once this falls to zero or below.
    /// </summary>
    int m_PauseCount = 0;
    bool m_Stopped = false;

    /// <summary>
    /// Playback position saved by Pause and used to seek a recreated item.
    /// </summary>
    float pauseTime = 0;

    public string m_Score = string.Empty;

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
            m_Obj.StopAndDestroy();
        }
    }

    private void OnUIMessageEvent(UIMessageEvent e)
    {
        switch (e.buttonZ.m_ClickCommand)
        {
            case "skip":
                if (m_Obj != null)
                {
                    m_Obj.Stop(0.0f, false);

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
        if (m_Obj != null)
        {
            ++m_PauseCount;

            m_Obj.Pause();
            pauseTime = m_Obj.GetTime();
        }
    }
    public void Unpause()
    {
        // A skipped score stays silent, so later resume events are ignored.
        if (m_Stopped)
        {
            return;
        }

        --m_PauseCount;
        if (m_PauseCount > 0)
        {
            return;
        }

        if (m_Obj != null && !m_Obj.m_isDestroyed)
        {
            m_Obj.UnPause();
        }
        else
        {
            // The item was destroyed or never created, so a new one is started and moved to the
            // saved position.
            m_Obj = zAudioController.Play(m_Score);
            if (m_Obj != null)
            {
                m_Obj.Play(0.0f, 0.0f);
                m_Obj.SetTime(pauseTime);
            }
        }
    }

    private void Start()
    {
        m_Obj = zAudioController.Play(m_Score);
    }
}
