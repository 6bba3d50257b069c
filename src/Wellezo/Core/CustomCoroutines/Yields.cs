using System;
using Wellezo.Core.Util;

namespace Wellezo.Core.CustomCoroutines
{
    /// <summary>
    /// Custom yield objects (call them instructions instead, since it's a misnomer) for use
    /// inside iterators constructed with CoroutineIterator.
    /// </summary>
    public class WaitForNotify : ICoroutineWait
    {
        /// <summary>
        /// Set once and never cleared, so a WaitForNotify resumes its coroutine at most once per
        /// instance; a new wait needs a new object.
        /// </summary>
        private bool notified;
        event Action callback;

        public WaitForNotify() { }

        public bool IsDone()
        {
            return notified;
        }

        public void Cancel()
        {
        }

        public void NotifyWhenDone(Action callback, IThreadDispatcher threadDispatcher)
        {
            // Callbacks accumulate with +=, so every registration fires on Notify; the dispatcher
            // argument is ignored and the callback runs on whichever thread calls Notify.
            this.callback += callback;
        }

        /// <summary>
        /// We call this to let the CoroutineIterator know that we should resume coroutine execution.
        /// </summary>
        public void Notify()
        {
            // The flag is set before callbacks run, so a callback that polls IsDone already sees
            // true.
            notified = true;
            if (callback != null)
            {
                callback ();
            }
        }
    }

    public class Wait : ICoroutineWait
    {
        ITimer timer;
        float timeInSeconds;
        bool done;

        public Wait(float timeInSeconds)
        {
            this.timeInSeconds = timeInSeconds;
        }

        public bool IsDone()
        {
            return done;
        }

        public void Cancel()
        {
            if (timer != null)
            {
                timer.Cancel();
            }
        }

        public void NotifyWhenDone(Action callback, IThreadDispatcher threadDispatcher)
        {
            // The timer only starts here, not in the constructor, so the delay counts from
            // registration; calling this twice starts a second timer and loses the handle to the
            // first.
            timer = threadDispatcher.StartTimer(
                timeInSeconds, () => { done = true; timer = null; callback(); }
            );
        }
    }
}
