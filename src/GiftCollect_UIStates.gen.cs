/*
 * Closes the generic UI-state types nested in UIStatesParent<Enum> over GiftCollect, giving one
 * non-generic class per role. The classes name each other as type arguments, so the states set,
 * actions, bridge, builder and button for this screen all share one initializer and one state
 * type.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GiftCollect_UIActionChangeState
	: UIStatesParent<Enum>.UIActionChangeState<
		  GiftCollect,
		  GiftCollect_UIStatesInitializer,
		  GiftCollect_UIState,
		  GiftCollect_UIStates>
{

}

[Serializable]
public class GiftCollect_UIState
	: UIStatesParent<Enum>.UIState<GiftCollect>
{

}

/// <summary>
/// Abstract, so only a derived initializer can be used wherever GiftCollect_UIStatesInitializer is
/// expected.
/// </summary>
public abstract class GiftCollect_UIStatesInitializer
	: UIStatesParent<Enum>.UIStateInitializer<GiftCollect>
{

}

public class GiftCollect_UIStates
	: UIStatesParent<Enum>.UIStates<
		  GiftCollect,
		  GiftCollect_UIStatesInitializer,
		  GiftCollect_UIState>
{

}

public class GiftCollect_UIStatesActionsSynchronized
	: UIStatesParent<Enum>.UIStatesActionsSyncrhonized<
		  GiftCollect,
		  GiftCollect_UIStatesInitializer,
		  GiftCollect_UIState,
		  GiftCollect_UIStates>
{

}

public class GiftCollect_UIStatesBridge
	: UIStatesParent<Enum>.UIStatesBridge<
		  GiftCollect,
		  GiftCollect_UIStatesInitializer,
		  GiftCollect_UIState,
		  GiftCollect_UIStates>
{

}

/// <summary>
/// Its last type argument is GiftCollect_UIStatesBridge, so this builder works only with that
/// bridge type.
/// </summary>
public class GiftCollect_UIStatesBuildAndBridge
	: UIStatesParent<Enum>.UIActionBuildAndBridge<
		  GiftCollect,
		  GiftCollect_UIStatesInitializer,
		  GiftCollect_UIState,
		  GiftCollect_UIStates,
		  GiftCollect_UIStatesBridge>
{
	
}

[Serializable]
public class GiftCollect_Condition
	: UIStatesParent<Enum>.Condition<GiftCollect>
{

}

public class GiftCollect_UIStatesButton
	: UIStatesParent<Enum>.UIStateButton<
		  GiftCollect,
		  GiftCollect_UIStatesInitializer,
		  GiftCollect_UIState,
		  GiftCollect_UIStates,
		  GiftCollect_Condition>
{

}
