namespace Wellezo.Payments.IAP
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The top level container for the IAP service.
    /// </summary>
    /// <remarks>
    /// IsInitialized does NOT mean that the store is ready to make purchases, see OnReady event.
    /// Cross platform storefront should be implemented using PurchasableItem data from catalog.
    /// Tranaction.Items should be used for purchase and tranaction history, it contains normalized
    /// data from store and catalog.
    /// Best to put all your hooks to IAP before initializing the component.
    /// </remarks>
    [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
    public interface IInAppPurchase
    {
        /// <summary>
        /// Signals consumer that service has been initialized and the service is ready to make purchases.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<OnReadyEventArgs> OnReady;

        /// <summary>
        /// Purchase was made, but validatation failed.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<TransactionEventArgs> OnPurchaseWarning;

        /// <summary>
        /// Purchase was successful.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<TransactionEventArgs> OnPurchaseCompleted;

        /// <summary>
        /// Purchase failed due to network or store related issue.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<TransactionEventArgs> OnPurchaseFailed;

        /// <summary>
        /// Pruchase was cancelled by the user.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<TransactionEventArgs> OnPurchaseCancelled;

        /// <summary>
        /// Restore Transaction completed.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<PurchaseRestoredEventArgs> OnPurchaseRestored;

        /// <summary>
        /// Gets fired when a pending approval purchase is detected on Android after a call to Restore().
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<TransactionEventArgs> OnPurchasePendingApproval;
        
        /// <summary>
        /// Get Products request completed.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<GetProductsEventArgs> OnGetProducts;

        /// <summary>
        /// Get Transaction History completed.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        event EventHandler<GetTransactionHistoryEventArgs> OnGetTransactionHistory;

        /// <summary>
        /// Gets the list of product ids that were unrecognized by the store.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        ReadOnlyCollection<string> InvalidProductIds { get; }

        /// <summary>
        /// Gets the list of purchasable items.
        /// </summary>
        /// <remarks>
        /// This data will be updated after the store has been initialized.
        /// Purchase a purchasable items using its ProductId.
        /// Tranaction History will contain ProductIds for history items.
        /// </remarks>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        ReadOnlyCollection<PurchasableItem> PurchasableItems { get; }

        /// <summary>
        /// Gets the purchasable items indexed by their ID.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById { get; }

        /// <summary>
        /// Gets the purchasable items indexed by their product ID.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId { get; }

        /// <summary>
        /// Gets a value indicating whether the service is initialized.
        /// </summary>
        /// <remarks>
        /// This flag does NOT mean that service is ready to make purchases!  See OnReady event for that.
        /// </remarks>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        bool IsInitialized { get; }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        /// <returns>Initialization coroutine.</returns>
        /// <remarks>
        /// See OnReady event for servie state information.
        /// </remarks>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        IEnumerator Initialize();

        /// <summary>
        /// Method to clean up any unmanaged resources if necessary
        /// </summary>
        /// <remarks>
        /// For iOS, this is the **ONLY** place this is correct to detach this Store Observer.
        /// </remarks>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        void Destroy();

        /// <summary>
        /// Provide OnResume logic from MonoBehavior callback.
        /// </summary>
        /// <returns>OnResume coroutine.</returns>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        IEnumerator OnResume();

        /// <summary>
        /// Provide OnPause logic from MonoBehavior callback.
        /// </summary>
        /// <returns>OnPause coroutine.</returns>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        IEnumerator OnPause();

        /// <summary>
        /// Get Products request.
        /// </summary>
        /// <remarks>Services are initialized after this completes.</remarks>
        /// <returns>Set Start() to StartCoroutine(GetProducts()).</returns>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        IEnumerator GetProducts();

        /// <summary>
        /// Make a purchase.
        /// </summary>
        /// <param name="purchasableItem">The in memory item you are purchasing, get it from PurchasableItems list.</param>
        /// <returns>StartCoroutine(Purchase(purchasableItem)).</returns>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        IEnumerator Purchase(PurchasableItem purchasableItem);

        /// <summary>
        /// Make a complex purchase.
        /// </summary>
        /// <param name="purchaseRequest">
        /// Your purchase request to make:
        /// - Pass in the complete details of a purchase you are making
        /// - Supports single and multiple waterfall requests based on priority setting.
        /// </param>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        IEnumerator Purchase(PurchaseRequest purchaseRequest);

        /// <summary>
        /// Get the transaction history request.
        /// </summary>
        /// <param name="transactionHistoryRequest">
        /// Your transaction history request:
        /// - Pass in the complete details of what history information you need.
        /// - WARNING: Amazon and Facebook do not send price currency data, and are unsupported by this service.
        /// </param>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        IEnumerator GetTransactionHistory(TransactionHistoryRequest transactionHistoryRequest);

        /// <summary>
        /// Restore purchases that were made outside of current game session.
        /// </summary>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        void RestorePurchases();

        /// <summary>
        /// Complete the in-memory transaction and clear the purchase queue.
        /// </summary>
        /// <param name="transaction">
        /// Only for iOS.
        /// </param>
        /// <remarks>
        /// The StoreKit strictly requires that we call to complete the transaction IMMEDIATELY after the client logic
        /// has successfully finished the delivery of the purchased item(s). If not, the transaction will NEVER be
        /// resolved in the iTunes system, possibly for only the purchasing user, but quite likely affecting many
        /// multiple users of a phone if a phone is used by many people.
        /// </remarks>
        [System.ObsoleteAttribute("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.", false)]
        void FinishTransaction(Transaction transaction);

        /// <summary>
        /// Reports the availability of billing services.
        /// </summary>
        /// <returns><c>true</c>If billing services are activated and usable</returns>
        /// <remarks>Services are activated if the In-App Purchase service is resolved on iOS and Google Play on Android.</remarks>
        bool IsBillingSupported();
    }
}
