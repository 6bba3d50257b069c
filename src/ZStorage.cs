using System.Collections;

/// <summary>
/// The player's mailbox on the back end: messages friends left (app requests, gifts). Fetching
/// takes them out of the mailbox; Messages is their JSON objects, each followed by a comma.
/// </summary>
public static class ZStorage
{
	public class ZOperation
	{
		ZParseOperation m_Operation;
		bool m_bDone;

		public ZOperation(ZParseOperation oOperation, string sError)
		{
			m_Operation = oOperation;
			if (oOperation == null)
			{
				Error = sError;
				m_bDone = true;
			}
		}

		public string Error { get; private set; }
		public string Messages { get; private set; }

		public bool IsDone
		{
			get
			{
				if (!m_bDone && m_Operation.IsDone)
				{
					m_bDone = true;
					Error = m_Operation.Error;
					if (Error == null)
					{
						Hashtable oReply = m_Operation.ResultTable;
						Messages = oReply != null ? oReply["result"] as string : null;
						if (oReply == null)
						{
							Error = "unreadable reply";
						}
					}
				}
				return m_bDone;
			}
		}
	}

	public static ZOperation FetchMessages()
	{
		if (!CParseWrapper.IsLoggedIn)
		{
			return new ZOperation(null, "not logged in");
		}
		Hashtable oParams = new Hashtable();
		oParams["FacebookID"] = zCurrentUser.instance.getString(zUser.data.FacebookId);
		return new ZOperation(CParseWrapper.StartCloudCall("fetchMessages", oParams), null);
	}
}
