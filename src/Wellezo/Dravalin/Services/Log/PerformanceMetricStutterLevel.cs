/*
 * Device-info metric named "stutter_level" that adds the level id, session id and stutter rate to
 * the inherited dictionary.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricStutterLevel : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricStutterLevel()
		{
		}

		public override string Metric {
			get {
				return "stutter_level";
			}
		}

		public string LevelId { get; set; }
		public string SessionId { get; set; }
		public string StutterRate { get; set; }

		public override Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = base.ToJson();

			// These are written after the base call, so their values win over any same key the
			// base set.
			dict["levelId"] = LevelId;
			dict["sessionId"] = SessionId;
			dict["stutterRate"] = StutterRate;

			return dict;
		}
	}
}
