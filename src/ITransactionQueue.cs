using System.Collections;
using Wellezo.Payments.IAP;

/// <summary>
/// Interface for transaction queue
/// </summary>
public interface ITransactionQueue
{
    /// <summary>
    /// Start processing transactions from queue
    /// </summary>
    void Start();

    /// <summary>
    /// Stop processing transactions from queue
    /// </summary>
    void Stop();

    /// <summary>
    /// Adds a transaction to the queue
    /// </summary>
    /// <param name="transaction">Transaction</param>
    void Enqueue(Transaction transaction);

    /// <summary>
    /// Process the transactions
    /// </summary>
    /// <returns>Coroutine response</returns>
    IEnumerator Process();
}
