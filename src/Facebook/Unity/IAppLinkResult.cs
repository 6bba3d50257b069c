namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for results from fetching deferred app links
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// The URL for the deferred App Link.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// The target URL for the deferred App Link.
        /// </summary>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the referer_data that was embedded in the applink's fb_ref query parameter.
        /// </summary>
        string Ref { get; }

        /// <summary>
        /// A dictionary containing the key-value pairs passed to AppLinks.NavigateToDeferredAppLink().
        /// </summary>
        IDictionary<string, object> Extras { get; }
    }
}
