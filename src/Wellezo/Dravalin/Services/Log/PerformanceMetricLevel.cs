/*
 * Load-time metric for a level: ToJson extends the inherited dictionary with levelId and sequence,
 * and the metric name is "level".
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricLevel : PerformanceMetricWithLoadTime
	{
		public PerformanceMetricLevel()
		{
		}

		public override string Metric {
			get {
				return "level";
			}
		}

		public string LevelId { get; set; }
		public string Sequence { get; set; }

		public override Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = base.ToJson();

			// Assignment overwrites rather than throws if the base already wrote these keys.
			dict["levelId"] = LevelId;
			dict["sequence"] = Sequence;

			return dict;
		}
	}
}
