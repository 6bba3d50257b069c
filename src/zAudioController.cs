using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name. A sound is the clip at Resources/Audio/&lt;name&gt; played on an
/// AudioSource of its own, under the controller object (one of the game's systems, else made on first use). Names listed in
/// m_LoopingSounds loop until stopped; other sounds are dropped when they end. PlaySoundEvent
/// plays the sound it names. ToggleSfxEvent turns the SFX volume to 0 and back to 1, for the sounds
/// playing and those to come; the choice is kept in the local save.
/// </summary>
public class zAudioController : MonoBehaviour
{
	public const string CLIP_PATH = "Audio/";
	private const string SFX_MUTED_KEY = "SfxMuted";

	/// <summary>
	/// One playing sound: its sources, its delay, fades, pause and rate.
	/// </summary>
	public class zAudioItem
	{
		public string m_Name;
		public List<AudioSource> m_audioSources = new List<AudioSource>();
		public bool m_isDestroyed = false;

		private GameObject m_Object;
		private float m_fVolume = 1f;
		// Music (MusicPlayer's) takes the music toggle, not the SFX volume.
		public bool m_bMusic;
		private float m_fFade = 1f;
		private float m_fFadeFrom = 1f;
		private float m_fFadeTo = 1f;
		private float m_fFadeTime = 0f;
		private float m_fFadeElapsed = 0f;
		private float m_fStartTime = 0f;
		private bool m_bWaiting = false;
		private bool m_bPlaying = false;
		private bool m_bPaused = false;
		private bool m_bDestroyWhenStopped = false;

		public zAudioItem(string sName, GameObject oObject, AudioSource oSource, float fVolume)
		{
			m_Name = sName;
			m_Object = oObject;
			m_fVolume = fVolume;
			m_audioSources.Add(oSource);
		}

		/// <summary>
		/// Starts (or restarts) the sound after fDelay seconds, fading in over fFadeIn seconds.
		/// </summary>
		public void Play(float fDelay, float fFadeIn)
		{
			if (m_isDestroyed)
			{
				return;
			}
			m_bDestroyWhenStopped = false;
			m_bPaused = false;
			m_fStartTime = Time.time + Mathf.Max(0f, fDelay);
			m_bWaiting = true;
			m_bPlaying = false;
			StartFade(fFadeIn > 0f ? 0f : 1f, 1f, fFadeIn);
			if (fDelay <= 0f)
			{
				Begin();
			}
		}

		/// <summary>
		/// Fades the sound out over fFadeOut seconds and stops it; with bDestroy it is dropped
		/// afterwards, otherwise it may be played again.
		/// </summary>
		public void Stop(float fFadeOut, bool bDestroy)
		{
			if (m_isDestroyed)
			{
				return;
			}
			m_bDestroyWhenStopped = bDestroy;
			if (fFadeOut > 0f && m_bPlaying && !m_bPaused)
			{
				StartFade(m_fFade, 0f, fFadeOut);
			}
			else
			{
				Halt();
			}
		}

		public void StopAndDestroy()
		{
			Stop(0f, true);
		}

		public void Pause()
		{
			if (m_isDestroyed || m_bPaused)
			{
				return;
			}
			m_bPaused = true;
			foreach (AudioSource oSource in m_audioSources)
			{
				oSource.Pause();
			}
		}

		public void UnPause()
		{
			if (m_isDestroyed || !m_bPaused)
			{
				return;
			}
			m_bPaused = false;
			foreach (AudioSource oSource in m_audioSources)
			{
				oSource.UnPause();
			}
		}

		public float GetTime()
		{
			return m_audioSources.Count > 0 ? m_audioSources[0].time : 0f;
		}

		public void SetTime(float fTime)
		{
			foreach (AudioSource oSource in m_audioSources)
			{
				oSource.time = fTime;
			}
		}

		/// <summary>
		/// Playback speed, 1 for normal.
		/// </summary>
		public void SetRate(float fRate)
		{
			foreach (AudioSource oSource in m_audioSources)
			{
				oSource.pitch = fRate;
			}
		}

		// Advances delay and fades; returns false once the item is gone.
		internal bool Tick(float fDeltaTime)
		{
			if (m_isDestroyed)
			{
				return false;
			}
			if (m_bPaused)
			{
				return true;
			}
			if (m_bWaiting && Time.time >= m_fStartTime)
			{
				Begin();
			}
			if (!m_bPlaying)
			{
				return true;
			}

			if (m_fFadeElapsed < m_fFadeTime)
			{
				m_fFadeElapsed += fDeltaTime;
				m_fFade = Mathf.Lerp(m_fFadeFrom, m_fFadeTo, m_fFadeElapsed / m_fFadeTime);
				ApplyVolume();
				if (m_fFadeElapsed >= m_fFadeTime && m_fFadeTo <= 0f)
				{
					Halt();
					return !m_isDestroyed;
				}
			}

			bool bAnyPlaying = false;
			foreach (AudioSource oSource in m_audioSources)
			{
				bAnyPlaying |= oSource != null && oSource.isPlaying;
			}
			if (!bAnyPlaying)
			{
				// The clip has ended.
				Destroy();
				return false;
			}
			return true;
		}

		internal void Destroy()
		{
			if (m_isDestroyed)
			{
				return;
			}
			m_isDestroyed = true;
			m_bPlaying = false;
			m_bWaiting = false;
			foreach (AudioSource oSource in m_audioSources)
			{
				if (oSource != null)
				{
					oSource.Stop();
				}
			}
			if (m_Object != null)
			{
				Object.Destroy(m_Object);
			}
		}

