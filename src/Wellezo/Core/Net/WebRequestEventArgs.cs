using System;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Payload of the web client and web request events.
	/// </summary>
	public class WebRequestEventArgs : EventArgs
	{
	}
}
