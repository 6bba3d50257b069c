/*============================================================================
	public ESyncOpType constants
============================================================================*/
public enum ESyncOpType
{
	/// <summary>
	/// None is member zero, so a default-initialized field of this type reads as None until an
	/// operation is assigned.
	/// </summary>
	None,
	SaveLocal,
	LoginToFacebook,
	LogoutFacebook,
	RetrieveEmail,
	RetrieveFacebookIcon,
	RetrieveAppRequests,
	RetrieveMessages,
};


/*============================================================================
	End
============================================================================*/
