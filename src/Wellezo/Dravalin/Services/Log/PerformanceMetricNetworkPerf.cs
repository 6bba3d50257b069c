/*
 * Describes one network request, with connection, device, request and response details all held as
 * strings, and flattens them into a dictionary named "network_perf".
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricNetworkPerf : IPerformanceMetric
	{
		public PerformanceMetricNetworkPerf()
		{
		}

		public string Metric {
			get {
				return "network_perf";
			}
		}

		/// <summary>
		/// Every value here is a string, including times, lengths and status codes, so callers must
		/// format numbers before setting them.
		/// </summary>
		public string ConnTime { get; set; }
		public string ConnType { get; set; }
		public string DeviceModel { get; set; }
		public string DeviceType { get; set; }
		public string ReqContLength { get; set; }
		public string ReqHost { get; set; }
		public string ReqMethod { get; set; }
		public string ReqSendTime { get; set; }
		public string ReqUri { get; set; }
		public string ResCompressed { get; set; }
		public string ResContLength { get; set; }
		public string ResStatus { get; set; }

		public Dictionary<string,object> ToJson()
		{
			// Each call builds a new dictionary with all twelve keys, holding null for any unset
			// property.
			Dictionary<string, object> dict = new Dictionary<string,object>();

			dict.Add("connTime", ConnTime);
			dict.Add("connType", ConnType);
			dict.Add("deviceModel", DeviceModel);
			dict.Add("deviceType", DeviceType);
			dict.Add("reqContLength", ReqContLength);
			dict.Add("reqHost", ReqHost);
			dict.Add("reqMethod", ReqMethod);
			dict.Add("reqSendTime", ReqSendTime);
			dict.Add("reqUri", ReqUri);
			dict.Add("resCompressed", ResCompressed);
			dict.Add("resContLength", ResContLength);
			dict.Add("resStatus", ResStatus);

			return dict;
		}
	}
}
