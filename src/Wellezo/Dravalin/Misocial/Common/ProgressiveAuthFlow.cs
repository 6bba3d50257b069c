/*
 * Logs channels in for an auth flow that treats one channel as primary and the rest as
 * secondaries. The primary activates, connects, puts its session on the service client, then
 * populates a player ID with a default derived from its zid. A secondary only connects, unless it
 * is Facebook and connects successfully; then it waits for the primary, associates with it, reads
 * the broker's locked zid, populates its player ID and branches on whether the Facebook account
 * already has one. An unsuccessful step comes back as an InternalError ConnectResult naming that
 * step, not as a thrown error.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Email;

namespace Wellezo.Dravalin.Misocial.Common
{
    public class ProgressiveAuthFlow : AuthFlowBase
    {
        //==============================
        // Fields
        //

        private readonly IServiceClient serviceClient;
        private readonly IProgressiveAuthFlowBroker authFlowBroker;


        //==============================
        // Constructors
        //

        public ProgressiveAuthFlow(IChannel primaryChannel, IEnumerable<IChannel> channels, IProgressiveAuthFlowBroker authFlowBroker, IServiceClient serviceClient)
            : base(primaryChannel, channels)
        {
            this.authFlowBroker = authFlowBroker;
            this.serviceClient = serviceClient;
        }


        //===========================
        // Methods
        //

        protected override Task<ConnectResult> Login(IChannel channel)
        {
            // A reference comparison chooses the path, so only the exact primary instance gets the
            // activate-and-set-session login.
            return primaryChannel == channel ? LoginPrimary(channel) : LoginSecondary(channel);
        }

        private Task<ConnectResult> LoginPrimary(IChannel channel)
        {
            return channel.Activate().CallbackOrForwardErrors(activateTask =>
            {
                return channel.Connect().CallbackOrForwardErrors(connectTask =>
                {
                    if (!connectTask.Result.IsSuccessful)
                    {
                        // Will reset the success status.
                        connectTask.Result.ResetErrorCheck();
                        // The failed connect task is handed back as is, so the flow sees the
                        // channel's own error and the service client session is left unchanged.
                        return connectTask;
                    }

                    // Only a successful primary connect reaches this, and LoginMonitor's one-time
                    // tracking setup waits until this session is non-null.
                    serviceClient.SetSession(channel.Session);

                    return channel.PopulatePlayerIdWithDefault(Pid.FromZid(channel.Session.Zid)).CallbackOrForwardErrors(populateTask =>
                    {
                        return populateTask.Result.IsSuccessful
                            ? new ConnectResult(channel.Snid)
                            : new ConnectResult(ConnectError.InternalError, channel.Snid, "PopulatePlayerIdWithDefault failed.", populateTask.Result.ErrorInfo);
                    });
                });
            });
        }
        
        private Task<ConnectResult> LoginSecondary(IChannel channel)
        {
            return channel.Connect().CallbackOrForwardErrors(connectTask =>
            {
                // Non-Facebook secondaries, and failed Facebook connects, skip to the end and
                // return their own connect result.
                if (connectTask.Result.IsSuccessful && channel.Snid == Snid.Facebook)
                {
                    return primaryChannel.WaitForConnect().CallbackOrForwardErrors(waitForConnectTask =>
                    {
                        // A finished wait does not prove the primary is logged in, so its state is
                        // checked again before Associate is called on it.
                        if (!IsChannelLoggedIn(primaryChannel))
                        {
                            return Task.FromResult(new ConnectResult(ConnectError.InternalError, channel.Snid, "Primary channel connect failed, cannot connect to secondary."));
                        }

                        return primaryChannel.Associate(channel).CallbackOrForwardErrors(associateTask =>
                        {
                            if (!associateTask.Result.IsSuccessful)
                            {
                                return Task.FromResult(new ConnectResult(ConnectError.InternalError, channel.Snid, "Associate failed.", associateTask.Result.ErrorInfo));
                            }

                            // Read after associating and before populating, and passed to both
                            // handlers; null means no zid is locked yet.
                            Zid? lockedZid = authFlowBroker.GetBlobLockedZid();

                            return channel.PopulatePlayerId().CallbackOrForwardErrors(populateTask =>
                            {
                                if (!populateTask.Result.IsSuccessful)
                                {
                                    return Task.FromResult(new ConnectResult(ConnectError.InternalError, channel.Snid, "Populate failed.", populateTask.Result.ErrorInfo));
                                }

                                if (!channel.Session.HasPlayerId)
                                {
                                    return HandleNewFbAccount(lockedZid, channel);
                                }

                                return HandlePreviouslyPlayedFbAccount(lockedZid, channel);
                            });
                        });
                    });
                }

                connectTask.Result.ResetErrorCheck();
                return connectTask;
            });
        }

        /// <summary>
        /// The finalize step makes the primary adopt the Facebook account's player ID when the two
        /// differ, so both channels end with the same ID; when they already match it succeeds
        /// without any call.
        /// </summary>
        private Task<ConnectResult> HandlePreviouslyPlayedFbAccount(Zid? lockedZid, IChannel channel)
        {
            System.Func<Task<ConnectResult>> finalize = () =>
            {
                if (primaryChannel.Session.PlayerId != channel.Session.PlayerId)
                {
                    return primaryChannel.AssignPlayerId(channel.Session.PlayerId).CallbackOrForwardErrors((assignTask) =>
                    {
                        return assignTask.Result.IsSuccessful
                            ? new ConnectResult(channel.Snid)
                            : new ConnectResult(ConnectError.InternalError, channel.Snid, "Assign player ID failed.", assignTask.Result.ErrorInfo);
                    });
                }
                else
                {
                    return Task.FromResult(new ConnectResult(channel.Snid));
                }
            };

            // Whether the locked zid matches or not, an existing lock leads straight to finalize.
            // Only when nothing is locked does this Facebook zid become the lock and
            // MergeLocalToRemote run first.
            if (lockedZid != null)
            {
                if (lockedZid.Value == channel.Session.Zid)
                {
                    // no backup necessary
                    return finalize();
                }
                else
                {
                    // odd situation: FB account previously locked someone else's zid
                    return finalize();
                }
            }
            else
            {
                // The results of the lock and merge calls are not inspected; finalize runs once
                // both complete.
                return authFlowBroker.SetBlobLockedZid(channel.Session.Zid).CallbackOrForwardErrors(setBlobLockedZidTask =>
                {
                    return authFlowBroker.MergeLocalToRemote(channel).CallbackOrForwardErrors(mergeTask =>
                    {
                        return finalize();
                    });
                });
            }
        }

        /// <summary>
        /// Handles a Facebook account with no player ID. For example, with the primary at player ID
        /// P1 and no lock, the Facebook channel is assigned P1 and its zid becomes the lock. With a
        /// lock already present, the Facebook channel instead gets a default ID from its own zid,
        /// and the primary is switched to that ID.
        /// </summary>
        private Task<ConnectResult> HandleNewFbAccount(Zid? lockedZid, IChannel channel)
        {
            if (lockedZid == null)
            {
                return channel.AssignPlayerId(primaryChannel.Session.PlayerId).CallbackOrForwardErrors(assignTask =>
                {
                    if (!assignTask.Result.IsSuccessful)
                    {
                        return Task.FromResult(new ConnectResult(ConnectError.InternalError, channel.Snid, "Assign player ID failed.", assignTask.Result.ErrorInfo));
                    }

                    return authFlowBroker.SetBlobLockedZid(channel.Session.Zid).CallbackOrForwardErrors(setTask =>
                    {
                        return new ConnectResult(channel.Snid);
                    });
                });
            }

            // Reached only when a zid is already locked, so the lock is left as it is.
            return channel.PopulatePlayerIdWithDefault(Pid.FromZid(channel.Session.Zid)).CallbackOrForwardErrors(populateTask =>
            {
                if (!populateTask.Result.IsSuccessful)
                {
                    return Task.FromResult(new ConnectResult(ConnectError.InternalError, channel.Snid, "PopulatePlayerIdWithDefault failed.", populateTask.Result.ErrorInfo));
                }

                return primaryChannel.AssignPlayerId(channel.Session.PlayerId).CallbackOrForwardErrors(assignTask =>
                {
                    return assignTask.Result.IsSuccessful
                        ? new ConnectResult(channel.Snid)
                        : new ConnectResult(ConnectError.InternalError, channel.Snid, "Assign player ID failed.", assignTask.Result.ErrorInfo);
                });
            });
        }
    }
}
