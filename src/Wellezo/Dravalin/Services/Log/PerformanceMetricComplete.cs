/*
 * Load-time metric with no fields of its own, reported as "complete".
 */
namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricComplete : PerformanceMetricWithLoadTime
	{
		public PerformanceMetricComplete()
		{
		}
		
		public override string Metric {
			get {
				return "complete";
			}
		}
	}
}
