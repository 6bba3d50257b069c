/*
 * Binds the UIStatesParent<Enum> building blocks to RateThisLevel so that each role has a
 * concrete, named class instead of a long generic type.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Change-state action over the same four types as the sync and bridge classes: screen,
/// initializer, state and states set.
/// </summary>
public class RateThisLevel_UIActionChangeState
	: UIStatesParent<Enum>.UIActionChangeState<
		  RateThisLevel,
		  RateThisLevel_UIStatesInitializer,
		  RateThisLevel_UIState,
		  RateThisLevel_UIStates>
{

}

[Serializable]
public class RateThisLevel_UIState
	: UIStatesParent<Enum>.UIState<RateThisLevel>
{

}

public abstract class RateThisLevel_UIStatesInitializer
	: UIStatesParent<Enum>.UIStateInitializer<RateThisLevel>
{

}

/// <summary>
/// Takes only the screen, initializer and state types, while the action, sync, bridge and button
/// classes each name RateThisLevel_UIStates in turn.
/// </summary>
public class RateThisLevel_UIStates
	: UIStatesParent<Enum>.UIStates<
		  RateThisLevel,
		  RateThisLevel_UIStatesInitializer,
		  RateThisLevel_UIState>
{

}

public class RateThisLevel_UIStatesActionsSynchronized
	: UIStatesParent<Enum>.UIStatesActionsSyncrhonized<
		  RateThisLevel,
		  RateThisLevel_UIStatesInitializer,
		  RateThisLevel_UIState,
		  RateThisLevel_UIStates>
{

}

/// <summary>
/// RateThisLevel_UIStatesBuildAndBridge uses this bridge as a type argument, so changing its base
/// changes what that builder accepts.
/// </summary>
public class RateThisLevel_UIStatesBridge
	: UIStatesParent<Enum>.UIStatesBridge<
		  RateThisLevel,
		  RateThisLevel_UIStatesInitializer,
		  RateThisLevel_UIState,
		  RateThisLevel_UIStates>
{

}

public class RateThisLevel_UIStatesBuildAndBridge
	: UIStatesParent<Enum>.UIActionBuildAndBridge<
		  RateThisLevel,
		  RateThisLevel_UIStatesInitializer,
		  RateThisLevel_UIState,
		  RateThisLevel_UIStates,
		  RateThisLevel_UIStatesBridge>
{
	
}

[Serializable]
public class RateThisLevel_Condition
	: UIStatesParent<Enum>.Condition<RateThisLevel>
{

}

public class RateThisLevel_UIStatesButton
	: UIStatesParent<Enum>.UIStateButton<
		  RateThisLevel,
		  RateThisLevel_UIStatesInitializer,
		  RateThisLevel_UIState,
		  RateThisLevel_UIStates,
		  RateThisLevel_Condition>
{

}
