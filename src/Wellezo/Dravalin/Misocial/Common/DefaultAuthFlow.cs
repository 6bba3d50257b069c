using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Implementation of the auth flow, supports multiple channels.
    /// </summary>
    public class DefaultAuthFlow : AuthFlowBase
    {
        private readonly IServiceClient serviceClient;

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="primaryChannel">channel for primary login</param>
        /// <param name="channels">aggregated list of channels support by the authentication flow</param>
        /// <param name="serviceClient">service client</param>
        public DefaultAuthFlow(IChannel primaryChannel, IEnumerable<IChannel> channels, IServiceClient serviceClient)
            : base(primaryChannel, channels)
        {
            this.serviceClient = serviceClient;
        }
    
        // Override base implementation
    
        /// <summary>
        /// Implementation of login method
        /// </summary>
        protected override Task<ConnectResult> Login(IChannel channel)
        {
            // The primary and secondary channels follow different login paths.
            if (channel == primaryChannel)
            {
                return LoginPrimary(channel);
            }
            else
            {
                return LoginSecondary(channel);
            }
        }

        /// <summary>
        /// For the primary channel: Activate the channel and connect to the server. Then, check its status,
        /// and attempt to populate the player ID.
        /// </summary>
        private Task<ConnectResult> LoginPrimary(IChannel channel)
        {
            // First activate channel.
            return channel.Activate()
            .CallbackOrForwardErrors((Task activateTask) =>
            {
                // Then connect on server and create session for it.
                return channel.Connect()
                .CallbackOrForwardErrors((Task<ConnectResult> connectTask) =>
                {
                    // A failed connect is handed back as is and the session is never set on the
                    // shared client.
                    if (!connectTask.Result.IsSuccessful)
                    {
                        connectTask.Result.ResetErrorCheck();
                        return connectTask;
                    }
                        
                    // Set the service state on the shared service client
                    serviceClient.SetSession(channel.Session);

                    // Populate the player ID. If somehow that fails, set the PlayerId to be
                    // the Zid. This is ONLY done for the primary channel
                    return channel.PopulatePlayerIdWithDefault(Pid.FromZid(channel.Session.Zid))
                    .CallbackOrForwardErrors((Task<Result> populateTask) =>
                    {
                        return populateTask.Result.IsSuccessful ? new ConnectResult(channel.Snid) :
                            new ConnectResult(ConnectError.InternalError, channel.Snid, "PopulatePlayerIdWithDefault failed.", populateTask.Result.ErrorInfo);
                    });
                });
            });
        }

        /// <summary>
        /// For a secondary channel: Connect on the server, and then associate with the
        /// primary channel. Channel must be associated in order to be considered logged in.
        /// </summary>
        private Task<ConnectResult> LoginSecondary(IChannel channel)
        {
            return channel.Connect()
            .CallbackOrForwardErrors((Task<ConnectResult> connectTask) =>
            {
                if (!connectTask.Result.IsSuccessful)
                {
                    // Cannot connect to the channel.
                    connectTask.Result.ResetErrorCheck();
                    // Returned without waiting for the primary at all.
                    return connectTask;
                }

                // Now, the channel is logged in. We have two options.
                // 1) Primary channel is not currently logged in:
                //    Wait for the primary channel to login on its own. However,
                //    note that the primary channel might not be in process of logging in
                //    at all. So we must first check to see if it is currently logging in.
                // 2) Primary channel is logged in:
                //    Associate this channel with the primary. The callback
                //    function on channelTask will be triggered once all channels are logged in.
                // The primary's attempt in the same pass is waited for to its end: its connect
                // alone comes before it counts as logged in, which the pass marks only later.
                return WaitForConnectAttempt(primaryChannel)
                .CallbackOrForwardErrors((Task<ConnectResult> waitPrimaryTask) =>
                {
                    // Associate only if the primary was successfully logged in.
                    if (waitPrimaryTask.Result.IsSuccessful && primaryChannel.IsConnected)
                    {
                        return primaryChannel.Associate(channel)
                        .CallbackOrForwardErrors((Task<Result<AssociateError>> associateTask) =>
                        {
                            return associateTask.Result.IsSuccessful ? new ConnectResult(channel.Snid) :
                                new ConnectResult(ConnectError.InternalError, channel.Snid, "Associate failed.", associateTask.Result.ErrorInfo);
                        });
                    }

                    // If we reach here, it means that the primary channel failed to log in successfully
                    // the result of the other channel is ignored as a login failure for a side channel is not
                    // an error. For that reason, we need to construct a valid result here.
                    return Task.FromResult<ConnectResult>(new ConnectResult(ConnectError.InternalError, channel.Snid, "Primary channel connect failed, cannot connect to secondary."));
                });
            });
        }
    }
}
