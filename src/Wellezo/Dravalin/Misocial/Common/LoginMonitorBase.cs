using System;
using System.Threading.Tasks;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Abstract base class for login monitor. It provides a couple .NET specific
    /// conveniences but in the most part simply re-states the interface of ILoginMonitor.
    /// </summary>
    public abstract class LoginMonitorBase: IDisposable, ILoginMonitor
    {
        /// <summary>
        /// Event fired when login's process is completed.
        /// </summary>
        public abstract event EventHandler LoginCompleted;

        /// <summary>
        /// Event fired when login's services are available.
        /// </summary>
        public abstract event EventHandler ServicesAvailable;

        /// <summary>
        /// Begin monitoring object
        /// </summary>
        public abstract void BeginMonitoring(IAuthFlow authFlow);

        /// <summary>
        /// End monitoring objerct
        /// </summary>
        public abstract void EndMonitoring();

        /// <summary>
        /// Check the state of the login event.
        /// </summary>
        public abstract Task Check();

        /// <summary>
        /// Wait for services must be available.
        /// </summary>
        public abstract Task WaitForServices();

        /// <summary>
        /// Access the underlying login authentication flow.
        /// </summary>
        public abstract IAuthFlow AuthFlow { get; }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public abstract void Dispose();
    }
}
