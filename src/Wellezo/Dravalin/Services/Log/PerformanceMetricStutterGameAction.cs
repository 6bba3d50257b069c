/*
 * Adds a game action id, a session id and a stutter rate to the device-info dictionary, naming the
 * metric "stutter_game_action".
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricStutterGameAction : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricStutterGameAction()
		{
		}

		public override string Metric {
			get {
				return "stutter_game_action";
			}
		}

		public string GameActionId { get; set; }
		public string SessionId { get; set; }
		public string StutterRate { get; set; }

		public override Dictionary<string,object> ToJson()
		{
			// Starting from the base dictionary brings the device fields along; the indexer then
			// replaces any same key.
			Dictionary<string, object> dict = base.ToJson();

			dict["gameActionId"] = GameActionId;
			dict["sessionId"] = SessionId;
			dict["stutterRate"] = StutterRate;

			return dict;
		}
	}
}
