/*
 * Device-info metric named "stutter_last_60_seconds" that adds the session id and stutter rate to
 * the inherited dictionary.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricStutterLast60Seconds : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricStutterLast60Seconds()
		{
		}

		public override string Metric {
			get {
				return "stutter_last_60_seconds";
			}
		}

		public string SessionId { get; set; }
		public string StutterRate { get; set; }

		public override Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = base.ToJson();
			// Indexer assignment overwrites any same key that the base set.
			dict["sessionId"] = SessionId;
			dict["stutterRate"] = StutterRate;

			return dict;
		}
	}
}
