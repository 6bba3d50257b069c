/*
 * Ways an account link can fail, from token problems to a malformed session.
 */
namespace Wellezo.Dravalin.Services.Common
{
    public enum AssociateError
    {
        Unknown,
        Internal,
        InvalidToken,
        TokenNotIssuedForUser,
        TokenNotIssuedForApp,
        InvalidSessionFormat
    }
}
