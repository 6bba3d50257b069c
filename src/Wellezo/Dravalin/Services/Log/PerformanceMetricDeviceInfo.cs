/*
 * Device-info metric with no extra fields, sent under the name "device_info".
 */
namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricDeviceInfo : PerformanceMetricWithDeviceInfo
	{
		public PerformanceMetricDeviceInfo()
		{
		}
		
		public override string Metric {
			get {
				return "device_info";
			}
		}
	}
}
