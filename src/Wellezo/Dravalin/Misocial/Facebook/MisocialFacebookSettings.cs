/*
 * Holds the Facebook app id and login permissions that the Facebook channel is configured with,
 * all fixed at construction.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Misocial.Facebook
{
    public class MisocialFacebookSettings
    {
        public MisocialFacebookSettings(string facebookAppId, List<string> facebookPermissions, bool requestingPublishPermissions = false)
        {
            FacebookAppId = facebookAppId;
            // A null list becomes an empty one, so FacebookPermissions is never null after
            // construction.
            FacebookPermissions = facebookPermissions ?? new List<string>();
            RequestingPublishPermissions = requestingPublishPermissions;
        }

        public string FacebookAppId { get; private set; }

        // The permissions asked for at login, read or publish ones as RequestingPublishPermissions
        // says.
        public List<string> FacebookPermissions { get; private set; }

        public bool RequestingPublishPermissions { get; private set; }
    }
}
