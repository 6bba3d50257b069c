/*
 * Connect either registers when no credentials are stored or requests a token with the stored
 * ones, and both paths end in Connected, which sets Session and IsConnected. Service failures come
 * back as ConnectResult errors, while a faulted or canceled service task reaches the returned task
 * as a fault or cancellation through CallbackOrForwardErrors.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Misocial.Common;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Misocial.Unity;

namespace Wellezo.Dravalin.Misocial.Anonymous
{
    // The primary channel: an account of this device, needing no outside login. The first connect
    // registers the device with a new random password and keeps the account; every connect then
    // asks for a token with that password. An account the services no longer know is replaced by
    // a new one.
    public class AnonymousChannel : ChannelBase
    {
        /// <summary>
        /// Sixteen random bytes give a 32-character lowercase hex password, two digits per byte.
        /// </summary>
        private const int PasswordBytes = 16;

        private readonly AuthServiceBase authService;
        private readonly AnonymousCredentialStore store;

        public AnonymousChannel(MisocialAnonymousSettings settings, AuthServiceBase authService, IPlayerIdService playerIdService, IIdentitiesService identitiesService, ITrackService trackService, PreferencesBase preferences)
            : base(playerIdService, identitiesService, trackService)
        {
            this.authService = authService;
            // The store holds the only state this channel keeps between runs; the other fields
            // live only in memory.
            this.store = new AnonymousCredentialStore(settings.AnonymousSessionIosKeychainLabel, preferences);
        }

        public override Snid Snid
        {
            get { return Snid.Anonymous; }
        }

        public override bool IsEnabled
        {
            get { return true; }
            // Writes are ignored, so the channel stays enabled whatever is assigned.
            protected set { }
        }

        public override Task Activate()
        {
            return Task.FromResult(true);
        }

        public override Task<ConnectResult> Connect()
        {
            AnonymousCredentialStore.Credentials credentials = store.Load();
            if (credentials == null)
            {
                return Register();
            }

            // Only a completed token request reaches this callback.
            return IssueToken(credentials).CallbackOrForwardErrors(task =>
            {
                IssueTokenResult tokenResult = task.Result;
                // Only InvalidPassword leads to a new registration; any other failure goes on to
                // Connected, which reports it as NoToken.
                if (!tokenResult.IsSuccessful && IssueTokenError.InvalidPassword.Equals(tokenResult.ErrorInfo.Error))
                {
                    // Clearing first means a failed registration leaves no stored account, so the
                    // next Connect registers again.
                    store.Clear();
                    return Register();
                }
                // No player id here, since only registration reports one.
                return Task.FromResult(Connected(credentials, tokenResult, null));
            });
        }

        public override Task Disconnect()
        {
            // Session and stored credentials are kept, so the next Connect reuses the same device
            // account.
            IsConnected = false;
            return Task.FromResult(true);
        }

        private Task<ConnectResult> Register()
        {
            string password = NewPassword();
            return authService.RegisterDevice(Snid.Anonymous, password).CallbackOrForwardErrors(task =>
            {
                RegisterDeviceResult registered = task.Result;
                if (!registered.IsSuccessful)
                {
                    // Nothing is saved when registration fails.
                    return Task.FromResult(new ConnectResult(ConnectError.ServiceLoginFailed, Snid, "Device registration failed.", registered.ErrorInfo));
                }

                AnonymousCredentialStore.Credentials credentials = new AnonymousCredentialStore.Credentials
                {
                    Zid = registered.Zid.ToString(),
                    UserId = registered.Snuid.ToString(),
                    Password = password
                };
                // Saved before the token request, so a failed token still keeps the account and
                // the next Connect only asks for a token.
                store.Save(credentials);

                // A default Pid means registration returned none, and the session then gets null.
                Pid? playerId = registered.PlayerId != default(Pid) ? registered.PlayerId : null;
                return IssueToken(credentials).CallbackOrForwardErrors(tokenTask => Connected(credentials, tokenTask.Result, playerId));
            });
        }

        private Task<IssueTokenResult> IssueToken(AnonymousCredentialStore.Credentials credentials)
        {
            return authService.IssueToken(new Zid(credentials.Zid), new Snuid(credentials.UserId), credentials.Password);
        }

        private ConnectResult Connected(AnonymousCredentialStore.Credentials credentials, IssueTokenResult tokenResult, Pid? playerId)
        {
            if (!tokenResult.IsSuccessful)
            {
                return new ConnectResult(ConnectError.NoToken, Snid, "No token issued for the device account.", tokenResult.ErrorInfo);
            }

            // Each successful connect replaces the previous session.
            Session = new ServiceSession(playerId, new Zid(credentials.Zid), Snid, new Snuid(credentials.UserId));
            Session.SetToken(tokenResult.Token, tokenResult.Expires);
            IsConnected = true;
            return new ConnectResult(Snid);
        }

        private static string NewPassword()
        {
            byte[] bytes = new byte[PasswordBytes];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            // For example, bytes 0x0A and 0xFF give "0A-FF", then "0AFF", then "0aff".
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
