/*
 * Holds the result of a store product lookup, and the private constructor means it can only be
 * built through the two factories. A failure sets the status and message and leaves both lists
 * null. A success sets the status and both lists and leaves ErrorMessage null.
 */
using System.Collections.Generic;


namespace Wellezo.Payments.IAP.Impl
{
    public class GetProductsResponse
    {
        public InAppPurchaseStatus Status{
            get;private set;
        }

        public string ErrorMessage{
            get;private set;
        }

        public List<StoreProduct> StoreProducts{
            get;private set;
        }

        public List<StoreProduct> InvalidStoreProducts{
            get;private set;
        }

        private GetProductsResponse(){

        }

        public static GetProductsResponse CreateFailureResponse(string errorMessage){
            GetProductsResponse getProductsResponse = new GetProductsResponse();
            getProductsResponse.Status = InAppPurchaseStatus.GetStoreProductFailure;
            getProductsResponse.ErrorMessage = errorMessage;
            return getProductsResponse;
        }

        /// <summary>
        /// Both lists are kept as the same references the caller passed in, and a null argument
        /// stays null.
        /// </summary>
        public static GetProductsResponse CreateResponse(List<StoreProduct> storeProducts, List<StoreProduct> invalidStoreProducts){
            GetProductsResponse getProductsResponse = new GetProductsResponse();
            getProductsResponse.Status = InAppPurchaseStatus.Success;
            getProductsResponse.StoreProducts = storeProducts;
            getProductsResponse.InvalidStoreProducts = invalidStoreProducts;
            return getProductsResponse;
        }

    }

}
