/*
 * Declares the abstract package that exposes a track service and its batched form, and the result
 * types that track operations return. Each result type has a success constructor that stores its
 * value and an error constructor that passes ErrorInfo to Result. The error constructor leaves the
 * value properties at their defaults.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    public abstract class TrackPackageBase : IDisposable, ITrackPackage
    {
        public abstract TrackServiceBase Service { get; }
        public abstract BatchedTrackServiceBase BatchedService { get; }

        public abstract void Dispose();
    }

    public class SendKeyResult : Result
    {
        public SendKeyResult(string sendKey)
        {
            SendKey = sendKey;
        }

        public SendKeyResult(ErrorInfo error) : base(error) { }

        public string SendKey { get; private set; }
    }

    public class TrackMultiResult : Result
    {
        /// <summary>
        /// A success result is never retryable; only the error constructor sets IsRetryable from
        /// its argument, and CallResults stays null on that path.
        /// </summary>
        public TrackMultiResult(List<bool> callResults)
        {
            CallResults = callResults;
            IsRetryable = false;
        }

        public TrackMultiResult(ErrorInfo error, bool isRetryable) : base(error)
        {
            IsRetryable = isRetryable;
        }

        public List<bool> CallResults { get; private set; }
        public bool IsRetryable { get; private set; }
    }

    public class DeferredTrackResult : Result
    {
        public DeferredTrackResult(string batchKey)
        {
            BatchKey = batchKey;
        }

        public DeferredTrackResult(ErrorInfo error) : base(error) { }

        public string BatchKey { get; private set; }
    }

    public class AnalyticsFlowResult : Result
    {
        /// <summary>
        /// IsSandbox is set only together with a flow name, and the error constructor leaves it
        /// false.
        /// </summary>
        public AnalyticsFlowResult(string analyticsFlow, bool isSandbox)
        {
            AnalyticsFlow = analyticsFlow;
            IsSandbox = isSandbox;
        }

        public AnalyticsFlowResult(ErrorInfo error) : base(error) { }

        public string AnalyticsFlow { get; private set; }
        public bool IsSandbox { get; private set; }
    }
}
