/*
 * Event data carrying one LogBatchResult, set once in the constructor and read-only from outside.
 */
using System;

namespace Wellezo.Dravalin.Services.Log
{
	public class QueuedLogResultEventArgs : EventArgs
	{
		public QueuedLogResultEventArgs(LogBatchResult result)
		{
			this.Result = result;
		}

		public LogBatchResult Result { get; private set; }
	}
}
