using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CustomAppRequest
{
	const float MESSAGE_ZID_WAIT_SECONDS = 10f;

	// The messages path reaches friends by their zids: the Facebook ids are mapped through the back end,
	// then the message sent to each mapped friend is tracked.
	private IEnumerator SendRequestThroughMessagesCR(Hashtable oAppRequest, List<string> facebookFriendIds)
	{
		if (zdkinit.instance == null || facebookFriendIds == null || facebookFriendIds.Count == 0)
		{
			yield break;
		}
		zdkinit.instance.MapFacebookIds(facebookFriendIds);
		List<string> oZids = new List<string>();
		float fGiveUp = Time.realtimeSinceStartup + MESSAGE_ZID_WAIT_SECONDS;
		while (true)
		{
			oZids.Clear();
			foreach (string sFacebookId in facebookFriendIds)
			{
				string sZid = zdkinit.instance.GetFacebookZid(sFacebookId);
				if (sZid != null)
				{
					oZids.Add(sZid);
				}
			}
			if (oZids.Count == facebookFriendIds.Count || Time.realtimeSinceStartup > fGiveUp)
			{
				break;
			}
			yield return null;
		}
		Analytics.TrackMessage(oZids, "message", "sent", oAppRequest["Title"] as string, "messages");
	}
}
