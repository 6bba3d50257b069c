// Stands in for the Facebook SDK's IFacebookCallbackHandler (Facebook.Unity): the calls the
// native SDK makes back into the game object with its raw answers as JSON text.
namespace Facebook.Unity
{
	internal interface IFacebookCallbackHandler
	{
		void OnInitComplete(string message);

		void OnLoginComplete(string message);

		void OnLogoutComplete(string message);

		void OnAppRequestsComplete(string message);
	}
}
