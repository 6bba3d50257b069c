using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// T is the base every state enum converts to (System.Enum through UIStatesWrapper), so the
/// nested types can require "E : T" of a screen's enum.
public class UIStatesParent<T>
{
	public UIStatesParent()
	{
	}

	// One state of a screen: the objects shown only in it and the actions run on entering or leaving it.
	[Serializable]
	public class UIState<E> where E : T
	{
		public E m_State;
		public List<GameObject> m_Objects = new List<GameObject>();
		public List<UIActionTrigger> m_Actions = new List<UIActionTrigger>();
	}

	// Supplies the state a screen opens in; a screen without one opens in UIStates.m_InitialState.
	public abstract class UIStateInitializer<E> : MonoBehaviour where E : T
	{
		public abstract E InitialState();
	}

	public class UIStates<E, Init, State> : MonoBehaviour, Backstack.BackstackTracking
		where E : T
		where Init : UIStateInitializer<E>
		where State : UIState<E>
	{
		public delegate IEnumerator ActionsRunner(List<UIAction> actions);

		public E m_InitialState;
		public List<State> m_States = new List<State>();
		// When set, each change is pushed on the Backstack so the back button returns to the previous state.
		public bool m_UseBackstack = true;

		// Set by UIStatesActionsSyncrhonized to run the actions one after another.
		[NonSerialized]
		public ActionsRunner runner;

		E m_Current;
		bool m_Started;
		bool m_Changing;
		readonly Queue<E> m_Queued = new Queue<E>();

		public E currentState
		{
			get { return m_Current; }
		}

		public bool isChanging
		{
			get { return m_Changing; }
		}

		void Awake()
		{
			Init init = GetComponent<Init>();
			m_Current = init != null ? init.InitialState() : m_InitialState;
		}

		void Start()
		{
			// The first state is entered without leaving another one.
			m_Started = true;
			ShowObjects(m_Current);
			RunActions(CollectActions(default(State), FindState(m_Current)));
		}

		void OnDestroy()
		{
			Backstack.ClearOwnerFromBackstack(this);
		}

		public bool IsIn(E state)
		{
			return EqualityComparer<E>.Default.Equals(m_Current, state);
		}

		public State FindState(E state)
		{
			for (int i = 0; i < m_States.Count; i++)
			{
				if (m_States[i] != null && EqualityComparer<E>.Default.Equals(m_States[i].m_State, state))
				{
					return m_States[i];
				}
			}
			return null;
		}

		public void ChangeState(E to)
		{
			ChangeState(to, m_UseBackstack);
		}

		public void ChangeState(E to, bool bPushBackstack)
		{
			if (!m_Started)
			{
				m_Current = to;
				return;
			}
			// A change asked for while the actions of another still run waits its turn.
			if (m_Changing)
			{
				m_Queued.Enqueue(to);
				return;
			}
			if (IsIn(to))
			{
				return;
			}
			E from = m_Current;
			if (bPushBackstack)
			{
				Backstack.PushBackstack(new Backstack.BackstackEntry(this, from, to, true));
			}
			m_Current = to;
			ShowObjects(to);
			List<UIAction> actions = CollectActions(FindState(from), FindState(to));
			if (runner != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(crRunInTurn(actions));
			}
			else
			{
				RunActions(actions);
			}
		}

		IEnumerator crRunInTurn(List<UIAction> actions)
		{
			m_Changing = true;
			yield return StartCoroutine(runner(actions));
			m_Changing = false;
			if (m_Queued.Count > 0)
			{
				ChangeState(m_Queued.Dequeue());
			}
		}

		// The exit actions of the old state come first, then the entry actions of the new one.
		List<UIAction> CollectActions(State from, State to)
		{
			List<UIAction> actions = new List<UIAction>();
			if (from != null)
			{
				foreach (UIActionTrigger trigger in from.m_Actions)
				{
					if (trigger != null && trigger.m_OnExit && trigger.m_Action != null)
					{
						actions.Add(trigger.m_Action);
					}
				}
			}
			if (to != null)
			{
				foreach (UIActionTrigger trigger in to.m_Actions)
				{
					if (trigger != null && trigger.m_OnEntry && trigger.m_Action != null)
					{
						actions.Add(trigger.m_Action);
					}
				}
			}
			return actions;
		}

		void RunActions(List<UIAction> actions)
		{
			foreach (UIAction action in actions)
			{
				if (gameObject.activeInHierarchy)
				{
					StartCoroutine(action.Execute());
				}
				else
				{
					// An inactive screen runs no coroutines: the actions step through at once.
					IEnumerator e = action.Execute();
					while (e.MoveNext())
					{
					}
				}
			}
		}

		// Objects of the current state are shown after the others are hidden, so one shared by two states stays up.
		void ShowObjects(E state)
		{
			foreach (State s in m_States)
			{
				if (s != null && !EqualityComparer<E>.Default.Equals(s.m_State, state))
				{
					foreach (GameObject go in s.m_Objects)
					{
						UIGlobal.setActiveSafe(go, false);
					}
				}
			}
			State current = FindState(state);
			if (current != null)
			{
				foreach (GameObject go in current.m_Objects)
				{
					UIGlobal.setActiveSafe(go, true);
				}
			}
		}

		public bool ValidRevert(object from, object to)
		{
			return this != null && isActiveAndEnabled && to is E && IsIn((E)to);
		}

		public void RevertChange(object from, object to)
		{
			ChangeState((E)from, false);
		}
	}

