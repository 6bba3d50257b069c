namespace Facebook.Unity
{
    /// <summary>
    /// Interface for the result of refreshing the current access token
    /// </summary>
    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>
        /// Gets the access token representing the current session.
        /// </summary>
        /// <value>The access token.</value>
        AccessToken AccessToken { get; }
    }
}
