/*
 * Load-time metric with no extra fields, named "lobby".
 */
namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricLobby : PerformanceMetricWithLoadTime
	{
		public PerformanceMetricLobby()
		{
		}
		
		public override string Metric {
			get {
				return "lobby";
			}
		}
	}
}
