/// <summary>
/// Where ZServerOperation's calls go: Url + Stage + the call's partial URL. Both come from the
/// remote settings ("RenrobexServerUrl", "RenrobexServerStage"); with no setting there is no
/// server, and a call fails at once instead of reaching any address.
/// </summary>
public static class RenrobexServer
{
	public static string Url
	{
		get { return Config.getValue("RenrobexServerUrl", string.Empty); }
	}

	public static string Stage
	{
		get { return Config.getValue("RenrobexServerStage", string.Empty); }
	}
}
