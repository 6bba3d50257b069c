using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    // One login on one network: the zid the services know the user by, the network and the
    // user's id on it, the token that authenticates requests and, once known, the player id.
    public class ServiceSession
    {
        public ServiceSession(Pid? playerId, Zid zid, Snid snid, Snuid snuid)
        {
            Zid = zid;
            Snid = snid;
            Snuid = snuid;
            if (playerId.HasValue)
            {
                SetPlayerId(playerId.Value);
            }
        }

        public Zid Zid { get; private set; }
        public Snid Snid { get; private set; }
        public Snuid Snuid { get; private set; }
        public string Token { get; private set; }
        public DateTime TokenExpires { get; private set; }
        public Pid PlayerId { get; private set; }
        public bool HasPlayerId { get; private set; }

        public bool HasToken
        {
            get { return !string.IsNullOrEmpty(Token); }
        }

        public void SetToken(string token, DateTime expires)
        {
            Token = token;
            TokenExpires = expires;
        }

        public void SetPlayerId(Pid playerId)
        {
            PlayerId = playerId;
            HasPlayerId = true;
        }

        public override string ToString()
        {
            return "zid = " + Zid + ", snid = " + Snid + ", snuid = " + Snuid + ", pid = " + (HasPlayerId ? PlayerId.ToString() : "none");
        }
    }
}
