using UnityEngine;

/// <summary>
/// Sits on a state's object (a cutscene, a share screen) and names the state that follows it.
/// Next() moves on; with a time-out above zero it moves on by itself once that many seconds have
/// run while not paused.
/// </summary>
public class StageSet : MonoBehaviour
{
	public Game.eStates m_NextState = Game.eStates.map;
	public float m_TimeOut = 0.0f;

	private float m_fElapsed = 0.0f;
	private int m_nPaused = 0;
	private bool m_bDone = false;

	void Update()
	{
		if (m_bDone || m_nPaused > 0 || m_TimeOut <= 0.0f)
		{
			return;
		}
		m_fElapsed += Time.deltaTime;
		if (m_fElapsed >= m_TimeOut)
		{
			Next();
		}
	}

	public void Next()
	{
		// Once: the state change that follows tears this object down.
		if (m_bDone)
		{
			return;
		}
		m_bDone = true;
		ZEventSystem.Raise(new GameRequestStateEvent(m_NextState, Game.eStates.map));
	}

	public void Pause()
	{
		m_nPaused++;
	}

	public void Unpause()
	{
		if (m_nPaused > 0)
		{
			m_nPaused--;
		}
	}
}
