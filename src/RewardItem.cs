/// <summary>
/// One kind of gift in a reward, and how many.
/// </summary>
[System.Serializable]
public class RewardItem
{
	public zFriendFlixUser.GiftTypes m_GiftType;
	public int m_Quantity = 1;

	public RewardItem()
	{
	}

	public RewardItem(RewardItem oOther)
	{
		m_GiftType = oOther.m_GiftType;
		m_Quantity = oOther.m_Quantity;
	}
}
