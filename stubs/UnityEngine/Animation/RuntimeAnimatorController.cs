// Unity engine stand-in: RuntimeAnimatorController, the data of a one-layer state machine (states with clips, transitions on parameters), and StateMachineBehaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		[SerializeField] internal string m_DefaultState;
		[SerializeField] internal List<State> m_States = new List<State>();
		[SerializeField] internal List<Transition> m_Transitions = new List<Transition>();
		[SerializeField] internal List<Parameter> m_Parameters = new List<Parameter>();
		[SerializeField] internal List<StateMachine> m_StateMachines = new List<StateMachine>();
		[SerializeField] internal int m_LayerCount = 1;
		[SerializeField] internal string m_LayerName = "Base Layer";

		// A state: its name, the sub-state machine it sits in ("" for the layer's own), its clip and speed, and the behaviours on it.
		[Serializable]
		public class State
		{
			public string name = "";
			public string machine = "";
			public string tag = "";
			public AnimationClip clip;
			public float speed = 1f;
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		}

		// A transition from a state ("Any" for any state) to a state or a sub-state machine, when all its conditions hold
		// (and, with an exit time, once the source state's normalized time reaches it).
		[Serializable]
		public class Transition
		{
			public string from = "";
			public string to = "";
			public bool hasExitTime;
			public float exitTime = 1f;
			public float offset;
			public List<Condition> conditions = new List<Condition>();
		}

		[Serializable]
		public class Condition
		{
			public ConditionMode mode = ConditionMode.If;
			public string parameter = "";
			public float threshold;
		}

		public enum ConditionMode
		{
			If = 1,
			IfNot = 2,
			Greater = 3,
			Less = 4,
			Equals = 6,
			NotEqual = 7
		}

		[Serializable]
		public class Parameter
		{
			public string name = "";
			public AnimatorControllerParameterType type = AnimatorControllerParameterType.Float;
			public float defaultFloat;
			public int defaultInt;
			public bool defaultBool;
		}

		// A sub-state machine: entering it runs its behaviours' OnStateMachineEnter, then its entry transitions pick the state.
		[Serializable]
		public class StateMachine
		{
			public string name = "";
			public string defaultState = "";
			public List<Transition> entry = new List<Transition>();
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		}

		public AnimationClip[] animationClips
		{
			get
			{
				List<AnimationClip> clips = new List<AnimationClip>();
				foreach (State s in m_States)
				{
					if (s.clip && !clips.Contains(s.clip))
					{
						clips.Add(s.clip);
					}
				}
				return clips.ToArray();
			}
		}

		internal State FindState(string name)
		{
			foreach (State s in m_States)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			return null;
		}

		internal State FindStateByHash(int hash)
		{
			foreach (State s in m_States)
			{
				if (Animator.StringToHash(s.name) == hash || Animator.StringToHash(FullPath(s)) == hash)
				{
					return s;
				}
			}
			return null;
		}

		internal StateMachine FindMachine(string name)
		{
			foreach (StateMachine m in m_StateMachines)
			{
				if (m.name == name)
				{
					return m;
				}
			}
			return null;
		}

		internal string FullPath(State s)
		{
			return string.IsNullOrEmpty(s.machine) ? m_LayerName + "." + s.name : m_LayerName + "." + s.machine + "." + s.name;
		}

		internal State DefaultState()
		{
			State s = string.IsNullOrEmpty(m_DefaultState) ? null : FindState(m_DefaultState);
			return s ?? (m_States.Count > 0 ? m_States[0] : null);
		}
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
		}

		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
		}
	}
}
