namespace Wellezo.Core.Net
{
    /// <summary>
    /// Method signature for a web request that runs later.
    /// </summary>
    /// <param name="failure">True if the request failed.</param>
    public delegate void DelayedWebRequest(bool failure);
}
