namespace Facebook.Unity
{
    /// <summary>
    /// The result of a share request.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Gets the id of the created post.
        /// </summary>
        string PostId { get; }
    }
}
