/*
 * Defines ZGameEvent subclasses that carry a CParseWrapper.EOperation: one for when an operation
 * begins and one that adds its boolean result. A third event carries no data at all.
 */
using UnityEngine;

public class CParseOperationEvent : ZGameEvent
{
	public CParseOperationEvent( CParseWrapper.EOperation eOp, bool bResult )
	{
		Operation = eOp;
		Result = bResult;
	}

	public CParseWrapper.EOperation	Operation
	{
		get; private set;
	}

	public bool						Result
	{
		get; private set;
	}
}

public class CParseOperationBeginEvent : ZGameEvent
{
	public CParseOperationBeginEvent( CParseWrapper.EOperation eOp )
	{
		Operation = eOp;
	}

	public CParseWrapper.EOperation	Operation
	{
		get; private set;
	}
}

public class CParseMergeServerToLocalEvent : ZGameEvent
{
	public CParseMergeServerToLocalEvent()
	{
		
	}
}
