/*
 * Execute plays m_Clip at m_Speed, then optionally schedules destruction or waits out the
 * playback.
 */
using System.Collections;
using UnityEngine;

public class UIActionPlayAnim : UIAction {
    public Animation m_Animation;
    public float m_Speed;
    public string m_Clip;
    public bool m_Wait;
    public bool m_ThenDestroy;

    public override IEnumerator Execute() {
        m_Animation.Play(m_Clip);
        m_Animation[m_Clip].speed = m_Speed;
        // A negative speed plays the clip backwards, so playback starts at the clip's end.
        if (m_Speed < 0)
            m_Animation[m_Clip].time = m_Animation[m_Clip].length;
        // For example, a 2 s clip at speed -0.5 lasts 4 s.
        var delay = Mathf.Abs(m_Animation[m_Clip].length/m_Speed);
        if (m_ThenDestroy)
            ZDestroy.Destroy(m_Animation.gameObject, delay);
        if (m_Wait)
            yield return new WaitForSeconds(delay);
    }
}
