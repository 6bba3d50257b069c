/*
 * Adds rolling frame-time, memory, defcon and session strings to the device-info dictionary under
 * the name "last_60_seconds".
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricLast60Seconds : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricLast60Seconds()
		{
		}

		public override string Metric {
			get {
				return "last_60_seconds";
			}
		}

		public string AvgFrameTimeMS { get; set; }
		public string Defcon { get; set; }
		public string MaxFrameTimeMS { get; set; }
		public string MemUsageMB { get; set; }
		public string SessionId { get; set; }

		public override Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = base.ToJson();

			// These keys keep the MS and MB unit suffixes, unlike the plain avgFrameTime of the
			// between-levels metric; each assignment overwrites any same key from the base.
			dict["avgFrameTimeMS"] = AvgFrameTimeMS;
			dict["defcon"] = Defcon;
			dict["maxFrameTimeMS"] = MaxFrameTimeMS;
			dict["memUsageMB"] = MemUsageMB;
			dict["sessionId"] = SessionId;

			return dict;
		}
	}
}
