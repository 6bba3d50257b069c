namespace Facebook.Unity
{
    /// <summary>
    /// A result that carries the id of its callback.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets the callback id.
        /// </summary>
        string CallbackId { get; }
    }
}
