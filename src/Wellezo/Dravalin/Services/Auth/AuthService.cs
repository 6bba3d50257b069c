/*
 * Sends authentication requests to a remote service as JSON POST calls and turns the replies into
 * typed result objects. RegisterDevice registers a device from a social-network id and password,
 * and IssueToken trades a zid, user id and password for a token. Each method builds an argument
 * dictionary, sends it through the injected service client, and in the continuation hands the JSON
 * result to ServiceUtils.ExtractResponse. ExtractResponse gets a success mapper that reads reply
 * fields, an error mapper, and a static table that ties known error strings to enum values. The
 * only shared state is the two read-only static tables and the injected client and settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

using Pid = Wellezo.Dravalin.Services.Common.Pid;


namespace Wellezo.Dravalin.Services.Auth
{
    public class AuthService : AuthServiceBase
    {
        private readonly IServiceClient serviceClient;
        private readonly ServicesSettings settings;


        /// <summary>
        /// Each key joins a service error code and its message with a bar, so only that exact pair
        /// maps to PasswordTooShort; the table is passed to ExtractResponse as errorMap.
        /// </summary>
        private static readonly Dictionary<string, object> registerDeviceErrors = new Dictionary<string, object>
        {
            { "auth.invalidPassword|The password must be at least 7 characters", RegisterDeviceError.PasswordTooShort }
        };
        /// <summary>
        /// Same key format as the registration table; only the exact code-and-message pair maps to
        /// InvalidPassword.
        /// </summary>
        private static readonly Dictionary<string, object> issueTokenErrors = new Dictionary<string, object>
        {
            { "auth.invalidPassword|Invalid userId or password", IssueTokenError.InvalidPassword }
        };


        public AuthService(IServiceClient serviceClient, ServicesSettings settings)
        {
            this.serviceClient = serviceClient;
            this.settings = settings;
        }


        /// <summary>
        /// The social-network id is sent as its integer enum value.
        /// </summary>
        public override Task<RegisterDeviceResult> RegisterDevice(Snid snid, string password, string appId = null)
        {
            var requestArguments = new Dictionary<string, object>
            {
                { "snid", (int)snid },
                { "password", password }
            };
            // A null appId is left out of the request entirely rather than sent as null.
            if (appId != null)
            {
                requestArguments.Add("appId", appId);
            }

            return this.serviceClient.RequestJson("auth/registerDevice", WebMethod.Post, requestArguments)
                .CallbackOrForwardErrors(task =>
                {
                    var result = task.Result;
                    return ServiceUtils.ExtractResponse(result,
                                                        errorMap: registerDeviceErrors,
                                                        genericError: RegisterDeviceError.InternalError,
                                                        parseError: RegisterDeviceError.ParseError,
                                                        successMapper: json =>
                                                        {
                                                            // The reply must contain zid and userId, since both
                                                            // use the throwing getters, while token is read with
                                                            // GetString.
                                                            var zid = json.GetStringOrThrow("zid");
                                                            var userId = json.GetStringOrThrow("userId");
                                                            var token = json.GetString("token");
                                                            // When expires or playerId is missing, the result
                                                            // gets a default DateTime (DateTime.MinValue) or a
                                                            // default Pid instead.
                                                            DateTime expires = json.ContainsKey("expires") ? json.GetLongOrThrow("expires").TimestampToDateTime() : new DateTime();
                                                            Pid playerId = json.ContainsKey("playerId") ? new Pid(json.GetStringOrThrow("playerId")) : new Pid();
                                                            return new RegisterDeviceResult(new Zid(zid), new Snuid(userId), token, expires, playerId);
                                                        },
                                                        errorMapper: errorInfo => new RegisterDeviceResult(errorInfo));
                });
        }

        public override Task<IssueTokenResult> IssueToken(Zid zid, Snuid snuid, string password)
        {
            // The app id comes from the injected settings, not from the caller, and the typed ids
            // are sent as strings.
            var requestArguments = new Dictionary<string, object>
            {
                { "appId", this.settings.WellezoAppId },
                { "password", password },
                { "userId", snuid.ToString() },
                { "zid", zid.ToString() }
            };

            return this.serviceClient.RequestJson("auth/issueToken", WebMethod.Post, requestArguments, null)
                .CallbackOrForwardErrors(task =>
                {
                    var result = task.Result;
                    return ServiceUtils.ExtractResponse(result,
                                                        errorMap: issueTokenErrors,
                                                        genericError: IssueTokenError.InternalError,
                                                        parseError: IssueTokenError.ParseError,
                                                        successMapper: json =>
                                                        {
                                                            // Unlike registration, both token and expires are
                                                            // required here and are read with throwing getters.
                                                            var token = json.GetStringOrThrow("token");
                                                            var expires = json.GetLongOrThrow("expires").TimestampToDateTime();
                                                            return new IssueTokenResult(token, expires);
                                                        },
                                                        errorMapper: errorInfo => new IssueTokenResult(errorInfo));
                });
        }

    }
}
