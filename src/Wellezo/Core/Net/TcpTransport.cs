/*
 * Implements TransportBase over a single TcpClient using the Begin/End asynchronous socket
 * methods, wrapping each operation in a TaskCompletionSource. Exceptions thrown by the End calls
 * become error results, so callers inspect the returned Result rather than catching faulted tasks.
 * Read and Write use the client's stream and need Connect to have succeeded first.
 */
using Wellezo.Core.Util;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Sockets;

namespace Wellezo.Core.Net
{
	public class TcpTransport : TransportBase
	{
		private readonly TcpClient _client;

		public TcpTransport()
		{
			_client = new TcpClient();
		}

		public override bool Connected
		{
			get { return _client.Connected; }
		}

		public override Task<Result> Connect(string host, int port)
		{
			var src = new TaskCompletionSource<Result>();
			_client.BeginConnect(host, port, ar =>
			{
				try
				{
					_client.EndConnect(ar);
					src.SetResult(Result.Success());
				}
				catch (Exception ex)
				{
					src.SetResult(Result.Error(null, "Error connecting to " + host + ":" + port, null, ex));
				}
			}, null);

			return src.Task;
		}

		public override Task<TransportReadResult> Read(byte[] readBuffer, int offset, int size)
		{
			var src = new TaskCompletionSource<TransportReadResult>();
			_client.GetStream().BeginRead(readBuffer, offset, size, ar =>
			{
				try
				{
					// EndRead returns 0 when the remote side has closed the stream, which comes
					// back as a successful result with BytesRead 0.
					var bytesRead = _client.GetStream().EndRead(ar);
					src.SetResult(new TransportReadResult(bytesRead));
				}
				catch (Exception ex)
				{
					src.SetResult(new TransportReadResult(new ErrorInfo(null, "Error reading " + size + " bytes from the input stream.", null, ex)));
				}
			}, null);

			return src.Task;
		}

		public override Task<Result> Write(string message)
		{
			var src = new TaskCompletionSource<Result>();
			// The string is sent as raw UTF-8 bytes with no length prefix or terminator added.
			var rawMessage = Encoding.UTF8.GetBytes(message);

			_client.GetStream().BeginWrite(rawMessage, 0, rawMessage.Length, ar =>
			{
				try
				{
					_client.GetStream().EndWrite(ar);
					_client.GetStream().Flush();
					src.SetResult(Result.Success());
				}
				catch (Exception ex)
				{
					src.SetResult(Result.Error(null, "Error writing " + message + " to the input stream.", null, ex));
				}
			}, null);

			return src.Task;
		}

		public override void Dispose()
		{
			_client.Close();
		}
	}
}
