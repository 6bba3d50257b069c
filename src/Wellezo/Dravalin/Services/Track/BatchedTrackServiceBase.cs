/*
 * Defines the event argument types raised around sending batches of track calls, and the abstract
 * base that batched track services extend. The base adds four events to TrackServiceBase, one for
 * each argument type, plus SendImmediately and Dispose, all left for subclasses to implement. It
 * holds no state of its own.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Unlike TrackBatchEventArgs, this wraps each call in a CancelableJob; IsHighPriority tells
    /// which priority the batch was sent under.
    /// </summary>
    public class CancelableTrackBatchEventArgs : EventArgs
    {
        public CancelableTrackBatchEventArgs(IEnumerable<CancelableJob<ITrackCall>> trackCalls, bool isHighPriority)
        {
            TrackCalls = trackCalls;
            IsHighPriority = isHighPriority;
        }

        /// <summary>
        /// Setters are private, so each args object keeps the values it was built with.
        /// </summary>
        public IEnumerable<CancelableJob<ITrackCall>> TrackCalls { get; private set; }
        public bool IsHighPriority { get; private set; }
    }

    public class TrackBatchEventArgs : EventArgs
    {
        public TrackBatchEventArgs(IEnumerable<ITrackCall> trackCalls, bool isHighPriority)
        {
            TrackCalls = trackCalls;
            IsHighPriority = isHighPriority;
        }

        public IEnumerable<ITrackCall> TrackCalls { get; private set; }
        public bool IsHighPriority { get; private set; }
    }

    public class TrackCallDroppedEventArgs : EventArgs
    {
        /// <summary>
        /// cancelReason defaults to null, so it is set only when the caller passes one along with
        /// the cause.
        /// </summary>
        public TrackCallDroppedEventArgs(ITrackCall droppedCall, bool isHighPriority, TrackCallDroppedCause cause, string cancelReason = null)
        {
            DroppedCall = droppedCall;
            IsHighPriority = isHighPriority;
            Cause = cause;
            CancelReason = cancelReason;
        }

        public ITrackCall DroppedCall { get; private set; }
        public TrackCallDroppedCause Cause { get; private set; }
        public string CancelReason { get; private set; }
        public bool IsHighPriority { get; private set; }
    }

    public class TrackCallEventArgs : EventArgs
    {
        public TrackCallEventArgs(ITrackCall trackCall)
        {
            this.TrackCall = trackCall;
        }

        public ITrackCall TrackCall { get; private set; }
    }

    /// <summary>
    /// Dispose is declared abstract, so each subclass supplies its own cleanup.
    /// </summary>
    public abstract class BatchedTrackServiceBase : TrackServiceBase, IDisposable, IBatchedTrackService
    {
        public abstract event EventHandler<CancelableTrackBatchEventArgs> OnBeforeSend;
        public abstract event EventHandler<TrackCallDroppedEventArgs> OnCallDropped;
        public abstract event EventHandler<TrackBatchEventArgs> OnAfterSent;
        public abstract event EventHandler<TrackCallEventArgs> OnTrackCallLoaded;

        public abstract void SendImmediately();

        public abstract void Dispose();
    }
}
