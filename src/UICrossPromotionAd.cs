/*
 * Holds inspector-assigned references for a cross-promotion ad view: its texture, incentivized and
 * non-incentivized buttons, video object, powerup group and description label.
 */
using UnityEngine;

public class UICrossPromotionAd : MonoBehaviour
{
    public UITexture m_Texture;

    public GameObject m_IncentivizedButton;
    public GameObject m_NonIncentivizedButton;

    public GameObject m_Video;

    [System.Serializable]
    public class PowerupGroup
    {
        public GameObject m_Transform;
        public GameObject m_Prefab;
    }

    public PowerupGroup m_PowerupGroup;

    public UILabel m_Description;
}
