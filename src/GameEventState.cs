using UnityEngine;

public class GameEventState : MonoBehaviour
{
	// Set this to the desired state if there is no event when we attempt to enter game event state.
	public static Game.eStates ms_NoEventState = Game.eStates.map;

	/// <summary>
	/// This runs on entering event state. With no active event, it redirects to ms_NoEventState.
	/// </summary>
	void Start()
	{
		// Entering the event map makes the available event the active one.
		GameEvent evt = GameEventManager.get.activeEvent ?? (GameEventManager.get.activeEvent = GameEventManager.get.availableEvent);

		if (evt == null)
		{
			ZEventSystem.Raise(new GameRequestStateEvent(ms_NoEventState, Game.eStates.map));
			// The redirect target is used once, then goes back to map whichever branch runs.
			ms_NoEventState = Game.eStates.map;

			return;
		}
		else
		{
			ms_NoEventState = Game.eStates.map;
		}

		// set up correct styles for the event.
		AltMapStyle.instance.SetStyleSet(evt.m_Data.m_StyleMap);
		AltMapStyle.instance.SetStyleSet(evt.m_Data.m_StyleMap);

		GameObject uiPrefab = Prefabber.LoadGameObject(evt.m_Data.m_HomeScreen);
		Prefabber.Build(uiPrefab, transform);
		
		// Lives for this session come from the event's own life type.
		Game.Get.progressTracking.currentLifeType = evt.m_Data.m_LifeType;

		ZEventSystem.Raise(new DismissScreenWipe());
	}
}
