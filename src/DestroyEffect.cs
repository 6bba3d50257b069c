/*
 * On destruction, this spawns m_fxDestroy at this transform and optionally raises a sound event,
 * unless the static flag disables it for every instance.
 */
using UnityEngine;

public class DestroyEffect : MonoBehaviour {
	public static bool m_DisableEffect;
	
	public GameObject m_fxDestroy;
	public SoundEffect m_sound;
	
	void OnDestroy() {
		if (m_DisableEffect) {
			return;
		}
		
		Prefabber.Build(m_fxDestroy, transform, false, false);
		if (m_sound.m_playSound) {
			ZEventSystem.Raise(new PlaySoundEvent(m_sound.m_soundName));
		}
	}
}
