/// <summary>
/// Request instance for fetching transactions history
/// </summary>
public class TransactionHistoryRequest
{

    /// <summary>
    /// Defaults start at page 1, so paging is 1-based, with up to 100 results per page.
    /// </summary>
    public TransactionHistoryRequest()
    {
        Page = 1;
        PerPage = 100;
    }

    /// <summary>
    /// Gets or sets the page to fetch
    /// </summary>
    /// <value>The page to fetch</value>
    public int Page { get; set; }

    /// <summary>
    /// Gets or sets max results to fetch per page
    /// </summary>
    /// <value>Max results per page</value>
    public int PerPage { get; set; }
}
