namespace Wellezo.Payments.IAP
{
    using System;
    using Wellezo.Payments.IAP.Impl;

    /// <summary>
    /// Dependency injection class for the IInAppPurchase service.
    /// </summary>
    [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchasePackageBase instead.", false)]
    public interface IInAppPurchasePackage : IDisposable
    {
        /// <summary>
        /// Gets the generated IInAppPurchase object.
        /// </summary>
        /// <remarks>
        /// Use as a singelton service at runtime.
        /// </remarks>
        IInAppPurchase InAppPurchase { get; }

        /// <summary>
        /// Gets the generated settings object.
        /// </summary>
        InAppPurchaseSettings Settings { get; }
    }
}
