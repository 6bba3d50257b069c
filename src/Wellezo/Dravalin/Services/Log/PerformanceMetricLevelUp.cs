/*
 * Records a level-up as one levelId entry named "level_up", building its own dictionary with no
 * device or load-time fields.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricLevelUp : IPerformanceMetric
	{
		public PerformanceMetricLevelUp()
		{
		}

		public string Metric {
			get {
				return "level_up";
			}
		}

		public string LevelId { get; set; }

		public Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = new Dictionary<string,object>();

			dict.Add("levelId", LevelId);

			return dict;
		}
	}
}
