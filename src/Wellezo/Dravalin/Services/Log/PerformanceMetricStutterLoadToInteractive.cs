/*
 * Device-info metric named "stutter_load_to_interactive" that appends the session id and stutter
 * rate to the base dictionary.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricStutterLoadToInteractive : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricStutterLoadToInteractive()
		{
		}

		public override string Metric {
			get {
				return "stutter_load_to_interactive";
			}
		}
		public string SessionId { get; set; }
		public string StutterRate { get; set; }

		public override Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = base.ToJson();

			// Assigned after base.ToJson, so any same key from the base is replaced, not
			// duplicated.
			dict["sessionId"] = SessionId;
			dict["stutterRate"] = StutterRate;

			return dict;
		}
	}
}