		private void Begin()
		{
			m_bWaiting = false;
			m_bPlaying = true;
			ApplyVolume();
			foreach (AudioSource oSource in m_audioSources)
			{
				oSource.Play();
			}
		}

		private void Halt()
		{
			m_bWaiting = false;
			m_bPlaying = false;
			m_bPaused = false;
			foreach (AudioSource oSource in m_audioSources)
			{
				oSource.Stop();
			}
			if (m_bDestroyWhenStopped)
			{
				Destroy();
			}
		}

		private void StartFade(float fFrom, float fTo, float fTime)
		{
			m_fFadeFrom = fFrom;
			m_fFadeTo = fTo;
			m_fFadeTime = Mathf.Max(0f, fTime);
			m_fFadeElapsed = 0f;
			m_fFade = m_fFadeTime > 0f ? fFrom : fTo;
			ApplyVolume();
		}

		internal void ApplyVolume()
		{
			foreach (AudioSource oSource in m_audioSources)
			{
				oSource.volume = m_fVolume * m_fFade * (m_bMusic ? 1f : GetAudioSFXVolume());
			}
		}
	}

	private static zAudioController ms_Instance = null;

	// Sounds that loop until stopped.
	public List<string> m_LoopingSounds = new List<string>();
	[Range(0, 1)]
	public float m_SFXVolume = 1f;

	private List<zAudioItem> m_Items = new List<zAudioItem>();

	private static zAudioController instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = FindObjectOfType<zAudioController>();
			}
			if (ms_Instance == null)
			{
				GameObject go = new GameObject("zAudioController");
				DontDestroyOnLoad(go);
				ms_Instance = go.AddComponent<zAudioController>();
			}
			return ms_Instance;
		}
	}

	public static zAudioItem Play(string sName)
	{
		return Play(sName, 1f, 0f, 0f);
	}

	public static zAudioItem Play(string sName, float fVolume, float fDelay)
	{
		return Play(sName, fVolume, fDelay, 0f);
	}

	/// <summary>
	/// Plays the named sound at fVolume (times the SFX volume) after fDelay seconds, fading in over
	/// fFadeIn seconds. Null for an empty name.
	/// </summary>
	public static zAudioItem Play(string sName, float fVolume, float fDelay, float fFadeIn)
	{
		if (string.IsNullOrEmpty(sName))
		{
			return null;
		}
		return instance.PlayItem(sName, fVolume, fDelay, fFadeIn);
	}

	/// <summary>
	/// Stops every playing sound of that name, fading out over fFadeOut seconds.
	/// </summary>
	public static void Stop(string sName, float fFadeOut)
	{
		if (ms_Instance == null)
		{
			return;
		}
		foreach (zAudioItem oItem in ms_Instance.m_Items.ToArray())
		{
			if (oItem.m_Name == sName)
			{
				oItem.Stop(fFadeOut, true);
			}
		}
	}

	public static float GetAudioSFXVolume()
	{
		return ms_Instance != null ? ms_Instance.m_SFXVolume : 1f;
	}

	private void Awake()
	{
		if (ms_Instance == null)
		{
			ms_Instance = this;
		}
		if (LocalSaveData.getBool(SFX_MUTED_KEY, false))
		{
			m_SFXVolume = 0f;
		}
	}

	private void OnEnable()
	{
		ZEventSystem.AddListener<PlaySoundEvent>(OnPlaySoundEvent);
		ZEventSystem.AddListener<ToggleSfxEvent>(OnToggleSfxEvent);
	}

	private void OnDisable()
	{
		ZEventSystem.RemoveListener<PlaySoundEvent>(OnPlaySoundEvent);
		ZEventSystem.RemoveListener<ToggleSfxEvent>(OnToggleSfxEvent);
	}

	private void OnDestroy()
	{
		foreach (zAudioItem oItem in m_Items)
		{
			oItem.m_isDestroyed = true;
		}
		m_Items.Clear();
		if (ms_Instance == this)
		{
			ms_Instance = null;
		}
	}

	private void Update()
	{
		for (int i = 0; i < m_Items.Count; i++)
		{
			if (!m_Items[i].Tick(Time.deltaTime))
			{
				m_Items.RemoveAt(i);
				i--;
			}
		}
	}

	private void OnPlaySoundEvent(PlaySoundEvent e)
	{
		Play(e.soundName);
	}

	private void OnToggleSfxEvent(ToggleSfxEvent e)
	{
		m_SFXVolume = m_SFXVolume > 0f ? 0f : 1f;
		LocalSaveData.setBool(SFX_MUTED_KEY, m_SFXVolume == 0f);
		LocalSaveData.save();
		foreach (zAudioItem oItem in m_Items)
		{
			oItem.ApplyVolume();
		}
	}

	private zAudioItem PlayItem(string sName, float fVolume, float fDelay, float fFadeIn)
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = transform;
		AudioSource oSource = go.AddComponent<AudioSource>();
		oSource.playOnAwake = false;
		// A sound with no clip of its own plays a blank one (sounds are art).
		oSource.clip = Resources.Load<AudioClip>(CLIP_PATH + sName);
		oSource.loop = m_LoopingSounds.Contains(sName);

		zAudioItem oItem = new zAudioItem(sName, go, oSource, fVolume);
		m_Items.Add(oItem);
		oItem.Play(fDelay, fFadeIn);
		return oItem;
	}
}
