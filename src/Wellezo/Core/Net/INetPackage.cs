namespace Wellezo.Core.Net
{
    using System;

    /// <summary>
    /// Class that holds our referenced to our interfaces.
    /// </summary>
    /// <remarks>Remember to dispose or you'll get a memory leak!</remarks>
    public interface INetPackage : IDisposable
    {
        /// <summary>
        /// Gets the reference to the web client.
        /// </summary>
        IWebClient WebClient { get; }

        /// <summary>
        /// Gets the settings dictionary.
        /// </summary>
        NetSettings Settings { get; }

        /// <summary>
        /// Gets the NetStatus object.
        /// </summary>
        INetStatus NetStatus { get; }

        /// <summary>
        /// Gets the transport factory objects.
        /// </summary>
        TransportFactoryBase TransportFactory { get; }
    }
}
