namespace Facebook.Unity
{
    /// <summary>
    /// The result of a payment request.
    /// </summary>
    public interface IPayResult : IResult
    {
        /// <summary>
        /// Gets the error code.
        /// </summary>
        long ErrorCode { get; }
    }
}
