using System;
using System.Collections.Generic;

// Holds by id: something is held while any hold placed is not yet released.
public class HoldSystem
{
	HashSet<Guid> m_Holds = new HashSet<Guid>();

	public bool isHeld { get { return m_Holds.Count > 0; } }

	public Guid Hold()
	{
		Guid id = Guid.NewGuid();
		m_Holds.Add(id);
		return id;
	}

	// Placing a hold twice under one id keeps a single hold.
	public void Hold(Guid id)
	{
		m_Holds.Add(id);
	}

	public void Release(Guid id)
	{
		m_Holds.Remove(id);
	}

	public void Clear()
	{
		m_Holds.Clear();
	}
}
