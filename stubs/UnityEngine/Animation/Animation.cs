// Unity engine stand-in: the legacy Animation component and its AnimationStates; clips play on the frame clock and fire their events.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each AnimationState here only moves a clock and fires the clip's events, and no curve is
	/// ever applied to the object, so weight, speed blending and layering change nothing you could
	/// see, unlike Unity, which poses the transforms from the playing clips.
	/// </summary>
	public sealed class Animation : Behaviour, IEnumerable, IClockedComponent
	{
		[SerializeField] internal AnimationClip m_Animation;
		[SerializeField] internal List<AnimationClip> m_Animations = new List<AnimationClip>();
		[SerializeField] internal bool m_PlayAutomatically = true;
		[SerializeField] internal WrapMode m_WrapMode = WrapMode.Default;

		// The states made from the clips, in clip order; runtime state, not copied by Instantiate.
		readonly List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip
		{
			get { return m_Animation; }
			set { m_Animation = value; }
		}

		public bool playAutomatically
		{
			get { return m_PlayAutomatically; }
			set { m_PlayAutomatically = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		List<AnimationState> States()
		{
			// Clips listed in the data (and the default clip) get a state on first use.
			if ((object)m_Animation != null && m_Animation && FindState(m_Animation.name) == null)
			{
				AddState(m_Animation, m_Animation.name);
			}
			foreach (AnimationClip c in m_Animations)
			{
				if (c && FindState(c.name) == null)
				{
					AddState(c, c.name);
				}
			}
			return m_States;
		}

		AnimationState FindState(string name)
		{
			foreach (AnimationState s in m_States)
			{
				if (s.m_Name == name)
				{
					return s;
				}
			}
			return null;
		}

		AnimationState AddState(AnimationClip c, string name)
		{
			AnimationState s = new AnimationState(this, c, name);
			m_States.Add(s);
			return s;
		}

		public AnimationState this[string name]
		{
			get
			{
				States();
				return FindState(name);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return States().ToArray().GetEnumerator();
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.m_Clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (!clip)
			{
				return;
			}
			AnimationState s = this[newName];
			if (s != null)
			{
				s.m_Clip = clip;
				return;
			}
			AddState(clip, newName);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.m_Enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.m_Enabled;
		}

		public bool Play()
		{
			return m_Animation ? Play(m_Animation.name) : false;
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState other in m_States)
			{
				if (other != s && other.m_Enabled)
				{
					other.StopState();
				}
			}
			if (!s.m_Enabled)
			{
				s.m_Enabled = true;
				s.m_First = true;
			}
			s.m_Weight = 1f;
			Live(true);
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.StopState();
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.StopState();
			}
		}

		/// <summary>
		/// Does nothing in this stub, where Unity applies the current state of every clip to the
		/// object at once.
		/// </summary>
		public void Sample()
		{
		}

		void Live(bool on)
		{
			if (on && isActiveAndEnabled && !gameObject.isAsset)
			{
				ComponentClock.Add(this);
			}
			else if (!on)
			{
				ComponentClock.Remove(this);
			}
		}

		internal override void OnActiveChanged(bool active)
		{
			if (active && m_Enabled && !m_Destroyed)
			{
				Live(true);
				if (m_PlayAutomatically && m_Animation && !isPlaying)
				{
					Play();
				}
			}
			else
			{
				Live(false);
			}
		}

		void IClockedComponent.Tick(float deltaTime, float unscaledDeltaTime)
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (s.m_Enabled)
				{
					s.Advance(deltaTime);
				}
			}
		}
	}

	public sealed class AnimationState
	{
		readonly Animation m_Owner;
		internal AnimationClip m_Clip;
		internal string m_Name;
		internal float m_Time;
		internal float m_Speed = 1f;
		internal float m_Weight;
		internal bool m_Enabled;
		internal bool m_First;
		internal WrapMode m_WrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Owner = owner;
			m_Clip = clip;
			m_Name = name;
			m_WrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
		}

		public string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public float weight
		{
			get { return m_Weight; }
			set { m_Weight = value; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public float length
		{
			get { return m_Clip ? m_Clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? m_Time / length : 0f; }
			set { m_Time = value * length; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		internal void StopState()
		{
			m_Enabled = false;
			m_Time = 0f;
		}

		bool Loops
		{
			get { return m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong; }
		}

		// Moves the play time on, fires the clip's events on the way, and ends a play that ran past its clip.
		internal void Advance(float deltaTime)
		{
			float len = length;
			float from = m_Time;
			float to = from + deltaTime * m_Speed;
			bool first = m_First;
			m_First = false;
			if (!Loops && m_WrapMode != WrapMode.ClampForever)
			{
				to = m_Speed >= 0f ? System.Math.Min(to, len) : System.Math.Max(to, 0f);
			}
			else if (m_WrapMode == WrapMode.ClampForever)
			{
				to = Mathf.Clamp(to, 0f, len);
			}
			m_Time = to;
			if (m_Clip)
			{
				m_Clip.FireEvents(m_Owner.gameObject, from, to, Loops, first);
			}
			if (Loops && len > 0f && m_Time > len * 1000f)
			{
				m_Time %= len;
			}
			if (!Loops && m_WrapMode != WrapMode.ClampForever && m_Enabled)
			{
				bool ended = m_Speed >= 0f ? m_Time >= len : m_Time <= 0f;
				if (ended && (from != to || len <= 0f || !first))
				{
					StopState();
				}
			}
		}
	}
}
