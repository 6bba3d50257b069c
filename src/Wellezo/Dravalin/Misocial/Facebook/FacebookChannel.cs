/*
 * Connects the Facebook SDK wrapper as a login channel. Activate marks the channel enabled,
 * initializes the SDK if it needs to, and starts an SDK login unless one already exists. Connect
 * then requires the enabled flag, an SDK login and an access token with a user ID; it maps that
 * user ID to a zid and builds a ServiceSession carrying the token. Activate and Connect each run
 * through TaskUtil.RunExclusively. Disconnect clears the enabled flag and logs the SDK out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Wellezo.Core.JsonUtil;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Misocial.Common;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Email;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Dravalin.Misocial.Facebook
{
    public class FacebookChannel : ChannelBase
    {
        // Constants

        private const string FacebookEnabledKey = "FbEnabled";


        //==============================
        // Fields
        //

        private readonly MisocialFacebookSettings settings;
        private readonly IZidsService zidsService;
        private readonly IEmailService emailService;
        private readonly IFacebookWrapper facebookWrapper;
        private readonly PreferencesBase preferences;


        //==============================
        // Constructors
        //

        public FacebookChannel(MisocialFacebookSettings settings, IFacebookWrapper facebookWrapper, IPlayerIdService playerIdService, IIdentitiesService identitiesService, IZidsService zidsService, ITrackService trackService, IEmailService emailService, PreferencesBase preferences)
            : base (playerIdService, identitiesService, trackService)
        {
            this.facebookWrapper = facebookWrapper;
            this.zidsService = zidsService;
            this.emailService = emailService;
            this.settings = settings;
            this.preferences = preferences;
        }

        //===================================
        // Properties
        //

        public override bool IsEnabled
        {
            // The enabled state lives in preferences, not in a field. A missing key reads as 0,
            // and any stored value other than 1 counts as disabled.
            get { return preferences.GetInt(FacebookEnabledKey, 0) == 1; }
            protected set { preferences.SetInt(FacebookEnabledKey, value ? 1 : 0); }
        }


        //===========================
        // Methods
        //


        public Task InitFacebook()
        {
            // Completes at once when the wrapper is already initialized; otherwise it completes
            // only when the wrapper's init callback runs.
            var initSrc = new TaskCompletionSource<bool>();

            if (facebookWrapper.IsInitialized)
            {
                initSrc.SetResult(true);
            }
            else
            {
                facebookWrapper.Init(settings.FacebookAppId, () =>
                {
                    initSrc.SetResult(true);
                });
            }

            return initSrc.Task;
        }

        public override Snid Snid
        {
            get { return Snid.Facebook; }
        }

        public override Task Activate()
        {
            return TaskUtil.RunExclusively(() =>
            {
                TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();

                // It's possible that we had logged out, during which we disable this channel
                // If the user logs in again without first quitting, then the FB Channel needs to be reenabled
                IsEnabled = true;

                InitFacebook().Callback(initTask =>
                {
                    // Activate's task completes whether or not a login happens. The login
                    // callbacks ignore their result, so success is only judged later, when Connect
                    // checks IsLoggedIn.
                    if (facebookWrapper.IsLoggedIn)
                    {
                        // no need to call OnLogIn(), it's bound to get invoked shortly when the Facebook SDK
                        // detects our logged-in state.  We can't rely solely on the Facebook callback because
                        // the app may have been reopened after Facebook login while the app was closed, so
                        // the callback would never fire.
                        src.SetResult(true);
                    }
                    else
                    {
                        // The settings flag chooses between publish and read login; both pass the
                        // same permission list.
                        if (settings.RequestingPublishPermissions)
                        {
                            facebookWrapper.LogInWithPublishPermissions(settings.FacebookPermissions, result =>
                            {
                                src.SetResult(true);
                            });
                        }
                        else
                        {
                            facebookWrapper.LogInWithReadPermissions(settings.FacebookPermissions, result =>
                            {
                                src.SetResult(true);
                            });
                        }
                    }
                });

                return src.Task;
            });
        }

        public override Task<ConnectResult> Connect()
        {
            return TaskUtil.RunExclusively(Connect_);
        }

        // Body of Connect(), which runs it exclusively so only one connect is in progress at a time
        private Task<ConnectResult> Connect_()
        {
            // Activate sets this flag and Disconnect clears it, so a Connect after Disconnect
            // fails with NotEnabled until Activate runs again.
            if (!IsEnabled)
            {
                return Task.FromResult(new ConnectResult(ConnectError.NotEnabled, Snid.Facebook));
            }

            return InitFacebook().CallbackOrForwardErrors(initTask =>
            {
                if (!facebookWrapper.IsLoggedIn)
                {
                    return Task.FromResult(new ConnectResult(ConnectError.ServiceLoginFailed, Snid.Facebook));
                }

                FacebookAccessToken accessToken = facebookWrapper.CurrentAccessToken;
                // Both the token and its user ID are needed, because the user ID becomes the snuid
                // that is mapped to a zid.
                if (accessToken == null || string.IsNullOrEmpty(accessToken.UserId))
                {
                    return Task.FromResult(new ConnectResult(ConnectError.NoToken, Snid.Facebook));
                }

                TaskCompletionSource<ConnectResult> src = new TaskCompletionSource<ConnectResult>();

                Snuid snuid = new Snuid(accessToken.UserId);
                // A single snuid is sent, so the result is looked up by that same snuid.
                zidsService.MapSnuidsToZids(Snid.Facebook, new Snuid[] { snuid }).CallbackOrForwardErrors(src, mapTask =>
                {
                    if (!mapTask.Result.IsSuccessful)
                    {
                        return new ConnectResult(ConnectError.InternalError, Snid.Facebook, "Map FB Zids failed.", mapTask.Result.ErrorInfo);
                    }

                    Zid zid;
                    // A successful mapping call can still omit this user; that returns Unknown
                    // rather than InternalError.
                    if (!mapTask.Result.ZidMappings.TryGetValue(snuid, out zid))
                    {
                        return new ConnectResult(ConnectError.Unknown, Snid.Facebook, "No Zid mapping found for " + snuid);
                    }

                    if (string.IsNullOrEmpty(accessToken.TokenString))
                    {
                        return new ConnectResult(ConnectError.NoToken, Snid.Facebook, "Token provided by Facebook was empty.");
                    }
                    DateTime expiry = accessToken.ExpirationTime;

                    // The session is built only after the mapping and token checks pass, and
                    // IsConnected is set after it, so every failure branch leaves both unchanged.
                    Session = new ServiceSession(null, zid, Snid, snuid);
                    Session.SetToken(accessToken.TokenString, expiry);

                    // The returned task is not awaited, so Connect succeeds whether or not the
                    // email lookup works.
                    RegisterEmail();

                    IsConnected = true;

                    return new ConnectResult(Snid);
                });

                return src.Task;
            });
        }

        /// <summary>
        /// The existing Session is not cleared here; only the enabled and connected flags and the
        /// SDK login are reset.
        /// </summary>
        public override Task Disconnect()
        {
            IsEnabled = false;
            IsConnected = false;
            facebookWrapper.LogOut();

            return Task.FromResult(true);
        }

        private Task RegisterEmail()
        {
            TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();
            // /me?fields=email
            facebookWrapper.API("/me?fields=email", WebMethod.Get, graphResult =>
            {
                // A Graph error completes the task with false instead of faulting it.
                if (!string.IsNullOrEmpty(graphResult.Error))
                {
                    src.SetResult(false);
                    // no email
                    return;
                }

                Dictionary<string, object> results;
                try
                {
                    //might give a NullReferenceException - if facebook doesn't respond
                    results = Json.Deserialize(graphResult.RawResult) as Dictionary<string, object>;
                    // A missing email key throws here, and so does a null result; the catch below
                    // turns any of these into a false result.
                    string email = CollectionsUtil.GetStringOrThrow(results, "email");
                    // Fire-and-forget
                    emailService.AddContact(Session, email).CallbackOrForwardErrors(src, success =>
                    {
                        src.SetResult(true);
                    });
                }
                catch
                {
                    // Fail silently.
                    src.SetResult(false);
                    return;
                }
            });
            return src.Task;
        }
    }
}
