/*
 * Subclass of NetStatusBase whose check reads a reachability value from the supplied function
 * instead of sending a request, so each periodic tick stores that value and derives IsOnline from
 * it. Storing a value first updates the base status and its events, then raises at most one
 * reachability-specific event by comparing the old and new values. The monitoring flag mirrors the
 * base loop and decides whether GetLatestOnlineStatus polls or returns the cached status.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Wellezo.Core.Net
{
	public class ReachabilityNetStatus : NetStatusBase
	{
		private readonly Func<UnityEngine.NetworkReachability> internetReachabilityFunc;

		private UnityEngine.NetworkReachability reachability;
		private bool monitoring;

		public ReachabilityNetStatus(Func<UnityEngine.NetworkReachability> internetReachabilityFunc, NetSettings settings) : base(settings)
		{
			this.internetReachabilityFunc = internetReachabilityFunc;
		}

		public event EventHandler LostReachability;
		public event EventHandler GainedCarrierDataNet;
		public event EventHandler GainedLocalAreaNet;

		public UnityEngine.NetworkReachability Reachability
		{
			get { return reachability; }
			private set
			{
				var oldReachability = reachability;
				reachability = value;
				// Any value other than NotReachable counts as online. Assigning here also raises
				// the base status events before the reachability events below.
				IsOnline = reachability != UnityEngine.NetworkReachability.NotReachable;
				FireReachabilityEvent(oldReachability);
			}
		}

		public bool GetLatestOnlineStatus()
		{
			// While the periodic check is running, the cached value is returned; otherwise the
			// function is polled now.
			if (!monitoring)
			{
				IsOnline = internetReachabilityFunc() != UnityEngine.NetworkReachability.NotReachable;
			}

			return IsOnline;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override void StartPeriodicCheck()
		{
			if (monitoring)
			{
				return;
			}

			monitoring = true;
			base.StartPeriodicCheck();
		}

		public override void StopPeriodicCheck()
		{
			if (!monitoring)
			{
				return;
			}

			monitoring = false;
			base.StopPeriodicCheck();
		}

		protected override Task ActiveCheck()
		{
			Reachability = internetReachabilityFunc();
			return Task.FromResult(true);
		}

		private void FireReachabilityEvent(UnityEngine.NetworkReachability oldReachability)
		{
			bool didExistBefore = oldReachability != UnityEngine.NetworkReachability.NotReachable;
			// True when the old value was NotReachable or carrier data, so a move to local area
			// network from either of these raises GainedLocalAreaNet.
			bool wasLan = !didExistBefore || oldReachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork;
			bool wasWifi = !didExistBefore || oldReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;

			if (didExistBefore && Reachability == UnityEngine.NetworkReachability.NotReachable && LostReachability != null)
			{
				LostReachability(this, EventArgs.Empty);
				return;
			}

			if (wasLan && Reachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork && GainedLocalAreaNet != null)
			{
				GainedLocalAreaNet(this, EventArgs.Empty);
				return;
			}

			if (wasWifi && Reachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork && GainedCarrierDataNet != null)
			{
				GainedCarrierDataNet(this, EventArgs.Empty);
				return;
			}
		}
	}
}
