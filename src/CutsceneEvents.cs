/*
 * Two event payload types: one carries a music flag and the other carries no data.
 */
using UnityEngine;

public class EnterCutsceneStartTitleMusicEvent : ZGameEvent
{
    public bool m_PlayMusic;
    public EnterCutsceneStartTitleMusicEvent(bool playMusic)
	: base()
	{
		m_PlayMusic = playMusic;
	}
}

public class CutsceneFreeze : ZGameEvent
{
	public CutsceneFreeze()
		: base()
	{
	}
}
