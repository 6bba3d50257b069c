/// <summary>
/// Sharing to social networks and messages (ShareMessageEvent carries a share request to it).
/// </summary>
public class zSocial
{
	/// <summary>
	/// Called when a share finishes: whether it went out, and the network's answer or error.
	/// </summary>
	public delegate void OnMsgDone(bool bSuccess, string sResult);
}
