/*
 * Declares the identities service: linking and unlinking accounts, reading the links, and logging
 * in with secondary sessions. The interface covers only Associate and Disassociate. The abstract
 * base adds Get and Login, so a caller that needs those must hold an IdentitiesServiceBase.
 */
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Auth
{
    public interface IIdentitiesService
    {
        // Links the session's account to the account of the client's own session.
        Task<Result<AssociateError>> Associate(ServiceSession session);

        Task<Result> Disassociate(Zid zid);
    }

    public abstract class IdentitiesServiceBase : IIdentitiesService
    {
        public abstract Task<Result<AssociateError>> Associate(ServiceSession session);

        public abstract Task<Result> Disassociate(Zid zid);

        public abstract Task<IdentitiesGet> Get();

        public abstract Task<IdentitiesLoginResult> Login(ServiceSession[] secondarySessions, LoginStyle loginStyle);
    }

    public enum LoginStyle
    {
        Default
    }

    public static class LoginStyleExtensions
    {
        /// <summary>
        /// Maps Default to "default". Any other member would fall back to its own name in lower
        /// case.
        /// </summary>
        public static string GetStringValue(this LoginStyle loginStyle)
        {
            switch (loginStyle)
            {
                case LoginStyle.Default:
                    return "default";
                default:
                    return loginStyle.ToString().ToLowerInvariant();
            }
        }
    }
}
