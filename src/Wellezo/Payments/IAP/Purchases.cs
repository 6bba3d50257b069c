using System;

namespace Wellezo.Payments.IAP
{
    // A product the game sells, by its catalog id and its id in the store.
    public class PurchasableItem
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
    }

    public class PurchaseRequest
    {
        public PurchasableItem Item { get; set; }
    }

    // One purchase as the store reports it.
    public class Transaction
    {
        public string TransactionId { get; set; }
        public string ProductId { get; set; }
    }

    public class OnReadyEventArgs : EventArgs
    {
    }

    public class TransactionEventArgs : EventArgs
    {
        public TransactionEventArgs(Transaction transaction)
        {
            Transaction = transaction;
        }

        public Transaction Transaction { get; private set; }
    }

    public class PurchaseRestoredEventArgs : EventArgs
    {
    }

    public class GetProductsEventArgs : EventArgs
    {
    }

    public class GetTransactionHistoryEventArgs : EventArgs
    {
    }
}
