/*
 * Sets the StageSet on the same object to the game's post-puzzle state, and turns the back button
 * into a request for that state with map as the second state.
 */
using UnityEngine;

public class LevelEndScoreShare : MonoBehaviour
{
    ZEventBank m_EventBank;
    StageSet m_StageSet;

    private void Start()
    {
        m_StageSet = GetComponent<StageSet>();
        if (m_StageSet != null)
        {
            Game.eStates postState = Game.Get.CalcPostPuzzleState();
            m_StageSet.m_NextState = postState;
        }
    }
    
    private void OnEnable()
    {
        m_EventBank = new ZEventBank(new ZEventBank.ListenerSet[] { ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent) });
    }

    private void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    private void OnUIMessageEvent(UIMessageEvent oEvent)
    {
        // Without a StageSet, the back button is ignored.
        if (oEvent.buttonZ.m_ClickCommand == "backbutton" && !UIGlobal.instance.isModalDialogActive() && m_StageSet != null)
        {
            ZEventSystem.Raise(new GameRequestStateEvent(m_StageSet.m_NextState, Game.eStates.map));
        }
    }
}
