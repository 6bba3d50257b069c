using System.Collections;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Interface for catalog services
	/// </summary>
	public interface ICatalogService
	{
		/// <summary>
		/// Gets the CatalogProduct
		/// </summary>
		/// <param name="refCatalogProducts">Response catalogProduct in future to be used</param>
	
		/// <returns>Coroutine response</returns>
		IEnumerator GetProducts(Ref<List<CatalogProduct>> refCatalogProducts);
	}
}
