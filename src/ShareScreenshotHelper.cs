//--------------------------------------------------------------------------------------------------
// PURPOSE:
//  Provides objects for ShareManager
//--------------------------------------------------------------------------------------------------


using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the screenshot elements that ShareManager reads and toggles objects when a
/// ToggleElementsForScreenshotEvent is raised.
/// </summary>
public class ShareScreenshotHelper:MonoBehaviour
{
	
	public GameObject m_Logo;
	public GameObject m_flash;
	public GameObject m_Canvas;
	public UILabel m_Header;
	public Camera m_Camera;
	public Transform m_TopLeftCorner;
	public Transform m_BottomRightCorner;
    
    // The "play games with friends" text uses m_BottomRightCorner for alignment.
    // Therefore, if we change m_BottomRightCorner, the text will be wrong.
    // This separate BottomRightCorner is used for the text "play games with friends"
    public Transform m_BottomRightCornerForInviteCopy;
    
    [System.Serializable]
    public class ToggleInfo
    {
        public enum MatchInviteCopySettingType
        {
            Ignore,
            MatchTrue,  // leave it toggled on for invite copy
            MatchFalse, // leave it toggled off for invite copy
        }

        public GameObject m_Object;
        /// <summary>
        /// Example: with this true, the object is shown for a screenshot event and hidden
        /// otherwise; with it false, the opposite.
        /// </summary>
        public bool m_ToggleWhenScreenshotTaken; // if true, show this while screenshot pictures are taken; hide when generic picture is taken
        public MatchInviteCopySettingType m_MatchInviteCopySettingType;
	};
    public List<ToggleInfo> m_ToggleInfoList;

    public float m_DesiredAspectRatio = 1.3333334f;

    public List<SharePhotoTag> FacebookFriendTags { get; set; }
    private ZEventBank m_EventBank;

    private void OnEnable()
    {
        // The listener is registered on enable and removed on disable, so a disabled helper does
        // not react to events.
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<ToggleElementsForScreenshotEvent>(OnToggleElementsForScreenshotEvent));
    }

    private void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    private void OnToggleElementsForScreenshotEvent(ToggleElementsForScreenshotEvent e)
    {
        // This is always false here, so MatchTrue objects are always hidden and MatchFalse objects
        // follow the plain rule.
        bool isShowInvitePromotionCopy = false;

        foreach (ToggleInfo toggleInfo in m_ToggleInfoList)
        {
            if (toggleInfo.m_Object != null)
            {
                bool shouldActivate = (e.m_ScreenshotTaken == toggleInfo.m_ToggleWhenScreenshotTaken);

                switch (toggleInfo.m_MatchInviteCopySettingType)
                {
                    case ToggleInfo.MatchInviteCopySettingType.MatchTrue:
                        if (!isShowInvitePromotionCopy)
                        {
                            shouldActivate = false;
                        }
                        break;
                    case ToggleInfo.MatchInviteCopySettingType.MatchFalse:
                        if (isShowInvitePromotionCopy)
                        {
                            shouldActivate = false;
                        }
                        break;
                    default:
                        // IGNORE
                        break;
                }

                toggleInfo.m_Object.SetActive(shouldActivate);
            }
        }
    }

    public Transform GetTopLeftCorner()
    {
        return m_TopLeftCorner;
    }

    public Transform GetBottomRightCorner()
    {
        // The flag is always false, so the invite-copy corner is never returned and
        // m_BottomRightCorner is always used.
        if (m_BottomRightCornerForInviteCopy != null)
        {
            bool isShowInvitePromotion = false;
            if (isShowInvitePromotion)
            {
                return m_BottomRightCornerForInviteCopy;
            }
        }
        return m_BottomRightCorner;
    }
}
