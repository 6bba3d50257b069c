// Unity engine stand-in: ParticleSystem with Unity 5's API; it emits, ages and moves its particles on the frame clock and draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component, IClockedComponent
	{
		[SerializeField] internal float m_Duration = 5f;
		[SerializeField] internal bool m_Loop = true;
		[SerializeField] internal bool m_PlayOnAwake = true;
		[SerializeField] internal float m_StartDelay;
		[SerializeField] internal float m_StartLifetime = 5f;
		[SerializeField] internal float m_StartSpeed = 5f;
		[SerializeField] internal float m_StartSize = 1f;
		[SerializeField] internal Color m_StartColor = Color.white;
		[SerializeField] internal int m_MaxParticles = 1000;
		[SerializeField] internal float m_EmissionRate = 10f;
		[SerializeField] internal bool m_EmissionEnabled = true;
		internal float m_PlaybackSpeed = 1f;

		// The particles are runtime state, not copied by Instantiate; the clock and flags start afresh when the object goes live.
		readonly List<Particle> m_Particles = new List<Particle>();
		float m_Time;
		float m_EmitCarry;
		bool m_Playing;
		bool m_Paused;

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
			public float startLifetime { get; set; }
			public float remainingLifetime { get; set; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool enabled
			{
				get { return m_System.m_EmissionEnabled; }
				set { m_System.m_EmissionEnabled = value; }
			}
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public float duration
		{
			get { return m_Duration; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public float startDelay
		{
			get { return m_StartDelay; }
			set { m_StartDelay = value; }
		}

		public float emissionRate
		{
			get { return m_EmissionRate; }
			set { m_EmissionRate = value; }
		}

		public int maxParticles
		{
			get { return m_MaxParticles; }
			set { m_MaxParticles = value; }
		}

		public float playbackSpeed
		{
			get { return m_PlaybackSpeed; }
			set { m_PlaybackSpeed = value; }
		}

		public int particleCount
		{
			get { return m_Particles.Count; }
		}

		public float time
		{
			get { return m_Time; }
		}

		public bool isPlaying
		{
			get { return m_Playing && !m_Paused; }
		}

		public bool isPaused
		{
			get { return m_Paused; }
		}

		public bool isStopped
		{
			get { return !m_Playing && !m_Paused && m_Particles.Count == 0; }
		}

		List<ParticleSystem> Systems(bool withChildren)
		{
			List<ParticleSystem> list = new List<ParticleSystem>();
			if (withChildren && gameObject != null)
			{
				list.AddRange(gameObject.GetComponentsInChildren<ParticleSystem>(true));
			}
			else
			{
				list.Add(this);
			}
			return list;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.m_Paused)
				{
					ps.m_Paused = false;
				}
				else if (!ps.m_Playing)
				{
					ps.m_Playing = true;
					ps.m_Time = 0f;
					ps.m_EmitCarry = 0f;
				}
				ps.Live();
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		// Emission stops; the particles already out live out their lifetimes.
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Playing = false;
				ps.m_Paused = false;
				ps.m_Time = 0f;
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.m_Playing)
				{
					ps.m_Paused = true;
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Particles.Clear();
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.m_Playing || ps.m_Particles.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public void Simulate(float t)
		{
			Simulate(t, true, true);
		}

		public void Simulate(float t, bool withChildren)
		{
			Simulate(t, withChildren, true);
		}

		// Runs the system for t seconds from the start (restart) or from where it is, and leaves it paused.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (restart)
				{
					ps.m_Particles.Clear();
					ps.m_Time = 0f;
					ps.m_EmitCarry = 0f;
				}
				ps.m_Playing = true;
				ps.m_Paused = false;
				ps.Advance(t);
				ps.m_Paused = ps.m_Playing;
				ps.Live();
			}
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
			{
				Particle p = new Particle();
				// Every emitted particle starts exactly at the transform's position and moves
				// along its up axis at the start speed, with no spread. In Unity, the shape module
				// sets where and in which direction each particle starts.
				p.position = transform.position;
				p.velocity = transform.up * m_StartSpeed;
				p.startSize = m_StartSize;
				p.startColor = m_StartColor;
				p.startLifetime = m_StartLifetime;
				p.remainingLifetime = m_StartLifetime;
				m_Particles.Add(p);
			}
			Live();
		}

		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			for (int i = 0; i < size && i < particles.Length && i < m_MaxParticles; i++)
			{
				if (particles[i].remainingLifetime > 0f)
				{
					m_Particles.Add(particles[i]);
				}
			}
		}

		void Live()
		{
			if (gameObject != null && gameObject.activeInHierarchy && !gameObject.isAsset && !m_Destroyed)
			{
				ComponentClock.Add(this);
			}
		}

		internal override void OnActiveChanged(bool active)
		{
			if (active && !m_Destroyed)
			{
				m_Playing = false;
				m_Paused = false;
				m_Time = 0f;
				m_EmitCarry = 0f;
				Live();
				if (m_PlayOnAwake)
				{
					Play(false);
				}
			}
			else
			{
				ComponentClock.Remove(this);
				m_Playing = false;
				m_Paused = false;
				m_Time = 0f;
				m_Particles.Clear();
			}
		}

		void IClockedComponent.Tick(float deltaTime, float unscaledDeltaTime)
		{
			if (!m_Paused)
			{
				Advance(deltaTime * m_PlaybackSpeed);
			}
		}

		// Ages and moves the particles, then emits what the rate gives for the time played, and ends a play that ran its duration.
		void Advance(float dt)
		{
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_Particles[i];
				p.remainingLifetime -= dt;
				if (p.remainingLifetime <= 0f)
				{
					m_Particles.RemoveAt(i);
					continue;
				}
				p.position += p.velocity * dt;
				m_Particles[i] = p;
			}
			if (!m_Playing)
			{
				return;
			}
			float before = m_Time;
			// While looping, time keeps growing past duration here. In Unity, time wraps back to
			// zero at the end of each cycle.
			m_Time += dt;
			float emitFrom = System.Math.Max(before, m_StartDelay);
			float emitTo = System.Math.Min(m_Time, m_Loop ? float.MaxValue : m_StartDelay + m_Duration);
			if (m_EmissionEnabled && emitTo > emitFrom)
			{
				// Emission comes only from the rate over time, because the stub has no bursts.
				// Unity's emission module can also emit bursts at set times.
				m_EmitCarry += (emitTo - emitFrom) * m_EmissionRate;
				int n = (int)m_EmitCarry;
				m_EmitCarry -= n;
				Emit(n);
			}
			if (!m_Loop && m_Time >= m_StartDelay + m_Duration)
			{
				m_Playing = false;
				m_Time = 0f;
			}
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
