/*
 * Puts the Facebook SDK calls the channel needs behind one interface: initialisation, read or
 * publish login, logout and Graph API queries. Results come back through the SDK's callback
 * delegates rather than as tasks. An access token is carried as a small value object.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Wellezo.Core.Net;

namespace Wellezo.Dravalin.Misocial.Facebook
{
    // The calls the Facebook channel makes on the Facebook SDK.
    public interface IFacebookWrapper
    {
        bool IsInitialized { get; }

        bool IsLoggedIn { get; }

        // Null while logged out.
        FacebookAccessToken CurrentAccessToken { get; }

        void Init(string appId, InitDelegate onInitComplete);

        void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback);

        void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback);

        void LogOut();

        // A Graph API call such as "/me?fields=email".
        void API(string query, WebMethod method, FacebookDelegate<IResult> callback);
    }

    /// <summary>
    /// Holds the token's text, the Facebook user it belongs to and when it expires. Only the
    /// constructor sets these properties, so a token never changes after it is built.
    /// </summary>
    public class FacebookAccessToken
    {
        public FacebookAccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
        }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }
    }
}
