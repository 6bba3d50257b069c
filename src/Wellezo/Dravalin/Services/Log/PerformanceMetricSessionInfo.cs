/*
 * Reports the network connection and resume type as a two-entry dictionary named "session_info";
 * unset values appear as null entries.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricSessionInfo : IPerformanceMetric
	{
		public PerformanceMetricSessionInfo()
		{
		}

		public string Metric {
			get {
				return "session_info";
			}
		}

		public string NetworkConnection { get; set; }
		public string ResumeType { get; set; }

		public Dictionary<string,object> ToJson()
		{
			Dictionary<string, object> dict = new Dictionary<string,object>();

			dict.Add("networkConnection", NetworkConnection);
			dict.Add("resumeType", ResumeType);

			return dict;
		}
	}
}
