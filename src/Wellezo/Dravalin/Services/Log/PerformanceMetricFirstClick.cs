/*
 * Load-time metric that adds no fields, identified by the name "first_click".
 */
namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricFirstClick : PerformanceMetricWithLoadTime
	{
		public PerformanceMetricFirstClick()
		{
		}

		public override string Metric {
			get {
				return "first_click";
			}
		}
	}
}
