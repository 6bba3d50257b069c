/*
 * Raises IntermittentShareStartedEvent on Start, and while enabled moves the game on when a back
 * button message arrives and no modal dialog is open.
 */
using UnityEngine;

public class IntermittentShareStartedEvent : ZGameEvent
{
    public IntermittentShareStartedEvent(){}
}

public class LevelEndIntermittentShare : MonoBehaviour
{
    ZEventBank m_EventBank;

    private void OnEnable()
    {
        // Registered in OnEnable and removed in OnDisable, so messages are handled only while the
        // component is enabled.
        m_EventBank = new ZEventBank(new ZEventBank.ListenerSet[] { ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent) });
    }

    private void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    private void Start()
    {
        ZEventSystem.Raise(new IntermittentShareStartedEvent());
    }

    private void OnUIMessageEvent(UIMessageEvent oEvent)
    {
        if (oEvent.buttonZ.m_ClickCommand == "backbutton" && !UIGlobal.instance.isModalDialogActive())
        {
            Game.Get.Next();
        }
    }
}
