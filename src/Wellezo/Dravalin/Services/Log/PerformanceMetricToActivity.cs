/*
 * Adds frame-time, memory, defcon, game action and session strings to the device-info dictionary
 * under the name "to_activity".
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricToActivity : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricToActivity()
		{
		}

		public override string Metric {
			get {
				return "to_activity";
			}
		}

		public string AvgFrameTime { get; set; }
		public string Defcon { get; set; }
		public string GameActionId { get; set; }
		public string MaxFrameTime { get; set; }
		public string MemUsage { get; set; }
		public string SessionId { get; set; }

		public override Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = base.ToJson();

			// Uses the same keys as the between-levels metric, except that gameActionId appears
			// where that metric has levelId; each assignment overwrites any base entry.
			dict["avgFrameTime"] = AvgFrameTime;
			dict["defcon"] = Defcon;
			dict["gameActionId"] = GameActionId;
			dict["maxFrameTime"] = MaxFrameTime;
			dict["memUsage"] = MemUsage;
			dict["sessionId"] = SessionId;

			return dict;
		}
	}
}
