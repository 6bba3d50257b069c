/*
 * Pairs an application ID with a REST API key, both set once in the constructor and read-only
 * afterwards.
 */
using UnityEngine;

public class CParseCredentials
{
	public CParseCredentials( string sApplicationID, string sRestApiKey )
	{
		ApplicationID = sApplicationID;
		RestApiKey = sRestApiKey;
	}

	public string ApplicationID {
		get;
		private set;
	}

	public string RestApiKey {
		get;
		private set;
	}
}
