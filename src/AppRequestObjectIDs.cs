/*
 * Loads the AppRequestObjectIDs resource once, in the static constructor, and copies each
 * FacebookObjectID's ObjectID string into a static field for code that reads them directly. If the
 * resource fails to load, all six static fields keep their null defaults. Once the values are
 * copied, ClearCache is called.
 */
using UnityEngine;


public class AppRequestObjectIDs : SimpleRes<AppRequestObjectIDs>
{
	public FacebookObjectID m_HeartID;
	public FacebookObjectID m_TicketID;
	public FacebookObjectID m_LifelineID;
	public FacebookObjectID m_InviteID;
	public FacebookObjectID m_LifelineRequestID;
	public FacebookObjectID m_LifelineOfferID;

	public static string HeartID;

	public static string TicketID;

	public static string LifelineID;

	public static string LifelineRequestID;

	public static string InviteID;
	
	public static string LifelineOfferID;

	static AppRequestObjectIDs()
	{
		LoadInstance( "AppRequestObjectIDs", false );

		if( instance != null )
		{
			HeartID = instance.m_HeartID.ObjectID;
			TicketID = instance.m_TicketID.ObjectID;
			LifelineID = instance.m_LifelineID.ObjectID;
			LifelineRequestID = instance.m_LifelineRequestID.ObjectID;
			InviteID = instance.m_InviteID.ObjectID;
			LifelineOfferID = instance.m_LifelineOfferID.ObjectID;

			ClearCache( true );
		}
	}
}
