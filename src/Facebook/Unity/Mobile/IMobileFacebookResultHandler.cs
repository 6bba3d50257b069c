/*
 * Handles the same three mobile completions as the string callbacks, but receives each as a parsed
 * ResultContainer.
 */
namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookResultHandler : IFacebookResultHandler
    {
        void OnAppInviteComplete(ResultContainer resultContainer);

        void OnFetchDeferredAppLinkComplete(ResultContainer resultContainer);

        void OnRefreshCurrentAccessTokenComplete(ResultContainer resultContainer);
    }
}
