using System;
using UnityEngine;
using Wellezo.Misocial.Unity;

namespace Wellezo.Dravalin.Misocial.Anonymous
{
    /// <summary>
    /// Base class for MisocialAnonymousPackage implementations. Wraps native invocations of the Misocial Anonymous features.
    /// </summary>
    public abstract class MisocialAnonymousPackageBase : IDisposable, IMisocialAnonymousPackage
    {
        /// <summary>
        /// Get the package's settings object.
        /// </summary>
        /// <value>The settings object.</value>
        public abstract MisocialAnonymousSettings Settings
        {
            get;
        }

        /// <summary>
        /// Get the package's Anonymous Channel.
        /// </summary>
        /// <value>The channel.</value>
        public abstract AnonymousChannel Channel
        {
            get;
        }
        
        /// <summary>
        /// Releases the package's resources.
        /// </summary>
        public abstract void Dispose();
    }
}
