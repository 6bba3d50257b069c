/*
 * Read-only view over a service session; each property reads the wrapped session anew, so nothing
 * is cached.
 */
using Wellezo.Dravalin.Services.Common;
using Wellezo.Core.Util;

public class DRAVALINSession
{
	public DRAVALINSession(ServiceSession oSession)
	{
		// There is no null check, so a null session makes every getter throw.
		m_oSession = oSession;
	}


	public Zid Zid
	{
		get { return m_oSession.Zid; }
	}

	public Snid SnId
	{
		get { return m_oSession.Snid; }
	}

	public Snuid SnUserId
	{
		get { return m_oSession.Snuid; }
	}

	public bool HasPlayerId
	{
		get { return m_oSession.HasPlayerId; }
	}

	public Pid PlayerId
	{
		get { return m_oSession.PlayerId; }
	}

	public bool HasAuthToken
	{
		get { return m_oSession.HasToken; }
	}

	public string AuthToken
	{
		get { return m_oSession.Token; }
	}


	ServiceSession	m_oSession;
}
