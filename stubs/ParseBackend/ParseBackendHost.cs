// Stands in for the network between the game and its Parse back end: placed beside ZParseSettings
// in the back-end system object, it starts the in-process Parse stand-in at the same base URL, so
// the game's calls reach it and nothing else.
using UnityEngine;

namespace ParseBackend
{
	public class ParseBackendHost : MonoBehaviour
	{
		public string m_BaseUrl;

		void Awake()
		{
			ParseServer.Install(m_BaseUrl);
		}
	}
}
