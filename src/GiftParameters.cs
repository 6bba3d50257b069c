/// <summary>
/// A gift waiting to be shown to the player (UIGlobal's gift queue): what, how many, the title of
/// its dialog, and how its acceptance is logged. Accept gives it to the player.
/// </summary>
public class GiftParameters
{
	public GiftParameters(zFriendFlixUser.GiftTypes eGiftType, int nQuantity, string sTitleKey)
		: this(eGiftType, nQuantity, sTitleKey, sTitleKey)
	{
	}

	public GiftParameters(zFriendFlixUser.GiftTypes eGiftType, int nQuantity, string sTitleKey, string sLoggingDescription)
	{
		m_GiftType = eGiftType;
		m_Quantity = nQuantity;
		m_TitleKey = sTitleKey;
		m_LoggingDescription = sLoggingDescription;
	}

	public zFriendFlixUser.GiftTypes m_GiftType;
	public int m_Quantity;
	public string m_TitleKey;
	public string m_LoggingDescription;
	// Run once the gift is given (a map reward is collected then).
	public System.Action m_OnAccepted;

	public bool Accept()
	{
		bool bAccepted = zFriendFlixUser.acceptGift(m_GiftType, m_Quantity, false, m_LoggingDescription);
		if (bAccepted && m_OnAccepted != null)
		{
			m_OnAccepted();
		}
		return bAccepted;
	}
}
