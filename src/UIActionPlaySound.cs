/*
 * Execute hands the sound name, volume and delay to zAudioController and ends immediately.
 */
using System.Collections;

public class UIActionPlaySound : UIAction {
    public string m_SoundName;
    public float m_Delay;
    public float m_Volume = 1.0f;

    public override IEnumerator Execute() {
        zAudioController.Play(m_SoundName, m_Volume, m_Delay);
        yield break;
    }
}