	// Changes a screen to m_To when run; it finishes once the change's actions are through.
	public class UIActionChangeState<E, Init, State, States> : UIAction
		where E : T
		where Init : UIStateInitializer<E>
		where State : UIState<E>
		where States : UIStates<E, Init, State>
	{
		public States m_States;
		public E m_To;

		public override IEnumerator Execute()
		{
			if (m_States == null)
			{
				m_States = GetComponentInParent<States>();
			}
			if (m_States == null)
			{
				yield break;
			}
			m_States.ChangeState(m_To);
			while (m_States != null && m_States.isChanging)
			{
				yield return null;
			}
		}
	}

	// Beside a screen's UIStates: runs the actions of each change in order, each waiting for the one before.
	public class UIStatesActionsSyncrhonized<E, Init, State, States> : MonoBehaviour
		where E : T
		where Init : UIStateInitializer<E>
		where State : UIState<E>
		where States : UIStates<E, Init, State>
	{
		public States m_States;

		void OnEnable()
		{
			if (m_States == null)
			{
				m_States = GetComponent<States>();
			}
			if (m_States != null)
			{
				m_States.runner = crRunInOrder;
			}
		}

		void OnDisable()
		{
			if (m_States != null)
			{
				m_States.runner = null;
			}
		}

		IEnumerator crRunInOrder(List<UIAction> actions)
		{
			foreach (UIAction action in actions)
			{
				if (action != null)
				{
					yield return StartCoroutine(action.Execute());
				}
			}
		}
	}

	// Stands for a screen's UIStates that lives in another hierarchy (built at run time): changes go through it.
	public class UIStatesBridge<E, Init, State, States> : MonoBehaviour
		where E : T
		where Init : UIStateInitializer<E>
		where State : UIState<E>
		where States : UIStates<E, Init, State>
	{
		public States m_States;

		public bool isBridged
		{
			get { return m_States != null; }
		}

		public void Bridge(States states)
		{
			m_States = states;
		}

		public void ChangeState(E to)
		{
			if (m_States != null)
			{
				m_States.ChangeState(to);
			}
		}

		public bool IsIn(E state)
		{
			return m_States != null && m_States.IsIn(state);
		}
	}

	// Builds a screen from m_Prefab (as a modal dialog under UIGlobal unless m_Parent is given), bridges its
	// UIStates through m_Bridge and opens it in m_OpenIn.
	public class UIActionBuildAndBridge<E, Init, State, States, Bridge> : UIAction
		where E : T
		where Init : UIStateInitializer<E>
		where State : UIState<E>
		where States : UIStates<E, Init, State>
		where Bridge : UIStatesBridge<E, Init, State, States>
	{
		public GameObject m_Prefab;
		public Transform m_Parent;
		public Bridge m_Bridge;
		public E m_OpenIn;

		[NonSerialized]
		public GameObject m_Built;

		public override IEnumerator Execute()
		{
			if (m_Built == null && m_Prefab != null)
			{
				if (m_Parent != null)
				{
					m_Built = NGUITools.AddChild(m_Parent.gameObject, m_Prefab);
				}
				else
				{
					m_Built = UIGlobal.instance.showModalDialog(m_Prefab);
					UIGlobal.instance.pushPopup(m_Built, false);
				}
			}
			if (m_Built == null)
			{
				yield break;
			}
			States states = m_Built.GetComponentInChildren<States>(true);
			if (m_Bridge != null)
			{
				m_Bridge.Bridge(states);
			}
			if (states != null)
			{
				states.ChangeState(m_OpenIn, false);
			}
		}
	}

	// Which states something holds in: In the listed ones, NotIn them, or All.
	[Serializable]
	public class Condition<E> where E : T
	{
		public UIStatesConditionTypes m_Type = UIStatesConditionTypes.All;
		public List<E> m_States = new List<E>();

		public bool Holds(E current)
		{
			switch (m_Type)
			{
				case UIStatesConditionTypes.In:
					return m_States.Contains(current);
				case UIStatesConditionTypes.NotIn:
					return !m_States.Contains(current);
				default:
					return true;
			}
		}
	}

	// On NGUI's OnClick: the first entry whose condition holds for the screen's state switches it or runs its action.
	public class UIStateButton<E, Init, State, States, Cond> : MonoBehaviour
		where E : T
		where Init : UIStateInitializer<E>
		where State : UIState<E>
		where States : UIStates<E, Init, State>
		where Cond : Condition<E>
	{
		[Serializable]
		public class Entry
		{
			public Cond m_Condition;
			public UIActionTypes m_Type;
			public E m_SwitchTo;
			public UIAction m_Action;
		}

		public States m_States;
		public List<Entry> m_Entries = new List<Entry>();

		void Awake()
		{
			if (m_States == null)
			{
				m_States = GetComponentInParent<States>();
			}
		}

		void OnClick()
		{
			if (m_States == null)
			{
				return;
			}
			E current = m_States.currentState;
			foreach (Entry entry in m_Entries)
			{
				if (entry == null || (entry.m_Condition != null && !entry.m_Condition.Holds(current)))
				{
					continue;
				}
				if (entry.m_Type == UIActionTypes.SwitchTo)
				{
					m_States.ChangeState(entry.m_SwitchTo);
				}
				else if (entry.m_Action != null)
				{
					StartCoroutine(entry.m_Action.Execute());
				}
				return;
			}
		}
	}
}
