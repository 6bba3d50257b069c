/*
 * Holds the results of reading an account's linked identities and of logging in through the
 * identities service.
 */
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Auth
{
    // The accounts linked to each of the caller's zids.
    public class IdentitiesGet : Result
    {
        public IdentitiesGet(Dictionary<Zid, List<ZidInfo>> mappings)
        {
            Mappings = mappings;
        }

        public IdentitiesGet(ErrorInfo errorInfo)
            : base(errorInfo)
        {
        }

        public Dictionary<Zid, List<ZidInfo>> Mappings { get; private set; }
    }

    /// <summary>
    /// Pairs the player id of the login with the player info for each zid. On error, both keep
    /// their default values.
    /// </summary>
    public class IdentitiesLoginResult : Result
    {
        public IdentitiesLoginResult(Pid playerId, Dictionary<Zid, PidInfo> playerIds)
        {
            PlayerId = playerId;
            PlayerIds = playerIds;
        }

        public IdentitiesLoginResult(ErrorInfo errorInfo)
            : base(errorInfo)
        {
        }

        public Pid PlayerId { get; private set; }
        public Dictionary<Zid, PidInfo> PlayerIds { get; private set; }
    }
}
