/*
 * Reacts to UI button messages while enabled. Each message's click command is matched against the
 * button text of every reward definition, and the matching definition's treasure box is shown or
 * toggled.
 */
using UnityEngine;
using System;

public class UICustomRewardsPopup : MonoBehaviour 
{
    [Serializable]
    public class CustomRewardDefinition
    {
        public GameObject m_TreasureBoxAnimator;
        public string m_ButtonText;
    }

    // Unity Inspector Properties
    public CustomRewardDefinition[] m_Rewards;
    // Private Members
    private ZEventBank m_EventBank;

    void OnEnable()
    {
        // The listener exists only between OnEnable and OnDisable, which removes it.
        m_EventBank = new ZEventBank(ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent));
    }

    void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    void OnUIMessageEvent(UIMessageEvent e)
    {
        for (int rewardIndex = 0;
            rewardIndex != m_Rewards.Length;
            ++rewardIndex)
        {
            if (e.buttonZ.m_ClickCommand == m_Rewards[rewardIndex].m_ButtonText)
            {
                GameObject treasureBox = m_Rewards[rewardIndex].m_TreasureBoxAnimator;

                // An inactive box is simply activated. An active box flips its animator on layer 0
                // from Complete to Show, or from Show to Hide, and ignores any other state.
                if (treasureBox.activeSelf)
                {
                    Animator animator = treasureBox.GetComponentInChildren<Animator>();
                    AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    if (stateInfo.IsName("Complete"))
                    {
                        animator.Play("BankItemAnimParent_Show");
                    }
                    else
                    {
                        if (animator.GetCurrentAnimatorStateInfo(0).IsName("BankItemAnimParent_Show"))
                        {
                            animator.Play("BankItemAnimParent_Hide");
                        }
                    }
                }
                else
                {
                    treasureBox.SetActive(true);
                }
            }
        }
    }
} 
