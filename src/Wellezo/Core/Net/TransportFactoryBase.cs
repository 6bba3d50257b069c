/*
 * Abstract source of new TransportBase instances, one per CreateTransport call.
 */
namespace Wellezo.Core.Net
{
	public abstract class TransportFactoryBase
	{
		public abstract TransportBase CreateTransport();
	}
}
