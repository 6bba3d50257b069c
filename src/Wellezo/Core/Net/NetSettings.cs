namespace Wellezo.Core.Net
{
	/// <summary>
	/// Tuning of the online status checks.
	/// </summary>
	public class NetSettings
	{
		/// <summary>
		/// A request counts as lagging once it has run for this fraction of its timeout; checks
		/// are repeated every periodicCheckDelay seconds.
		/// </summary>
		public NetSettings(float lagSignalThresholdFraction = 0.5f, float periodicCheckDelay = 5f)
		{
			LagSignalThresholdFraction = lagSignalThresholdFraction;
			PeriodicCheckDelay = periodicCheckDelay;
		}

		public float LagSignalThresholdFraction { get; private set; }
		public float PeriodicCheckDelay { get; private set; }
	}
}
