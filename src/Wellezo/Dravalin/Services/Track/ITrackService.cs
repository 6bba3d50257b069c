/*
 * Declares the analytics event calls, an abstract base for services that send them, a batched
 * variant and a package that exposes both. Each event call returns a task of Result. The batched
 * service raises events around its queued calls: a cancelable one before a batch is sent, one
 * after it is sent, one when a call is loaded and one when a call is dropped.
 */
using System;
using System.Threading.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    // Sends analytics events; each call takes the arguments of the TrackUtils writer of the same
    // event.
    public interface ITrackService
    {
        Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null);

        Task<Result> LogInstall(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null);

        Task<Result> LogVisit(bool? isActive = null, Taxonomy taxonomy = null, string channel = null);
    }

    public abstract class TrackServiceBase : ITrackService
    {
        public abstract Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null);

        public abstract Task<Result> LogInstall(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null);

        public abstract Task<Result> LogVisit(bool? isActive = null, Taxonomy taxonomy = null, string channel = null);
    }

    public interface IBatchedTrackService : ITrackService
    {
        event EventHandler<CancelableTrackBatchEventArgs> OnBeforeSend;
        event EventHandler<TrackCallDroppedEventArgs> OnCallDropped;
        event EventHandler<TrackBatchEventArgs> OnAfterSent;
        event EventHandler<TrackCallEventArgs> OnTrackCallLoaded;

        void SendImmediately();
    }

    public interface ITrackPackage
    {
        TrackServiceBase Service { get; }

        /// <summary>
        /// May be null: TrackPackage, for one, returns null here, so check before use.
        /// </summary>
        BatchedTrackServiceBase BatchedService { get; }
    }
}
