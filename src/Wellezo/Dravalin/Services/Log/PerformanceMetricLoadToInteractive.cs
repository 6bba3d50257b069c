/*
 * Load-time metric with no fields of its own, named "load_to_interactive".
 */
namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricLoadToInteractive : PerformanceMetricWithLoadTime
	{
		public PerformanceMetricLoadToInteractive()
		{
		}
		
		public override string Metric {
			get {
				return "load_to_interactive";
			}
		}
	}
}
