using System.Collections;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Interface for native store
	/// </summary>
	public interface IStore
	{
		/// <summary>
		/// Initialize store
		/// </summary>
		/// <param name="refSuccess">The result</param>
		///<returns>Coroutine response</returns>
		IEnumerator Initialize(Ref<bool> refSuccess);

		/// <summary>
		/// After initialization check if the purchase is necessary
		/// </summary>
		/// <returns>True of purchase needed</returns>
		bool PostInitialize();
		/// <summary>
		/// On destroy
		/// </summary>
		void Destroy();

		/// <summary>
		/// Returns store products information based on the list of product identifiers
		/// </summary>
		/// <param name="productIds">The product ids to fetch information for</param>
		/// <param name="refStoreProduct">Response</param>
		/// <returns>Coroutine response</returns>
		IEnumerator GetProducts(List<string> productIds, Ref<GetProductsResponse> refStoreProduct);

		/// <summary>
		/// Initiate a purchase request
		/// </summary>
		/// <param name="purchaseRequest">Purchase request</param>
		void Purchase(PurchaseRequest purchaseRequest);

		/// <summary>
		/// Initiate a restore purchase request
		/// </summary>
		void RestorePurchases();

		/// <summary>
		/// Finishes the purchase
		/// </summary>
		/// <param name="transaction">Transaction</param>
		void FinishPurchase(Transaction transaction);

		/// <summary>
		/// Stores on resume
		/// </summary>
		void OnResume();

		/// <summary>
		/// Initialize callback.
		/// </summary>
		/// <param name="response">Response</param>
		void OnInitializationCallback(string response);

		/// <summary>
		/// GetProducts callback.
		/// </summary>
		/// <param name="response">Response</param>
		void OnGetProductsCallback(string response);

		/// <summary>
		/// Purchase callback.
		/// </summary>
		/// <param name="response">Response</param>
		void OnPurchaseCallback(string response);

		/// <summary>
		/// Restore purchase callback.
		/// </summary>
		/// <param name="response">Response</param>
		void OnRestorePurchaseCallback(string response);

		/// <summary>
		/// Gets whether billing support is available
		/// </summary>       
		/// <returns>Whether store supports billing</returns>
		bool IsBillingSupported();
	}
}
