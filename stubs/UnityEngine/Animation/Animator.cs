// Unity engine stand-in: Animator, holding its parameters and running its controller's states on the frame clock (no posing), and AnimatorStateInfo.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Runs a single layer only: every layerIndex argument is ignored, and each
	/// StateMachineBehaviour callback is given layer 0, where Unity runs each layer of the
	/// controller on its own.
	/// </summary>
	public class Animator : Behaviour, IClockedComponent
	{
		[SerializeField] internal RuntimeAnimatorController m_Controller;
		[SerializeField] internal AnimatorCullingMode m_CullingMode = AnimatorCullingMode.AlwaysAnimate;
		[SerializeField] internal bool m_ApplyRootMotion;
		internal float m_Speed = 1f;

		// Runtime state, not copied by Instantiate: parameters by hash, layer weights and the current state.
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
		readonly Current m_Current = new Current();
		bool m_ParamsReady;
		bool m_StateReady;

		class Current
		{
			public RuntimeAnimatorController.State state;
			public int fullPathHash;
			public int shortNameHash;
			public int tagHash;
			public float time;
			public bool first;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				m_ParamsReady = false;
				m_StateReady = false;
			}
		}

		/// <summary>
		/// Culling mode and root motion are only stored here; with nothing posed they change
		/// nothing.
		/// </summary>
		public AnimatorCullingMode cullingMode
		{
			get { return m_CullingMode; }
			set { m_CullingMode = value; }
		}

		public bool applyRootMotion
		{
			get { return m_ApplyRootMotion; }
			set { m_ApplyRootMotion = value; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		// Unity's name hash: the CRC-32 of the UTF-8 text.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
				{
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return unchecked((int)~crc);
		}

		void EnsureParams()
		{
			if (m_ParamsReady)
			{
				return;
			}
			m_ParamsReady = true;
			m_Floats.Clear();
			m_Ints.Clear();
			m_Bools.Clear();
			m_Triggers.Clear();
			if (!m_Controller)
			{
				return;
			}
			foreach (RuntimeAnimatorController.Parameter p in m_Controller.m_Parameters)
			{
				int h = StringToHash(p.name);
				switch (p.type)
				{
					case AnimatorControllerParameterType.Float:
						m_Floats[h] = p.defaultFloat;
						break;
					case AnimatorControllerParameterType.Int:
						m_Ints[h] = p.defaultInt;
						break;
					case AnimatorControllerParameterType.Bool:
						m_Bools[h] = p.defaultBool;
						break;
				}
			}
		}

		void EnsureState()
		{
			EnsureParams();
			if (m_StateReady)
			{
				return;
			}
			m_StateReady = true;
			m_Current.state = null;
			m_Current.fullPathHash = 0;
			m_Current.shortNameHash = 0;
			m_Current.tagHash = 0;
			m_Current.time = 0f;
			RuntimeAnimatorController.State s = m_Controller ? m_Controller.DefaultState() : null;
			if (s != null)
			{
				EnterState(s, 0f, true);
			}
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		/// <summary>
		/// Setting a name the controller doesn't declare adds that parameter here, where Unity
		/// warns that the parameter does not exist and keeps nothing.
		/// </summary>
		public void SetFloat(int id, float value)
		{
			EnsureParams();
			m_Floats[id] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		/// <summary>
		/// An unknown parameter reads as 0 here without the warning Unity logs.
		/// </summary>
		public float GetFloat(int id)
		{
			EnsureParams();
			float v;
			return m_Floats.TryGetValue(id, out v) ? v : 0f;
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public void SetInteger(int id, int value)
		{
			EnsureParams();
			m_Ints[id] = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			EnsureParams();
			int v;
			return m_Ints.TryGetValue(id, out v) ? v : 0;
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			EnsureParams();
			m_Bools[id] = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			EnsureParams();
			bool v;
			return m_Bools.TryGetValue(id, out v) && v;
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			EnsureParams();
			m_Triggers.Add(id);
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			EnsureParams();
			m_Triggers.Remove(id);
		}

		/// <summary>
		/// Stored but never read, since only one layer runs.
		/// </summary>
		public void SetLayerWeight(int layerIndex, float weight)
		{
			m_LayerWeights[layerIndex] = weight;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureState();
			return Info();
		}

		// Transitions are immediate here, so there is never a next state.
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			EnsureState();
			string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
			RuntimeAnimatorController.State s = null;
			if (m_Controller)
			{
				s = m_Controller.FindStateByHash(StringToHash(stateName)) ?? m_Controller.FindState(shortName);
			}
			if (s != null)
			{
				PlayState(s, normalizedTime);
				return;
			}
			// A state the controller lacks is still entered here, as a clipless one-second state
			// under this full-path hash, where Unity logs that the state could not be found and
			// stays where it was.
			string full = stateName.Contains(".") ? stateName : (m_Controller ? m_Controller.m_LayerName : "Base Layer") + "." + stateName;
			PlayUnknown(StringToHash(full), StringToHash(shortName), normalizedTime);
		}

		public void Play(int stateNameHash)
		{
			Play(stateNameHash, -1, float.NegativeInfinity);
		}

		public void Play(int stateNameHash, int layer)
		{
			Play(stateNameHash, layer, float.NegativeInfinity);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			EnsureState();
			RuntimeAnimatorController.State s = m_Controller ? m_Controller.FindStateByHash(stateNameHash) : null;
			if (s != null)
			{
				PlayState(s, normalizedTime);
				return;
			}
			if (stateNameHash == m_Current.fullPathHash || stateNameHash == m_Current.shortNameHash)
			{
				PlayUnknown(m_Current.fullPathHash, m_Current.shortNameHash, normalizedTime);
				return;
			}
			PlayUnknown(stateNameHash, stateNameHash, normalizedTime);
		}

		void PlayState(RuntimeAnimatorController.State s, float normalizedTime)
		{
			if (s == m_Current.state && float.IsNegativeInfinity(normalizedTime))
			{
				return;
			}
			EnterState(s, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime, false);
		}

		// A state the controller doesn't describe: it has no clip, so it lasts one second, as an empty state does.
		void PlayUnknown(int fullPathHash, int shortNameHash, float normalizedTime)
		{
			bool same = m_Current.state == null && m_Current.fullPathHash == fullPathHash;
			if (same && float.IsNegativeInfinity(normalizedTime))
			{
				return;
			}
			ExitState();
			m_Current.state = null;
			m_Current.fullPathHash = fullPathHash;
			m_Current.shortNameHash = shortNameHash;
			m_Current.tagHash = StringToHash("");
			m_Current.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			m_Current.first = true;
		}

		float StateLength(RuntimeAnimatorController.State s)
		{
			return s != null && s.clip && s.clip.length > 0f ? s.clip.length : 1f;
		}

		bool StateLoops(RuntimeAnimatorController.State s)
		{
			return s != null && s.clip && s.clip.isLooping;
		}

		AnimatorStateInfo Info()
		{
			RuntimeAnimatorController.State s = m_Current.state;
			float len = StateLength(s);
			return new AnimatorStateInfo(m_Current.fullPathHash, m_Current.shortNameHash, m_Current.tagHash, m_Current.time / len, len, s != null ? s.speed : 1f, StateLoops(s));
		}

		void ExitState()
		{
			RuntimeAnimatorController.State s = m_Current.state;
			if (s == null)
			{
				return;
			}
			AnimatorStateInfo info = Info();
			foreach (StateMachineBehaviour b in s.behaviours)
			{
				if (b)
				{
					b.OnStateExit(this, info, 0);
				}
			}
		}

		void EnterState(RuntimeAnimatorController.State s, float normalizedTime, bool initial)
		{
			string oldMachine = m_Current.state != null ? m_Current.state.machine : "";
			if (!initial)
			{
				ExitState();
			}
			m_Current.state = s;
			m_Current.fullPathHash = StringToHash(m_Controller.FullPath(s));
			m_Current.shortNameHash = StringToHash(s.name);
			m_Current.tagHash = StringToHash(s.tag ?? "");
			m_Current.time = normalizedTime * StateLength(s);
			m_Current.first = true;
			if (!initial && oldMachine != s.machine)
			{
				RuntimeAnimatorController.StateMachine old = m_Controller.FindMachine(oldMachine);
				if (old != null)
				{
					foreach (StateMachineBehaviour b in old.behaviours)
					{
						if (b)
						{
							b.OnStateMachineExit(this, StringToHash(m_Controller.m_LayerName + "." + old.name));
						}
					}
				}
			}
			AnimatorStateInfo info = Info();
			foreach (StateMachineBehaviour b in s.behaviours)
			{
				if (b && m_Current.state == s)
				{
					b.OnStateEnter(this, info, 0);
				}
			}
		}

		// A transition's target: a state, or a sub-state machine whose entry picks the state.
		void GoTo(string target, float offset)
		{
			RuntimeAnimatorController.StateMachine machine = m_Controller.FindMachine(target);
			if (machine == null)
			{
				RuntimeAnimatorController.State s = m_Controller.FindState(target);
				if (s != null)
				{
					EnterState(s, offset, false);
				}
				return;
			}
			foreach (StateMachineBehaviour b in machine.behaviours)
			{
				if (b)
				{
					b.OnStateMachineEnter(this, StringToHash(m_Controller.m_LayerName + "." + machine.name));
				}
			}
			string chosen = machine.defaultState;
			foreach (RuntimeAnimatorController.Transition t in machine.entry)
			{
				if (ConditionsHold(t))
				{
					ConsumeTriggers(t);
					chosen = t.to;
					break;
				}
			}
			RuntimeAnimatorController.State entered = m_Controller.FindState(chosen);
			if (entered != null)
			{
				EnterState(entered, offset, false);
			}
		}

		bool ConditionsHold(RuntimeAnimatorController.Transition t)
		{
			foreach (RuntimeAnimatorController.Condition c in t.conditions)
			{
				int h = StringToHash(c.parameter);
				bool ok;
				switch (c.mode)
				{
					case RuntimeAnimatorController.ConditionMode.If:
						ok = m_Triggers.Contains(h) || GetBool(h);
						break;
					case RuntimeAnimatorController.ConditionMode.IfNot:
						ok = !GetBool(h);
						break;
					case RuntimeAnimatorController.ConditionMode.Greater:
						ok = Number(h) > c.threshold;
						break;
					case RuntimeAnimatorController.ConditionMode.Less:
						ok = Number(h) < c.threshold;
						break;
					case RuntimeAnimatorController.ConditionMode.Equals:
						ok = Number(h) == c.threshold;
						break;
					case RuntimeAnimatorController.ConditionMode.NotEqual:
						ok = Number(h) != c.threshold;
						break;
					default:
						ok = false;
						break;
				}
				if (!ok)
				{
					return false;
				}
			}
			return true;
		}

		float Number(int h)
		{
			int i;
			if (m_Ints.TryGetValue(h, out i))
			{
				return i;
			}
			return GetFloat(h);
		}

		void ConsumeTriggers(RuntimeAnimatorController.Transition t)
		{
			foreach (RuntimeAnimatorController.Condition c in t.conditions)
			{
				if (c.mode == RuntimeAnimatorController.ConditionMode.If)
				{
					m_Triggers.Remove(StringToHash(c.parameter));
				}
			}
		}

		bool ExitTimeReached(RuntimeAnimatorController.Transition t, float fromNt, float toNt, bool loops)
		{
			if (!t.hasExitTime)
			{
				return t.conditions.Count > 0;
			}
			if (loops && t.exitTime < 1f)
			{
				return Math.Floor(fromNt - t.exitTime) < Math.Floor(toNt - t.exitTime) || (m_Current.first && fromNt == t.exitTime);
			}
			return toNt >= t.exitTime;
		}

		/// <summary>
		/// A transition is taken on the same tick its conditions and exit time hold, with no blend
		/// over its duration as Unity does, and only Any State transitions and those leaving the
		/// current state are checked.
		/// </summary>
		void IClockedComponent.Tick(float deltaTime, float unscaledDeltaTime)
		{
			EnsureState();
			RuntimeAnimatorController.State s = m_Current.state;
			float stateSpeed = s != null ? s.speed : 1f;
			float len = StateLength(s);
			bool loops = StateLoops(s);
			float from = m_Current.time;
			float to = from + deltaTime * m_Speed * stateSpeed;
			bool first = m_Current.first;
			m_Current.first = false;
			m_Current.time = to;
			if (s != null && s.clip)
			{
				float clipFrom = from, clipTo = to;
				if (!loops)
				{
					clipFrom = Math.Min(from, len);
					clipTo = Math.Min(to, len);
				}
				if (clipTo != clipFrom || first)
				{
					s.clip.FireEvents(gameObject, clipFrom, clipTo, loops, first);
				}
			}
			if (m_Current.state != s || !m_Controller)
			{
				return;
			}
			if (s != null)
			{
				AnimatorStateInfo info = Info();
				foreach (StateMachineBehaviour b in s.behaviours)
				{
					if (b)
					{
						b.OnStateUpdate(this, info, 0);
					}
				}
			}
			if (m_Current.state != s)
			{
				return;
			}
			float fromNt = from / len, toNt = to / len;
			string current = s != null ? s.name : null;
			foreach (RuntimeAnimatorController.Transition t in m_Controller.m_Transitions)
			{
				bool any = t.from == "Any" || t.from == "AnyState" || t.from == "Any State";
				if (!any)
				{
					continue;
				}
				if (ConditionsHold(t) && ExitTimeReached(t, fromNt, toNt, loops))
				{
					ConsumeTriggers(t);
					GoTo(t.to, t.offset);
					return;
				}
			}
			if (current == null)
			{
				return;
			}
			foreach (RuntimeAnimatorController.Transition t in m_Controller.m_Transitions)
			{
				if (t.from != current)
				{
					continue;
				}
				if (ConditionsHold(t) && ExitTimeReached(t, fromNt, toNt, loops))
				{
					ConsumeTriggers(t);
					GoTo(t.to, t.offset);
					return;
				}
			}
		}

		internal override void OnActiveChanged(bool active)
		{
			if (active && m_Enabled && !m_Destroyed && !gameObject.isAsset)
			{
				ComponentClock.Add(this);
			}
			else
			{
				// Its object going inactive starts the controller again from the default state;
				// disabling the component only pauses it where it is.
				if (!gameObject.activeInHierarchy)
				{
					m_StateReady = false;
				}
				ComponentClock.Remove(this);
			}
		}
	}

	public struct AnimatorStateInfo
	{
		int m_FullPathHash;
		int m_ShortNameHash;
		int m_TagHash;
		float m_NormalizedTime;
		float m_Length;
		float m_Speed;
		bool m_Loop;

		internal AnimatorStateInfo(int fullPathHash, int shortNameHash, int tagHash, float normalizedTime, float length, float speed, bool loop)
		{
			m_FullPathHash = fullPathHash;
			m_ShortNameHash = shortNameHash;
			m_TagHash = tagHash;
			m_NormalizedTime = normalizedTime;
			m_Length = length;
			m_Speed = speed;
			m_Loop = loop;
		}

		public int fullPathHash
		{
			get { return m_FullPathHash; }
		}

		public int shortNameHash
		{
			get { return m_ShortNameHash; }
		}

		public int tagHash
		{
			get { return m_TagHash; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float length
		{
			get { return m_Length; }
		}

		public float speed
		{
			get { return m_Speed; }
		}

		public bool loop
		{
			get { return m_Loop; }
		}

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == m_FullPathHash || h == m_ShortNameHash;
		}

	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}
}
