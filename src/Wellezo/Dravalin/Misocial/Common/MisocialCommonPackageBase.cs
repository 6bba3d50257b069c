using System;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Misocial.Common;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Abstract base class for MisocialCommonPackage.
    /// </summary>
    public abstract class MisocialCommonPackageBase: IDisposable, IMisocialCommonPackage
    {
        /// <summary>
        /// Use this to read the configuration settings.
        /// </summary>
        public abstract MisocialCommonSettings Settings { get; }

        /// <summary>
        /// The login monitor is used to follow the events happening during the dependent sequence of logins
        /// for services. See the LoginMonitor class to consume this.
        /// </summary>
        public abstract LoginMonitorBase LoginMonitor { get; }

        /// <summary>
        /// Delete this object.
        /// </summary>
        public abstract void Dispose();
    }
}
