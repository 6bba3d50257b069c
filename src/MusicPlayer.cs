using UnityEngine;

/// <summary>
/// Plays the title music, looping through zAudioController, while a scene that asks for it
/// (EnterCutsceneStartTitleMusicEvent with m_PlayMusic) plays. ToggleMusicEvent silences it and, on
/// the next toggle, plays it on; the choice is kept in the local save.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
	private const string MUSIC_MUTED_KEY = "MusicMuted";

	public string m_TitleMusic = "TitleMusic";

	private zAudioController.zAudioItem m_Music;
	private ZEventBank m_EventBank;

	public static bool musicMuted
	{
		get { return LocalSaveData.getBool(MUSIC_MUTED_KEY, false); }
	}

	void OnEnable()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<EnterCutsceneStartTitleMusicEvent>(OnEnterCutsceneStartTitleMusicEvent),
			ZEventBank.Listener<GameStateEndingEvent>(OnGameStateEndingEvent),
			ZEventBank.Listener<ToggleMusicEvent>(OnToggleMusicEvent)
		);
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	void OnEnterCutsceneStartTitleMusicEvent(EnterCutsceneStartTitleMusicEvent e)
	{
		if (e.m_PlayMusic)
		{
			m_Music = zAudioController.Play(m_TitleMusic);
			m_Music.m_bMusic = true;
			m_Music.ApplyVolume();
			if (musicMuted)
			{
				m_Music.Pause();
			}
		}
	}

	// The music ends with its scene.
	void OnGameStateEndingEvent(GameStateEndingEvent e)
	{
		if (m_Music != null)
		{
			m_Music.StopAndDestroy();
			m_Music = null;
		}
	}

	void OnToggleMusicEvent(ToggleMusicEvent e)
	{
		bool bMuted = !musicMuted;
		LocalSaveData.setBool(MUSIC_MUTED_KEY, bMuted);
		LocalSaveData.save();
		if (m_Music != null)
		{
			if (bMuted)
			{
				m_Music.Pause();
			}
			else
			{
				m_Music.UnPause();
			}
		}
	}
}
