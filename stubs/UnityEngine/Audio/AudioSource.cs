// Unity engine stand-in: AudioSource and AudioClip; a source keeps its play position on the frame clock (in real time, as sound plays) and makes no sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] internal float m_Length;

		public float length
		{
			get { return m_Length; }
		}
	}

	public sealed class AudioSource : Behaviour, IClockedComponent
	{
		[SerializeField] internal AudioClip m_Clip;
		[SerializeField] internal float m_Volume = 1f;
		[SerializeField] internal float m_Pitch = 1f;
		[SerializeField] internal bool m_Loop;
		[SerializeField] internal bool m_Mute;
		[SerializeField] internal bool m_PlayOnAwake = true;
		float m_Time;
		float m_Delay;
		bool m_Playing;
		bool m_Paused;

		// Time left on each PlayOneShot sound; runtime state, not copied by Instantiate.
		readonly List<float> m_OneShots = new List<float>();

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public float time
		{
			get { return m_Time; }
			set { m_Time = m_Clip ? Mathf.Clamp(value, 0f, m_Clip.length) : 0f; }
		}

		public bool isPlaying
		{
			get { return (m_Playing && !m_Paused) || m_OneShots.Count > 0; }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			if (!isActiveAndEnabled || !m_Clip)
			{
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_Delay = delay;
			m_Time = 0f;
			ComponentClock.Add(this);
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (!isActiveAndEnabled || !clip)
			{
				return;
			}
			// The volumeScale argument is ignored in this stub; Unity multiplies the one-shot's
			// volume by it.
			m_OneShots.Add(clip.length);
			ComponentClock.Add(this);
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_Delay = 0f;
		}

		public void Pause()
		{
			if (m_Playing)
			{
				m_Paused = true;
			}
		}

		public void UnPause()
		{
			m_Paused = false;
		}

		internal override void OnActiveChanged(bool active)
		{
			if (active && m_Enabled && !m_Destroyed && !gameObject.isAsset)
			{
				m_Playing = false;
				m_Paused = false;
				m_Time = 0f;
				if (m_PlayOnAwake)
				{
					Play();
				}
			}
			else
			{
				Stop();
				m_OneShots.Clear();
				ComponentClock.Remove(this);
			}
		}

		void IClockedComponent.Tick(float deltaTime, float unscaledDeltaTime)
		{
			// A negative pitch moves the play position forward here, by its absolute value; Unity
			// plays the clip backwards.
			float step = unscaledDeltaTime * System.Math.Abs(m_Pitch);
			for (int i = m_OneShots.Count - 1; i >= 0; i--)
			{
				m_OneShots[i] -= step;
				if (m_OneShots[i] <= 0f)
				{
					m_OneShots.RemoveAt(i);
				}
			}
			if (!m_Playing || m_Paused)
			{
				return;
			}
			if (m_Delay > 0f)
			{
				m_Delay -= unscaledDeltaTime;
				return;
			}
			float len = m_Clip ? m_Clip.length : 0f;
			m_Time += step;
			if (m_Time >= len)
			{
				// A looping source plays until stopped (also a blank clip's).
				if (m_Loop)
				{
					m_Time = len > 0f ? m_Time % len : 0f;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
