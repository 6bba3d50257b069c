/*
 * Provides the shared part of a channel: it tracks connection state through a task that callers
 * can await, and keeps the session's player id in step with the player id service.
 * PopulatePlayerId and AssignPlayerId both write the new pid into Session and raise PidChanged
 * with the previous pid when the stored id actually changes. PopulatePlayerIdWithDefault chains
 * them so that a successful lookup always leaves the session holding some pid. Subclasses supply
 * Snid, IsEnabled, activation, connection and disconnection, and set Session and IsConnected.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Partial implementation for a channel.
    /// </summary>
    public abstract class ChannelBase: IChannel
    {
        /// <summary>
        /// Completed when the channel becomes connected and replaced when it becomes disconnected,
        /// so each task handed out belongs to one connection cycle.
        /// </summary>
        private TaskCompletionSource<bool> waitForConnectTaskSource;
        private readonly IPlayerIdService playerIdService;
        private readonly IIdentitiesService identitiesService;
        protected readonly ITrackService trackService;

        /// <summary>
        /// constructor, takes in the playerIdService and identitiesService as arguments.
        /// </summary>
        public ChannelBase(IPlayerIdService playerIdService, IIdentitiesService identitiesService, ITrackService trackService)
        {
            this.playerIdService = playerIdService;
            this.identitiesService = identitiesService;
            this.trackService = trackService;
            this.waitForConnectTaskSource = new TaskCompletionSource<bool>();
        }

        /// <summary>
        /// PidChanged event.
        /// </summary>
        public event EventHandler<PidChangedEventArgs> PidChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { pidChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { pidChanged -= value; }
        }
        private EventHandler<PidChangedEventArgs> pidChanged;


        /// <summary>
        /// Snid accessor to be implemented by sub-classes.
        /// </summary>
        public abstract Snid Snid {
            get;
        }

        // @copydoc
        public ServiceSession Session { get; protected set; }

        /// <summary>
        /// Whether or not this channel is enabled.
        /// </summary>
        public abstract bool IsEnabled { get; protected set; }

        private bool isConnected = false;

        // @copydoc
        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            protected set
            {
                // Only real transitions count: setting the same value again leaves the task source
                // alone. For example, false to true completes the pending task, and true to false
                // swaps in a fresh uncompleted source.
                bool wasDisconnected  = value && !isConnected;
                bool   wasConnected = !value &&  isConnected;

                isConnected = value;

                if (wasDisconnected)
                {
                    // The source here is never already completed, because it was created either in
                    // the constructor or on the last disconnect, so SetResult cannot fail.
                    waitForConnectTaskSource.SetResult(true);
                }
                else if (wasConnected)
                {
                    waitForConnectTaskSource = new TaskCompletionSource<bool>();
                }
            }
        }

        // @copydoc
        public virtual Task WaitForConnect()
        {
            // A caller asking while connected gets an already completed task; one asking while
            // disconnected waits until the next connect.
            return waitForConnectTaskSource.Task;
        }

        // @copydoc
        public virtual Task<Result> PopulatePlayerId()
        {
            // Requires Session to be set; it asks for the pid mapped to this session's Zid and
            // hands the answer to GetPlayerIdCallback.
            return playerIdService.GetPidsForPrimaryZids(new Zid[] { Session.Zid }).CallbackOrForwardErrors((Task<GetPidsForPrimaryZidsResult> task) =>
            {
                return GetPlayerIdCallback(task);
            });
        }

        // @copydoc
        public virtual Task<Result> PopulatePlayerIdWithDefault(Pid defaultPid)
        {
            // First, call base implementation.
            return PopulatePlayerId().CallbackOrForwardErrors((Task<Result> task) =>
            {
                // If it failed, or if playerId is set, the session's state is 
                // already good, return control.
                if (!task.Result.IsSuccessful || Session.HasPlayerId)
                {
                    // A failed lookup is handed back as it is, and a session that already has a
                    // pid needs no default.
                    task.Result.ResetErrorCheck();
                    return task;
                }

                // Otherwise, assign the default pid to the channel.
                return AssignPlayerId(defaultPid).CallbackOrForwardErrors<Result<AssignPlayerIdError>, Result>((Task<Result<AssignPlayerIdError>> assignTask) =>
                {
                    // Assignment might have failed, in this case it is not fatal
                    // as we still have a valid default pid setup.
                    if (!assignTask.Result.IsSuccessful)
                    {
                        // The service refused the assignment, so the default pid is kept only
                        // locally; the overall result is still a success.
                        Session.SetPlayerId(defaultPid);
                    }
                    assignTask.Result.ResetErrorCheck();
                    return Result.Success();
                });
            });
        }

        // @copydoc
        public virtual Task<Result<AssignPlayerIdError>> AssignPlayerId(Pid pid)
        {
            if (Session == null || !Session.HasToken)
            {
                // This is a programming error, the following method will throw an exception if
                // the channel hasn't been properly set up.
                throw new Exception("Cannot assign PlayerID to Channel because Channel's session either does not exist or has no token");
            }
            // Captured before the service call so the change check compares against the pid held
            // when the assignment started; it is null when the session had none.
            Pid? oldPid = Session.HasPlayerId ? (Pid?)Session.PlayerId : null; 
            return playerIdService.Assign(pid, Session).CallbackOrForwardErrors((Task<Result<AssignPlayerIdError>> task) =>
            {
                if (task.Result.IsSuccessful)
                {
                    this.Session.SetPlayerId(pid);
                    // A first assignment, or reassigning the same pid, neither logs nor raises the
                    // event.
                    if (oldPid.HasValue && this.Session.PlayerId != oldPid.Value)
                    {
                        // Log.
                        ServiceUtils.IgnoreErrors(trackService.LogAssociate("snuid_playerid_swap", String.Empty, null, 18L, long.Parse(oldPid.Value.ToString()), null));
                        if (pidChanged != null)
                        {
                            pidChanged(this, new PidChangedEventArgs(this, oldPid.Value));
                        }
                    }
                }

                return task.Result.ResetErrorCheck();
            });
        }

        // @copydoc
        public virtual Task<Result<AssociateError>> Associate(IChannel otherChannel)
        {
            // The identities service receives only the other channel's session; this channel's own
            // session is not passed.
            return identitiesService.Associate(otherChannel.Session);
        }

        // @copydoc
        public virtual Task<Result> Disassociate(IChannel otherChannel)
        {
            return identitiesService.Disassociate(otherChannel.Session.Zid);
        }

        // @copydoc
        public abstract Task Activate();

        // @copydoc
        public abstract Task<ConnectResult> Connect();

        // @copydoc
        public abstract Task Disconnect();

        #region private and protected methods

        Result GetPlayerIdCallback(Task<GetPidsForPrimaryZidsResult> task)
        {
            if (!task.Result.IsSuccessful)
            {
                return task.Result.ResetErrorCheck();
            }

            Pid? pid;
            // Read before the update so that the event can report the previous pid.
            Pid oldPid = this.Session.PlayerId;
            if (task.Result.ZidMappings.ContainsKey(this.Session.Zid))
            {
                PidInfo pidInfo = task.Result.ZidMappings[this.Session.Zid];
                pid = pidInfo.PlayerId;
            }
            else
            {
                // When the service returns no mapping for this Zid, the session keeps its current
                // pid and the call still succeeds.
                pid = null;
            }

            if (pid.HasValue)
            {
                Session.SetPlayerId(pid.Value);
            }

            // If the mapped pid equals the current one, nothing fires; only a different mapped pid
            // raises PidChanged.
            if (oldPid != this.Session.PlayerId && pidChanged != null)
            {
                pidChanged(this, new PidChangedEventArgs(this, oldPid));
            }

            return Result.Success();
        }
        #endregion
    }
}
