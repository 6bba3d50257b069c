/*
 * Decides whether to keep a log event, either by drawing a fresh random number on each call or,
 * with sampleByUser, by drawing once from a seed made from the user id's hash and caching that
 * result.
 */
using System;

namespace Wellezo.Core.ZLogger
{
	public class LogSampler
	{
		private readonly double sampleRate;
		private readonly bool sampleByUser;

		private Random rand;
		private bool isUserSampled;
		private object userId;

		public LogSampler(double sampleRate, bool sampleByUser)
		{
			this.sampleRate = sampleRate;
			this.sampleByUser = sampleByUser;
		}

		public bool IsSampled(object userId)
		{
			if(sampleByUser)
			{
				// The != here compares references, so the same value passed as two separate boxed
				// objects re-seeds. The initial null id returns false without drawing.
				if(this.userId != userId)
				{
					this.userId = userId;
					this.rand = new Random(userId.GetHashCode());
					double value = this.rand.NextDouble();
					this.isUserSampled = value <= this.sampleRate;
				}
				return this.isUserSampled;
			}

			if(rand == null)
			{
				rand = new Random();
			}

			// NextDouble lies in [0,1), so a rate of 0.25 keeps about a quarter of calls, and a
			// rate of 1 or more keeps every call.
			return rand.NextDouble() <= this.sampleRate;
		}
	}
}
