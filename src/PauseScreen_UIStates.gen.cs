/*
 * Repeats the same pattern for PauseScreen: every class is an empty subclass of a nested
 * UIStatesParent<Enum> type with PauseScreen as its first type argument, so it adds no members and
 * all behaviour comes from the base.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PauseScreen_UIActionChangeState
	: UIStatesParent<Enum>.UIActionChangeState<
		  PauseScreen,
		  PauseScreen_UIStatesInitializer,
		  PauseScreen_UIState,
		  PauseScreen_UIStates>
{

}

/// <summary>
/// [Serializable] marks this state type, like PauseScreen_Condition, so its instances can be saved
/// as serialized field data.
/// </summary>
[Serializable]
public class PauseScreen_UIState
	: UIStatesParent<Enum>.UIState<PauseScreen>
{

}

public abstract class PauseScreen_UIStatesInitializer
	: UIStatesParent<Enum>.UIStateInitializer<PauseScreen>
{

}

public class PauseScreen_UIStates
	: UIStatesParent<Enum>.UIStates<
		  PauseScreen,
		  PauseScreen_UIStatesInitializer,
		  PauseScreen_UIState>
{

}

public class PauseScreen_UIStatesActionsSynchronized
	: UIStatesParent<Enum>.UIStatesActionsSyncrhonized<
		  PauseScreen,
		  PauseScreen_UIStatesInitializer,
		  PauseScreen_UIState,
		  PauseScreen_UIStates>
{

}

public class PauseScreen_UIStatesBridge
	: UIStatesParent<Enum>.UIStatesBridge<
		  PauseScreen,
		  PauseScreen_UIStatesInitializer,
		  PauseScreen_UIState,
		  PauseScreen_UIStates>
{

}

public class PauseScreen_UIStatesBuildAndBridge
	: UIStatesParent<Enum>.UIActionBuildAndBridge<
		  PauseScreen,
		  PauseScreen_UIStatesInitializer,
		  PauseScreen_UIState,
		  PauseScreen_UIStates,
		  PauseScreen_UIStatesBridge>
{
	
}

[Serializable]
public class PauseScreen_Condition
	: UIStatesParent<Enum>.Condition<PauseScreen>
{

}

/// <summary>
/// The button is the only class here given a Condition type, PauseScreen_Condition, as its fifth
/// argument.
/// </summary>
public class PauseScreen_UIStatesButton
	: UIStatesParent<Enum>.UIStateButton<
		  PauseScreen,
		  PauseScreen_UIStatesInitializer,
		  PauseScreen_UIState,
		  PauseScreen_UIStates,
		  PauseScreen_Condition>
{

}
