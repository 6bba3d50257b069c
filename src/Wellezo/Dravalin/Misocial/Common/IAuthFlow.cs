/*
 * Declares the contracts for logging channels in. An auth flow connects, disconnects and
 * reconnects channels, and raises events when a player id changes or a channel logs in. A login
 * monitor is attached to a flow with BeginMonitoring and detached with EndMonitoring, and it
 * signals when login completes and when services become available. A friend finder fetches friends
 * a page at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Wellezo.Dravalin.Misocial.Common
{
    // Logs a primary channel and its secondary channels in, in the order a flow chooses.
    public interface IAuthFlow
    {
        event EventHandler<PidChangedEventArgs> PidChanged;

        event EventHandler<ChannelLoggedInEventArgs> ChannelLoggedIn;

        IEnumerable<IChannel> Channels { get; }

        IChannel PrimaryChannel { get; }

        bool AllLoggedIn { get; }

        Task Connect(IChannel channel);

        Task Disconnect(IChannel channel);

        Task WaitForLoggedIn(IChannel channel);

        Task ReconnectAll();
    }

    public interface ILoginMonitor
    {
        event EventHandler LoginCompleted;

        event EventHandler ServicesAvailable;

        IAuthFlow AuthFlow { get; }

        void BeginMonitoring(IAuthFlow authFlow);

        void EndMonitoring();

        Task Check();

        Task WaitForServices();
    }

    public interface IFriendFinder
    {
        /// <summary>
        /// Pages through the friends: limit caps how many come back and offset says how many are
        /// skipped.
        /// </summary>
        Task<FriendListResult> GetAppFriends(int limit, int offset);

        Task<FriendListResult> GetInvitableFriends(int limit, int offset);
    }

    public interface IMisocialCommonPackage
    {
        MisocialCommonSettings Settings { get; }

        LoginMonitorBase LoginMonitor { get; }
    }
}
