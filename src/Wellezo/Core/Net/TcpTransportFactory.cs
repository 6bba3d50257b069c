/*
 * Factory that gives each caller a new, unconnected TcpTransport.
 */
namespace Wellezo.Core.Net
{
	public class TcpTransportFactory : TransportFactoryBase
	{
		public override TransportBase CreateTransport()
		{
			return new TcpTransport();
		}
	}
}
