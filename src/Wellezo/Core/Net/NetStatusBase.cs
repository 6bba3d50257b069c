/*
 * Tracks whether the network is reachable and turns changes into events, leaving the probe itself
 * to subclasses through ActiveCheck. The periodic loop calls ActiveCheck, waits, and repeats while
 * its flag stays set. Checks and the NotifyRequest methods report through the IsOnline setter,
 * which passes results on to listeners. The Wait and callback helpers turn those events into
 * tasks.
 */
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Wellezo.Core.Net
{
	public abstract class NetStatusBase : IDisposable, INetStatus
	{
		protected readonly NetSettings settings;
		protected bool disposed;

		private bool online;
		/// <summary>
		/// Set by the first IsOnline assignment and never cleared, so the FirstCheckPerformed event
		/// fires only on that first transition.
		/// </summary>
		private bool firstCheckPerformed;
		private float lagTime;
		private bool checkingRequest = false;
		private bool lagging;
		private bool periodicCheckRunning;

		public event EventHandler WentOnline;
		public event EventHandler WentOffline;
		public event EventHandler StatusChanged;
		public event EventHandler FirstCheckPerformed;
		public event EventHandler ConnectionUpdated;

		public NetStatusBase(NetSettings settings)
		{
			this.settings = settings;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !disposed)
			{
				StopPeriodicCheck();
			}

			disposed = true;
		}

		public virtual void StartPeriodicCheck()
		{
			if (!periodicCheckRunning)
			{
				periodicCheckRunning = true;
				PeriodicCheck();
			}
		}

		public virtual void StopPeriodicCheck()
		{
			periodicCheckRunning = false;
		}

		public virtual bool IsOnline
		{
			get { return online; }
			// Every assignment raises ConnectionUpdated, even when the value is unchanged, while
			// WentOnline, WentOffline and StatusChanged fire only when the value actually flips.
			set
			{
				var previosly = online;
				online = value;

				var previouslyChecked = firstCheckPerformed;
				firstCheckPerformed = true;

				// make sure listeners get an update.
				if (ConnectionUpdated != null) ConnectionUpdated(this, EventArgs.Empty);
				if (!previouslyChecked && FirstCheckPerformed != null) FirstCheckPerformed(this, EventArgs.Empty);

				// Went offline
				if (previosly && !online)
				{
					if (WentOffline != null) WentOffline(this, EventArgs.Empty);
					if (StatusChanged != null) StatusChanged(this, EventArgs.Empty);
				}
				// Went online
				else if (!previosly && online)
				{
					if (WentOnline != null) WentOnline(this, EventArgs.Empty);
					if (StatusChanged != null) StatusChanged(this, EventArgs.Empty);
				}
			}
		}

		public virtual bool IsLagging
		{
			get
			{
				// Evaluates as (checkingRequest && now >= lagTime) || lagging. It is true while a
				// request is outstanding past its threshold, or when the last success arrived
				// after that threshold.
				return checkingRequest && TimeUtil.CurrentTime >= lagTime || lagging;
			}
		}

		public Task WaitUntilOnline()
		{
			var src = new TaskCompletionSource<bool>();
			if (IsOnline)
			{
				src.SetResult(true);
			}
			else
			{
				EventHandler listener = null;
				// The handler unsubscribes itself before completing the task, so it runs at most
				// once.
				listener = (sender, args) =>
				{
					WentOnline -= listener;
					src.SetResult(true);
				};

				WentOnline += listener;
			}

			return src.Task;
		}

		public Task RunWhenOnline(Action<bool> action, float timeout = 0f)
		{
			return WaitUntilOnline().CallbackWithTimeout((task, timedOut) =>
			{
				action(!timedOut);
			}, timeout);
		}

		public Task WaitForFirstCheck()
		{
			var src = new TaskCompletionSource<bool>();
			if (firstCheckPerformed)
			{
				src.SetResult(true);
			}
			else
			{
				EventHandler listener = null;
				listener = (sender, args) =>
				{
					FirstCheckPerformed -= listener;
					src.SetResult(true);
				};

				FirstCheckPerformed += listener;
			}

			return src.Task;
		}

		public void AfterFirstCheckPerformed(Action<bool> action)
		{
			if (firstCheckPerformed)
			{
				action(IsOnline);
			}
			else
			{
				WaitForFirstCheck().Callback(task =>
				{
					action(IsOnline);
				});
			}
		}

		public virtual void NotifyRequestStarted(float timeout)
		{
			// Only the first start while no request is pending sets the threshold, and overlapping
			// requests keep it. Example: timeout 10 and LagSignalThresholdFraction 0.5 give
			// lagTime = now + 5.
			if (!checkingRequest)
			{
				lagTime = TimeUtil.CurrentTime + (timeout * settings.LagSignalThresholdFraction);
				checkingRequest = true;
			}
		}

		public virtual void NotifyRequestSuccess()
		{
			IsOnline = true;
			// A success that lands at or after lagTime leaves IsLagging true until the next
			// success or error.
			lagging = TimeUtil.CurrentTime >= lagTime;
			checkingRequest = false;
		}

		public virtual void NotifyRequestError()
		{
			IsOnline = false;
			lagging = false;
			checkingRequest = false;
		}

		private void PeriodicCheck()
		{
			if (!periodicCheckRunning)
			{
				return;
			}

			ActiveCheck().Callback(task =>
			{
				if (periodicCheckRunning)
				{
					// PeriodicCheckDelay is in seconds, so 2.5 becomes a 2500 ms delay. The flag
					// is checked again after ActiveCheck, so a stop during the check ends the
					// loop.
					Task.Delay((int)(settings.PeriodicCheckDelay * 1000)).Callback(task2 =>
					{
						PeriodicCheck();
					});
				}
			});
		}

		protected abstract Task ActiveCheck();
	}
}
