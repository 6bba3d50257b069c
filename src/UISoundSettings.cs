using UnityEngine;

/// <summary>
/// The pause screen's sound page: its layout's mute icons show while the music or the sounds are off.
/// </summary>
public class UISoundSettings : MonoBehaviour
{
	public UILayoutSettings m_Layout;

	void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		m_Layout.m_MusicMuteIcon.SetActive(MusicPlayer.musicMuted);
		m_Layout.m_SFXMuteIcon.SetActive(zAudioController.GetAudioSFXVolume() == 0f);
	}
}
