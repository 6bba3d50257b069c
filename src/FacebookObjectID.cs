/// <summary>
/// The id of an object registered with Facebook (a gift, an invite) that app requests name.
/// </summary>
[System.Serializable]
public class FacebookObjectID
{
	public string ObjectID;
}
