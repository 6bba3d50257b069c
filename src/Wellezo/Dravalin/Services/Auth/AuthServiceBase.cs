using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Auth
{
    public abstract class AuthServiceBase
    {
        // Creates an account for this device on the given network; the password lets the device
        // get new tokens for it later.
        public abstract Task<RegisterDeviceResult> RegisterDevice(Snid snid, string password, string appId = null);

        public abstract Task<IssueTokenResult> IssueToken(Zid zid, Snuid snuid, string password);
    }
}
