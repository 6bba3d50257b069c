/// <summary>
/// Game events carrying service data to listeners: a changed session, a dictionary of string pairs,
/// and a user Zid with a flag. Each constructor stores its argument in a property only the class
/// can set.
/// </summary>
public class DRAVALINServiceChangeEvent : ZGameEvent
{
	public DRAVALINServiceChangeEvent(DRAVALINSession oSession)
	{
		Session = oSession;
	}

	public DRAVALINSession Session { get; private set; }
}

public class ZDKFBiDZidPairsEvent : ZGameEvent
{
	public ZDKFBiDZidPairsEvent(System.Collections.Generic.Dictionary<string, string> oDict)
	{
		Pairs = oDict;
	}

	public System.Collections.Generic.Dictionary<string, string> Pairs { get; private set; }
}

public class DRAVALINUserZidAvailableEvent : ZGameEvent
{
    public DRAVALINUserZidAvailableEvent(Wellezo.Dravalin.Services.Common.Zid oUserZid, bool bIsFBZid)
    {
        // Stored as text, not as the Zid object.
        UserZid = oUserZid.ToString();
        IsFBZid = bIsFBZid;
    }

    public string UserZid { get; private set; }
    public bool IsFBZid { get; private set; }
}
