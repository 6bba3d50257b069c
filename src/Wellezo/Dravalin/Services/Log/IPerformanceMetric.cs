using System.Collections.Generic;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
    // One performance record: the metric's name and its fields.
    public interface IPerformanceMetric
    {
        string Metric { get; }

        Dictionary<string, object> ToJson();
    }

    // A record that carries the device it was taken on; the device fields start as the engine
    // reports them.
    public abstract class PerformanceMetricWithDeviceInfo : IPerformanceMetric
    {
        protected PerformanceMetricWithDeviceInfo()
        {
            DeviceModel = DeviceInfo.DeviceModel;
            OperatingSystem = DeviceInfo.OperatingSystem;
        }

        public abstract string Metric { get; }

        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }

        public virtual Dictionary<string, object> ToJson()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["deviceModel"] = DeviceModel;
            dict["os"] = OperatingSystem;
            return dict;
        }
    }

    // A record of how long something took to load.
    public abstract class PerformanceMetricWithLoadTime : IPerformanceMetric
    {
        public abstract string Metric { get; }

        public string LoadTime { get; set; }

        public virtual Dictionary<string, object> ToJson()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["loadTime"] = LoadTime;
            return dict;
        }
    }

    // The outcome of sending one batch of log records.
    public class LogBatchResult : Result
    {
        public LogBatchResult(int count)
        {
            Count = count;
        }

        public LogBatchResult(ErrorInfo errorInfo)
            : base(errorInfo)
        {
        }

        public int Count { get; private set; }
    }
}
