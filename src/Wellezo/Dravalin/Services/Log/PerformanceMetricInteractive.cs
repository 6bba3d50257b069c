/*
 * Load-time metric that adds no fields, identified by the name "interactive".
 */
namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricInteractive : PerformanceMetricWithLoadTime
	{
		public PerformanceMetricInteractive()
		{
		}
		
		public override string Metric {
			get {
				return "interactive";
			}
		}
	}
}
