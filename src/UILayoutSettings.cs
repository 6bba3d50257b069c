/*
 * Serializable bundle of references to a settings panel and its mute and checkmark icons.
 */
using UnityEngine;
using System;

[Serializable]
public class UILayoutSettings
{
	public GameObject m_Panel;
	
	public GameObject m_MusicMuteIcon;
	
	public GameObject m_SFXMuteIcon;
    
    public GameObject m_NotificationsCheckmarkIcon;
}
