/// <summary>
/// Raised by the photo booth when the player picks a ready-made head rather than a photo;
/// m_FacebookFriends is set when the pick is a Facebook friend's picture.
/// </summary>
public class PhotoboothChoseDefaultHeadEvent : ZGameEvent
{
	public bool m_FacebookFriends;

	public PhotoboothChoseDefaultHeadEvent(bool bFacebookFriends)
	{
		m_FacebookFriends = bFacebookFriends;
	}
}
