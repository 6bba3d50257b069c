namespace Wellezo.Payments.IAP.Impl
{
    // A product as the store lists it.
    public class StoreProduct
    {
        public string ProductId { get; set; }
    }

    // A product as the game's catalog lists it.
    public class CatalogProduct
    {
        public string Id { get; set; }
    }
}
