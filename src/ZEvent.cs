/*
 * Event payloads derived from ZGameEvent: a state transition, a loading-screen event tracking
 * pending work against a real-time deadline, and a bare level-set change notice.
 */
using UnityEngine;

public class GameStateBeginTransition : ZGameEvent {
	public GameStateBeginTransition( Game.eStates eEnding, Game.eStates eNext ) {
		ending = eEnding;
		next = eNext;
	}
	public Game.eStates ending {get; private set;}
	public Game.eStates next {get; private set;}
}
public class GameLoadingScreenEvent : ZGameEvent {
	public GameLoadingScreenEvent( float fTimeOutSeconds = 99f ) {
		m_fTimeOut = Time.realtimeSinceStartup + fTimeOutSeconds;
	}
	public bool processing {
		get {
			// False once the count reaches zero or the deadline passes; created at 10s with the
			// default 99, it ends at 109s regardless of unmatched Add calls.
			return m_nProcesses > 0 && Time.realtimeSinceStartup < m_fTimeOut;
		}
	}
	public void Add() {
		m_nProcesses++;
	}
	public void Remove() {
		m_nProcesses--;
	}
	int m_nProcesses;
	float m_fTimeOut;
}
public class LoadedLevelSetChanged : ZGameEvent {
	public LoadedLevelSetChanged() {}
}
