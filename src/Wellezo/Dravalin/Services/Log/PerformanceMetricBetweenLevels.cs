/*
 * Extends the device-info metric with frame-time, memory, defcon, level and session strings:
 * ToJson takes the base dictionary and layers these six entries on top, under the name
 * "between_levels".
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricBetweenLevels : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricBetweenLevels()
		{
		}

		public override string Metric {
			get {
				return "between_levels";
			}
		}

		public string AvgFrameTime { get; set; }
		public string Defcon { get; set; }
		public string LevelId { get; set; }
		public string MaxFrameTime { get; set; }
		public string MemUsage { get; set; }
		public string SessionId { get; set; }

		public override Dictionary<string, object> ToJson()
		{
			// The indexer is used rather than Add, so a key the base already wrote is replaced
			// instead of throwing.
			Dictionary<string, object> dict = base.ToJson();

			dict ["avgFrameTime"] = AvgFrameTime;
			dict ["defcon"] = Defcon;
			dict ["levelId"] =LevelId;
			dict ["maxFrameTime"] = MaxFrameTime;
			dict ["memUsage"] = MemUsage;
			dict ["sessionId"] = SessionId;

			return dict;
		}
	}
}
