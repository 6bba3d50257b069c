/*
 * Defines the typed outcomes of registering a device and of issuing a token. Each result is built
 * either from its success values or from an ErrorInfo that names one of the file's error enums.
 */
using System;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Auth
{
    public enum RegisterDeviceError
    {
        InternalError,
        ParseError,
        PasswordTooShort
    }

    public enum IssueTokenError
    {
        InternalError,
        ParseError,
        InvalidPassword
    }

    /// <summary>
    /// On success it carries the new account's zid and network user id, together with a token and
    /// the token's expiry.
    /// </summary>
    public class RegisterDeviceResult : Result<RegisterDeviceError>
    {
        public RegisterDeviceResult(Zid zid, Snuid snuid, string token, DateTime expires, Pid playerId)
        {
            Zid = zid;
            Snuid = snuid;
            Token = token;
            Expires = expires;
            PlayerId = playerId;
        }

        /// <summary>
        /// On the error path the success properties keep their default values, so check the result
        /// before reading them.
        /// </summary>
        public RegisterDeviceResult(ErrorInfo<RegisterDeviceError> errorInfo)
            : base(errorInfo)
        {
        }

        public Zid Zid { get; private set; }
        public Snuid Snuid { get; private set; }
        public string Token { get; private set; }
        public DateTime Expires { get; private set; }
        // A default Pid when the reply named none.
        public Pid PlayerId { get; private set; }
    }

    /// <summary>
    /// Returned by IssueToken, which takes the zid and snuid that a registration produced. On
    /// error, Token stays null.
    /// </summary>
    public class IssueTokenResult : Result<IssueTokenError>
    {
        public IssueTokenResult(string token, DateTime expires)
        {
            Token = token;
            Expires = expires;
        }

        public IssueTokenResult(ErrorInfo<IssueTokenError> errorInfo)
            : base(errorInfo)
        {
        }

        public string Token { get; private set; }
        public DateTime Expires { get; private set; }
    }
}
