using System;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// The logger of one type, named after it; Log&lt;T&gt;.Instance holds the one for T.
	/// </summary>
	public class Logger
	{
		public Logger(Type type)
		{
			Name = type.FullName;
		}

		public string Name { get; private set; }
	}
}
