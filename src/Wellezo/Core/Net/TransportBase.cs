/*
 * Contract for a connection that connects to a host and port, reads into a caller's buffer and
 * writes strings, reporting outcomes as Result values.
 */
using Wellezo.Core.Util;
using System;
using System.Threading.Tasks;

namespace Wellezo.Core.Net
{
	public abstract class TransportBase : IDisposable
	{
		public abstract bool Connected { get; }

		public abstract Task<Result> Connect(string host, int port);
		public abstract Task<TransportReadResult> Read(byte[] readBuffer, int offset, int size);
		public abstract Task<Result> Write(string message);
		public abstract void Dispose();
	}
}
