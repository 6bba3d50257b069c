/*
 * Carries the app's build identity as four string properties and turns them into a dictionary
 * under camel-case keys, with the fixed metric name "app_info"; unset properties stay null and are
 * stored as null values.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricAppInfo : IPerformanceMetric
	{
		public PerformanceMetricAppInfo()
		{
		}

		public string Metric {
			get {
				return "app_info";
			}
		}

		public string AppBuildNumber { get; set; }
		public string AppVersion { get; set; }
		public string BuildId { get; set; }
		public string GameSKU { get; set; }

		public Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = new Dictionary<string,object>();

			dict.Add("appBuildNumber", AppBuildNumber);
			dict.Add("appVersion", AppVersion);
			dict.Add("buildId", BuildId);
			dict.Add("gameSKU", GameSKU);

			return dict;
		}
	}
}
