using System.Collections;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Payments.IAP;

/// <summary>
/// Interface for in-app purchase services
/// </summary>
public interface IInAppPurchaseService
{
  /// <summary>
  /// Screens an item to make sure the user can purchase it.
  /// </summary>
  /// <param name="item">Item to screen</param>
  /// <param name="response">response coming from the screen method</param>      
  /// <returns>Coroutine response</returns>
  IEnumerator Screen(PurchasableItem item, Ref<Dictionary<string, object>> response);

  /// <summary>
  /// Retrieves store product information.
  /// </summary>
  /// <param name="productIds">Product Ids list</param>
  /// <param name="response">Response information</param>
  /// <returns>Coroutine response</returns>
  IEnumerator GetProducts(List<string> productIds, Ref<Dictionary<string, object>> response);

  /// <summary>
  /// Validates a successful transaction and retrieves data.
  /// </summary>
  /// <param name="transaction">Transaction to validate</param>
  /// <param name="response">Response information</param>
  /// <returns>Coroutine response</returns>
  IEnumerator Validate(Transaction transaction, Ref<Dictionary<string, object>> response);

  /// <summary>
  /// Validates a failed transaction.
  /// </summary>
  /// <param name="transaction">Transaction to log failure</param>      
  /// <returns>Coroutine response</returns>
  IEnumerator Failed(Transaction transaction);

  /// <summary>   
  /// Fetches transaction history.
  /// </summary>
  /// <param name="page">Page to fetch</param>
  /// <param name="perPage">Max results per page</param>
  /// <param name="response">Response information</param>
  /// <returns>Coroutine response</returns>
  IEnumerator GetTransactionHistory(int page, int perPage, Ref<Dictionary<string, object>> response);

  /// <summary>
  /// Implementations supply the name identifying this service.
  /// </summary>
  string ServiceName { get; }
}
