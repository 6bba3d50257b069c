/*
 * Toggles one of two reward panels in response to UI button messages, picking the easy or hard
 * panel by the button's click command string. An inactive panel is simply activated, while an
 * active one has its child Animator moved between show and hide states.
 */
using UnityEngine;

public class CustomStreakInfoPopup : MonoBehaviour {
    
	public GameObject m_EasyBankItems;
    public GameObject m_HardBankItems;
    
    ZEventBank m_EventBank;


    void OnEnable()
    {
		
        // Rebuilt on every enable and emptied in OnDisable, so the handler below is wired up only
        // while this component is active.
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent)
            );		
    }
	
    void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    void OnUIMessageEvent(UIMessageEvent e)
    {
        switch (e.buttonZ.m_ClickCommand)
        {
            case "show treasure easy":
                if (m_EasyBankItems.activeSelf)
                {
                    Animator anim = m_EasyBankItems.GetComponentInChildren<Animator>();
                    // Only layer 0 is read: Complete leads to Show, Show leads to Hide, and any
                    // other state leaves the panel as it is.
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName("Complete"))
                    {
                        anim.Play("BankItemAnimParent_Show");
                    }
                    else if (anim.GetCurrentAnimatorStateInfo(0).IsName("BankItemAnimParent_Show"))
                    {
                        anim.Play("BankItemAnimParent_Hide");
                    }
                }
                else
                {
                    m_EasyBankItems.SetActive(true);
                }
                break;
            case "show treasure hard":
                // Same toggle as the easy branch, applied to the hard panel.
                if (m_HardBankItems.activeSelf)
                {
                    Animator anim = m_HardBankItems.GetComponentInChildren<Animator>();
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName("Complete"))
                    {
                        anim.Play("BankItemAnimParent_Show");
                    }
                    else if (anim.GetCurrentAnimatorStateInfo(0).IsName("BankItemAnimParent_Show"))
                    {
                        anim.Play("BankItemAnimParent_Hide");
                    }
                }
                else
                {
                    m_HardBankItems.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

	
}
