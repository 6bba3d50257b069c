/*
 * Posts each analytics event as its own request and wraps that service in a package. Each public
 * log call opens a JSON object with Begin, lets the matching TrackUtils writer fill it, and hands
 * it to Send. Send closes the object, parses the text back into a dictionary and posts it. Begin
 * must come before the writer and Send must close the object, or the text would not be a complete
 * JSON object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
    // Sends each event at once: the TrackUtils writer fills one JSON object, which is posted to
    // track/v1/app/{appId}/{event} for the client's session.
    public class TrackService : TrackServiceBase
    {
        /// <summary>
        /// Filled with the app id, then the event name. For example, an app id of "abc" with the
        /// visit event gives track/v1/app/abc/visit.
        /// </summary>
        private const string TrackResource = "track/v1/app/{0}/{1}";

        private readonly IServiceClient serviceClient;
        private readonly ServicesSettings settings;

        public TrackService(IServiceClient serviceClient, ServicesSettings settings)
        {
            this.serviceClient = serviceClient;
            this.settings = settings;
        }

        public override Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null)
        {
            JsonFragment json = Begin();
            TrackUtils.WriteAssociate(json, attribute, value1, taxonomy, value2, value3, value4);
            return Send("associate", json);
        }

        public override Task<Result> LogInstall(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null)
        {
            JsonFragment json = Begin();
            TrackUtils.WriteInstall(json, channel, sendKey, taxonomy, externalSendId);
            return Send("install", json);
        }

        public override Task<Result> LogVisit(bool? isActive = null, Taxonomy taxonomy = null, string channel = null)
        {
            JsonFragment json = Begin();
            TrackUtils.WriteVisit(json, isActive, taxonomy, channel);
            return Send("visit", json);
        }

        /// <summary>
        /// Leaves the object open so the writer's fields land inside its braces.
        /// </summary>
        private static JsonFragment Begin()
        {
            JsonFragment json = new JsonFragment();
            json.ObjectBegin();
            return json;
        }

        private Task<Result> Send(string trackEvent, JsonFragment json)
        {
            // Closes the object that Begin opened before the fragment is turned into text.
            json.ObjectEnd();
            // The fragment is parsed back because RequestJson takes a payload dictionary. If the
            // text does not parse to an object, the as cast leaves payload null.
            Dictionary<string, object> payload = Json.Deserialize(json.ToString()) as Dictionary<string, object>;
            string resource = string.Format(TrackResource, settings.WellezoAppId, trackEvent);

            // The reply body is never read: any success becomes Result.Success(), and a failed
            // request becomes an error Result carrying the client's ErrorInfo.
            return serviceClient.RequestJson(resource, WebMethod.Post, payload)
                .CallbackOrForwardErrors(task => task.Result.ExtractResponse(reply => Result.Success(), errorInfo => Result.Error(errorInfo)));
        }
    }

    // The track services of a game: every call is sent as it is made, so there is no batched
    // service.
    public class TrackPackage : TrackPackageBase
    {
        /// <summary>
        /// Built once in the constructor and returned by Service on every call.
        /// </summary>
        private readonly TrackServiceBase service;

        public TrackPackage(IServicesCommonPackage servicesCommon)
        {
            service = new TrackService(servicesCommon.Client, servicesCommon.Settings);
        }

        public override TrackServiceBase Service
        {
            get { return service; }
        }

        public override BatchedTrackServiceBase BatchedService
        {
            // A caller that reaches for the batched service gets null here and must use Service
            // instead.
            get { return null; }
        }

        /// <summary>
        /// Nothing to release: the service holds only the shared client and settings, which come
        /// from the common package and are not created here.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
