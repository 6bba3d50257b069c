using System;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Misocial.Common
{
    // One way of logging in (a device account, a social network), with the session it gives.
    public interface IChannel
    {
        event EventHandler<PidChangedEventArgs> PidChanged;

        Snid Snid { get; }

        ServiceSession Session { get; }

        bool IsEnabled { get; }

        bool IsConnected { get; }

        Task WaitForConnect();

        Task<Result> PopulatePlayerId();

        Task<Result> PopulatePlayerIdWithDefault(Pid defaultPid);

        Task<Result<AssignPlayerIdError>> AssignPlayerId(Pid pid);

        Task<Result<AssociateError>> Associate(IChannel otherChannel);

        Task<Result> Disassociate(IChannel otherChannel);

        // Readies the channel for a connect, such as a network's own login.
        Task Activate();

        Task<ConnectResult> Connect();

        Task Disconnect();
    }

    public enum ConnectError
    {
        Unknown,
        InternalError,
        NotEnabled,
        ServiceLoginFailed,
        NoToken
    }
}
