using System;
using System.Collections.Generic;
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
    /// Partial implementation of IAuthFlow. An implementing class needs to implement at least the Login method.
    /// </summary>
    public abstract class AuthFlowBase: IAuthFlow
    {
        /// <summary>
        /// The primary is always present in channels and always has an entry in channelTasks,
        /// whatever list is passed in.
        /// </summary>
        protected readonly IChannel primaryChannel;
        protected readonly List<IChannel> channels;
        /// <summary>
        /// Connect, Disconnect and ReconnectAll each run under this lock, so their bookkeeping
        /// steps never interleave with one another.
        /// </summary>
        protected readonly Wellezo.Core.Tasks.TaskLock authLock = new Wellezo.Core.Tasks.TaskLock();

        // Internal bookkeepping. Those are shared resources since the
        // Connect method can be called by multiple entities, this
        // might cause races if called late during the delayed login.
        protected readonly HashSet<IChannel> loggedInChannels;
        /// <summary>
        /// One completion source per channel; WaitForLoggedIn hands out its task, and Disconnect
        /// replaces it so later waiters block until the next login.
        /// </summary>
        protected readonly Dictionary<IChannel, TaskCompletionSource<bool>> channelTasks;

        // List of login attempts that are running.
        private Dictionary<IChannel, Task<ConnectResult>> runningLoginAttempts = new Dictionary<IChannel, Task<ConnectResult>>(0);

        /// <summary>
        /// constructor taking the primary channel and a list of all channels. The primary channel must be
        /// an element in the list of channels.
        /// </summary>
        public AuthFlowBase(IChannel primaryChannel, IEnumerable<IChannel> channels)
        {
            this.primaryChannel = primaryChannel;
            this.loggedInChannels = new HashSet<IChannel>();
            this.channelTasks = new Dictionary<IChannel, TaskCompletionSource<bool>>();

            // Filled in before the list is copied, so the primary has a task even though the loop
            // below replaces it with a fresh one.
            channelTasks[primaryChannel] = new TaskCompletionSource<bool>();

            // A null list is treated as empty; the primary is then added and becomes the only
            // channel.
            this.channels = channels != null ? new List<IChannel>(channels) : new List<IChannel>(0);

            if (!this.channels.Contains(primaryChannel))
            {
                // Put at index 0 so the primary is the first channel visited when logins are
                // started and their callbacks hooked.
                this.channels.Insert(0, primaryChannel);
            }

            foreach (IChannel channel in this.channels)
            {
                channelTasks[channel] = new TaskCompletionSource<bool>();

                // Every channel's PidChanged is forwarded through this flow, so listeners
                // subscribe once here instead of on each channel.
                channel.PidChanged += HandlePidChanged;
            }
        }

        // Event handling

        /// <summary>
        /// Raised when pids change in any channel.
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
        /// Raised when a channel has successfully logged in.
        /// note: Fires during reconnect operation.
        /// </summary>
        public event EventHandler<ChannelLoggedInEventArgs> ChannelLoggedIn
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { channelLoggedIn += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { channelLoggedIn -= value; }
        }
        private EventHandler<ChannelLoggedInEventArgs> channelLoggedIn;

        // IAuthFlow implementation

        /// <summary>
        /// channels
        /// </summary>
        public IEnumerable<IChannel> Channels { get { return channels; } }

        /// <summary>
        /// Primary channel
        /// </summary>
        public IChannel PrimaryChannel { get { return primaryChannel; } }

        /// <summary>
        /// Returns true if all channels have logged in or false otherwise
        /// </summary>
        public virtual bool AllLoggedIn
        {
            get
            {
                // The primary is checked even when disabled, because ReconnectAll always tries to
                // log it in.
                if (!IsChannelLoggedIn(primaryChannel))
                {
                    return false;
                }

                foreach (IChannel channel in channels)
                {
                    // Disabled secondary channels are skipped, so they never keep AllLoggedIn
                    // false.
                    if (channel.IsEnabled && !IsChannelLoggedIn(channel))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
     
        // @copydoc
        // @note: Override this method if a reconnect method must be called
        // instead of the default Activate.
        public virtual Task Connect(IChannel channel)
        {
            return authLock.Lock(() =>
            {
                return channel.Activate();
            });
        }

        /// <summary>
        /// Use this method to disconnect a channel that is already logged in.
        /// </summary>
        public virtual Task Disconnect(IChannel channel)
        {
            return authLock.Lock(() =>
            {
                // Reset the login task
                channelTasks[channel] = new TaskCompletionSource<bool>();
                loggedInChannels.Remove(channel);

                // Only secondary channels are associated with the primary, so only they need
                // disassociating before the disconnect.
                if (channel == primaryChannel)
                {
                    // Primary channel has no associations...
                    return Task.FromResult<bool>(true);
                }
                else
                {   
                    // First deassociate the channel from the primary.
                    return primaryChannel
                    .Disassociate(channel)
                    .CallbackOrForwardErrors((Task<Result> task) =>
                    {
                        // A failed disassociation does not stop the disconnect; the channel is
                        // disconnected either way.
                        if (!task.Result.IsSuccessful)
                        {
                            // Ignore, sometimes Facebook login failes if the app is not registered on the server..
                        }

                        // Then disconnect
                        return channel.Disconnect();
                    });
                }
            });
        }

        /// <summary>
        /// Waits until channel is logged in
        /// </summary>
        public virtual Task WaitForLoggedIn(IChannel channel)
        {
            // Throws KeyNotFoundException for a channel that was not passed to the constructor.
            return channelTasks[channel].Task;
        }

        // protected and private methods

        /// <summary>
        /// Logs the given channel in. To be implemented by sub-classes.
        /// </summary>
        protected abstract Task<ConnectResult> Login(IChannel channel);

        /// <summary>
        /// Use this method from Connect to know if there is an ongoing login attempt
        /// registered for the given channel.
        /// </summary>
        protected Task<ConnectResult> WaitForConnectAttempt(IChannel channelToWait)
        {
            Task<ConnectResult> loginTask = null;
            // With no attempt registered the caller gets an already successful result, so a
            // missing entry reads as "nothing to wait for".
            if (!runningLoginAttempts.TryGetValue(channelToWait, out loginTask))
            {
                // No current login attempt in progress, return a succesful task.
                return Task.FromResult<ConnectResult>(new ConnectResult(channelToWait.Snid));
            }

            // There is a login attempt in process, wait for it.
            return loginTask;
        }

        /// <summary>
        /// Use this to know if a channel is logged in.
        /// </summary>
        protected bool IsChannelLoggedIn(IChannel channel)
        {
            // Both parts are needed: a channel that is connected but was never marked in
            // loggedInChannels (for example, not yet associated) does not count.
            return channel.IsConnected && loggedInChannels.Contains(channel);
        }

        /// <summary>
        /// Resets the login task on disconnect for every channel and tries to log the
        /// primary channel in.
        /// Each time a channel logs in successfully, we raise the ChannelLoggedIn
        /// event, and the channel's login task is completed successfully (note that channels in
        /// the process of association to the primary channel are not considered logged in at
        /// this point).
        /// When the primary is successfully logged in, it waits for all channels' login attempts,
        /// associates them to the primary and once all channels are logged in, the returned task is
        /// completed.
        /// </summary>
        public virtual Task ReconnectAll()
        {
            return authLock.Lock(() =>
            {
                // Completed once every started login attempt has finished, whether it succeeded or
                // failed; it never faults.
                TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();

                // Clear all previous login attempts if any.
                this.runningLoginAttempts.Clear();

                foreach (IChannel channel in channels)
                {
                    // Only the primary and enabled channels are tried, and channels already logged
                    // in are left alone.
                    if (channel == primaryChannel || channel.IsEnabled)
                    {
                        // Only try to log: the primary channel, and any channel that is enabled
                        if (!IsChannelLoggedIn(channel))
                        {
                            Task<ConnectResult> loginTask = Login(channel);
                            // All attempts are registered before any callback is hooked, so the
                            // count check in a callback cannot reach zero while other attempts are
                            // still being added.
                            this.runningLoginAttempts[channel] = loginTask;
                        }
                    }
                }

                foreach (IChannel channel in channels)
                {
                    Task<ConnectResult> loginTask = null;
                    if (!runningLoginAttempts.TryGetValue(channel, out loginTask))
                    {
                        continue;
                    }

                    // Copied into a local so each callback keeps its own channel.
                    IChannel curChannel = channel;
                    loginTask.Callback((Task<ConnectResult> task) =>
                    {
                        ConnectResult returnResult = null;
                        if (task.IsFaulted)
                        {
                            returnResult = new ConnectResult(ConnectError.InternalError,
                                curChannel.Snid,
                                "Exception while attempting to reconnect.",
                                null,
                                task.Exception.InnerException);
                        }
                        else if (task.IsCanceled)
                        {
                            returnResult = new ConnectResult(ConnectError.Unknown,
                                curChannel.Snid,
                                "Attempt to login was canceled.",
                                null, null);
                        }
                        else 
                        {
                            if (task.Result.IsSuccessful)
                            {
                                loggedInChannels.Add(curChannel);
                                // TrySetResult leaves a source that was already completed as it is;
                                // Disconnect replaces the source so later waiters block until the
                                // next login.
                                channelTasks[curChannel].TrySetResult(true);

                                if (channelLoggedIn != null)
                                {
                                    // Fire the event, failure to login won't fire the event.
                                    channelLoggedIn(this, new ChannelLoggedInEventArgs(curChannel));
                                }
                            }
                            returnResult = task.Result;
                        }

                        // Remove from this list, if any pending login attempt.
                        runningLoginAttempts.Remove(curChannel);
                        // The last attempt to finish completes the overall result.
                        if (runningLoginAttempts.Count == 0)
                        {
                            result.SetResult(true);
                        }

                        return returnResult;
                    });
                }
    
                // When nothing needed logging in, no callback ever runs, so the result is
                // completed here; the IsCompleted check stops a second SetResult if every callback
                // already ran.
                if (runningLoginAttempts.Count == 0 && !result.Task.IsCompleted)
                {
                    result.SetResult(true);
                }

                return result.Task;
            });
        }

        #region event handling
        private void HandlePidChanged(object sender, PidChangedEventArgs args)
        {
            // Re-raised with this flow as sender; the args still name the channel that changed.
            if (pidChanged != null)
            {
                pidChanged(this, args);
            }
        }
        #endregion
    }
}
