// Stands in for the Facebook SDK's IFacebookResultHandler (Facebook.Unity): the same answers as
// IFacebookCallbackHandler once parsed into a ResultContainer.
namespace Facebook.Unity
{
	internal interface IFacebookResultHandler
	{
		void OnInitComplete(ResultContainer resultContainer);

		void OnLoginComplete(ResultContainer resultContainer);

		void OnLogoutComplete(ResultContainer resultContainer);

		void OnAppRequestsComplete(ResultContainer resultContainer);
	}
}
