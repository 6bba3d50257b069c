namespace Wellezo.Core.CustomCoroutines
{
    using Wellezo.Core.Util;
    using System.Collections.Generic;
    using System.Collections;
    using System;
    using Wellezo.Core.Tasks;
    using System.Threading.Tasks;

    /// <summary>
    /// A custom coroutine. Wraps a type that implements IEnumerator.
    /// </summary>
    public class CustomCoroutine
    {
        public EventHandler<UnhandledCoroutineExceptionEventArgs> UnhandledException;
		/// <summary>
		/// Called when the coroutine finishes, including when it associated coroutines throw an exception. This is 
		/// the only method guaranteed to receive a callback when coroutines are nested.
		/// </summary>
        public event Action<Exception> FinishCallback;
        /// <summary>
        /// Called when MoveNext() starts
        /// </summary>
        public event Action OnRunStart;
        /// <summary>
        /// Called when MoveNext() ends
        /// </summary>
        public event Action OnRunEnd;
        public event Action<CustomCoroutine> ChildStarted;

        /// <summary>
        /// A static registry shared by all Coroutines instances, so Wrap returns the same wrapper
        /// for one enumerator. Entries are removed in Stop.
        /// </summary>
        private static Dictionary<IEnumerator, CustomCoroutine> createdEnumerators = new Dictionary<IEnumerator, CustomCoroutine>();

        private object current;

        public IEnumerable<ICoroutineAdapter> CoroutineAdapters { get; set; }
        public IThreadDispatcher ThreadDispatcher { get; set; }

        private float startTime;
        private CoroutineStack stack;

        private ITimer timeoutTimer;
        private float timeout;
        public float Timeout
        {
            get { return timeout; }
            set
            {
                timeout = value;
                // While not started this only stores the value, and Start creates the timer.
                if (timeout != 0 && Started)
                {
                    if (timeoutTimer != null)
                    {
                        timeoutTimer.RestartWithTime(timeout);
                    }
                    else
                    {
                        timeoutTimer = ThreadDispatcher.StartTimer(timeout, () =>
                        {
                            timeoutTimer = null;
                            Stop(new CoroutineTimeoutException(this));
                        });
                    }
                }
                else
                {
                    if (timeoutTimer != null)
                    {
                        timeoutTimer.Cancel();
                    }
                }
            }
        }
        public object Current
        {
            get { return current; }
        }

        public CustomCoroutine Parent { get; private set; }
        public CustomCoroutine Child { get; private set; }
        public IEnumerator WrappedEnum { get; private set; }
        public bool Executed { get; private set; }
        public bool Started { get; private set; }

        public Exception ExceptionThrown { get; private set; }
        private bool Handled { get; set; }
        private bool IsTimeout
        {
            get { return Timeout > 0 && TimeUtil.CurrentTime - startTime > Timeout; }
        }

        private bool willRunParent;

        public CustomCoroutine(IEnumerator wrappedEnum)
        {
            lock (createdEnumerators)
            {
                createdEnumerators[wrappedEnum] = this;
            }
            WrappedEnum = wrappedEnum;
            Executed = false;
            startTime = TimeUtil.CurrentTime;
        }

        public static CustomCoroutine Wrap(IEnumerator thisEnum)
        {
            if (thisEnum is CustomCoroutine)
            {
                return thisEnum as CustomCoroutine;
            }

            lock (createdEnumerators)
            {
                if (!createdEnumerators.TryGetValue(thisEnum, out CustomCoroutine coroutine))
                {
                    coroutine = new CustomCoroutine(thisEnum);
                    createdEnumerators[thisEnum] = coroutine;
                }

                return coroutine;
            }
        }

        public void Start()
        {
            if (Started)
                return;
            
            Started = true;

            if (Timeout != 0)
            {
                timeoutTimer = ThreadDispatcher.StartTimer(Timeout, () =>
                {
                    timeoutTimer = null;
                    Stop(new CoroutineTimeoutException(this));
                });
            }

            // Dispatch the iteration of coroutines in case the calling happens on a separate thread.
            ThreadDispatcher.Invoke(() => MoveNext());
        }

        public bool MoveNext()
        {
            try
            {
				bool continueNext;
				bool doNext;
				// Loop until we have a valid value at the end of this stack or are waiting for asynchronous coroutines.
				do
				{
					// Check if coroutine is done execution. This may occur after a termination due to an exception or
					// timeout.
					if (Executed)
					{
						return false;
					}

					continueNext = false;

					if (OnRunStart != null)
					{
						OnRunStart();
					}
					doNext = WrappedEnum.MoveNext();
					if (OnRunEnd != null)
					{
						OnRunEnd();
					}
					current = WrappedEnum.Current;
					if (!doNext)
					{
						Stop(null);
						return false;
					}

					// Unboxing
					if (current is CustomCoroutine)
					{
						// A yielded wrapper is unwrapped so it goes through the same nesting path
						// as a plain enumerator.
						current = (current as CustomCoroutine).WrappedEnum;
					}

					// Nest down
					if (current is IEnumerator)
					{
						CustomCoroutine nestedEnumerator = Wrap(current as IEnumerator);
						current = nestedEnumerator;
						Child = nestedEnumerator;
						nestedEnumerator.Parent = this;

						if (ChildStarted != null)
						{
							ChildStarted(nestedEnumerator);
						}

						// This flag stops the child's Stop from calling this MoveNext again while
						// this method is still on the call stack.
						nestedEnumerator.willRunParent = true;
						nestedEnumerator.Start();
						if (nestedEnumerator.Executed)
						{
							// If we're in this condition, then the nested call ran synchrously. We encapsulate it here
							// so that we can perform an iteration without growing the stack for too many recursive yields.
							//
							// e.g. When you yield at the end of a WaitForSeconds with 0 seconds remaining.
							//      This prevents that wait from showing up as an actual step in MoveNext.
							continueNext = true;
						}

						nestedEnumerator.willRunParent = false;
						// If the child finished synchronously, the loop goes on here. Otherwise
						// the child's Stop resumes this coroutine later.
						continue;
					}

					if (current is Exception)
					{
						// Yielding an exception ends the coroutine as if it had been thrown.
						Stop(current as Exception);
						return false;
					}

					// Tasks are wrappable so that people can use the C# async/await syntax
					if (current is Task)
					{
						WaitForNotify notify = new WaitForNotify();
						(current as Task).Callback(antecedent =>
						{
							// Run the coroutine on the correct, threadsafe dispatcher.
							ThreadDispatcher.Invoke(() =>
							{
								if (antecedent.IsFaulted)
								{
									// The fault's AggregateException is unwrapped, so catch
									// callbacks match the original exception type.
									Stop(antecedent.Exception.InnerException);
								}
								else if (antecedent.IsCanceled)
								{
									Stop(new Exception("Task was canceled"));
								}
								else
								{
									notify.Notify();
								}
							});
						});
						current = notify;
					}

					// Conversion from non-coroutine types to coroutine wait
					if (!(current is ICoroutineWait))
					{
						ICoroutineWait converted = null;

						if (CoroutineAdapters != null)
						{
							foreach (ICoroutineAdapter adapter in CoroutineAdapters)
							{
								converted = adapter.Convert(current);
								if (converted != null)
									break;
							}
						}

						if (converted == null)
						{
							// The adapters are tried in order and the first non-null result wins.
							// With no match this goes to the catch below as a failure.
							throw new Exception("Unexpected object returned from custom coroutine: " + current);
						}

						current = converted;
					}

					// Custom wait processing
					if (current is ICoroutineWait)
					{
						ICoroutineWait wait = current as ICoroutineWait;

						// Unwaited instruction: use notification
						if (!wait.IsDone())
						{
							wait.NotifyWhenDone(() =>
							{
								// Restart coroutine on proper thread
								ThreadDispatcher.Invoke(() => MoveNext());
							}, ThreadDispatcher);
						}
						else
						{
							// Already done immediately, loop again
							continueNext = true;
						}
					}

					// Continue the loop if we had a synchronous wait instruction
				} while (continueNext);

                // Reached only after a wait that is still pending, so it is always true here.
                return doNext;
            }
            catch (Exception e)
            {
                Stop(e);
                return false;
            }
        }



        /// <summary>
        /// Sets a callback to be called when coroutine throws an exception that can be cast to type E. This is not
        /// reliable on error if you nest coroutines, it is suggested you use the graph version of this callback to be
        /// safe.
        /// </summary>
        /// <returns>The catch.</returns>
        /// <param name="catchCallback">Catch callback.</param>
        /// <typeparam name="E">The 1st type parameter.</typeparam>
        public CustomCoroutine TryCatch<E>(Action<E> catchCallback) where E : Exception
        {
            return TryCatch<E>((E e, CoroutineStack stack) =>
            {
				catchCallback(e);
            });
        }

		/// <summary>
		/// Sets a callback to be called when coroutine throws an exception that can be cast to type E. This also gives
		/// the trace of the coroutine down to where the exception was thrown.
		/// </summary>
		/// <returns>The catch.</returns>
		/// <param name="catchCallback">Catch callback which gives a stack trace of where the error was thrown.</param>
		/// <typeparam name="E">The 1st type parameter.</typeparam>
		public CustomCoroutine TryCatch<E>(Action<E, CoroutineStack> catchCallback) where E : Exception
        {
            OnFinished((Exception error) =>
            {
                // Only the first matching TryCatch handles an error. Handled is not reset, so
                // later errors on this instance are not caught again.
                if (error is E && !Handled)
                {
					catchCallback(error as E, stack);
                    Handled = true;
                }
            });
            return this;
        }

		/// <summary>
		/// Finally the specified coroutine and callback. Always called whether an exception was thrown or not.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public CustomCoroutine Finally(Action callback)
        {
            OnFinished((Exception error) => { callback(); });
            return this;
        }

		/// <summary>
		/// Triggered then the coroutine is complete. A null exception indicates that the coroutine executed
		/// successfully.
		/// </summary>
		/// <returns>The finished.</returns>
		/// <param name="callback">Callback.</param>
		public CustomCoroutine OnFinished(Action<Exception> callback)
        {
            Action<Exception> dispatchedCallback = (Exception exception) => {
                // Callbacks always run on the dispatcher, even when Executed is already true.
                ThreadDispatcher.Invoke(() => callback(exception));
            };

            // Check if the coroutine has already run to completion, in which case we should just call the callback
            // immediately. Otherwise invoke a callback that triggers when the coroutine exits.
            if (Executed)
            {
                dispatchedCallback(ExceptionThrown);
            }
            else
            {
                // If the coroutine finishes between the Executed check and this line, the callback
                // is missed.
                FinishCallback += dispatchedCallback;
            }

            return this;
        }

        public override string ToString()
        {
            return WrappedEnum.GetType().FullName;
        }

        /// <summary>
        /// Ends the coroutine just once. Every step runs on the dispatcher, and later calls do
        /// nothing.
        /// </summary>
        public void Stop(Exception exception)
        {
            ThreadDispatcher.Invoke(() => {
                if (Executed)
                    return;

                if (timeoutTimer != null)
                {
                    timeoutTimer.Cancel();
                    timeoutTimer = null;
                }

                if (Current is ICoroutineWait)
                {
                    (Current as ICoroutineWait).Cancel();
                }

                Executed = true;
                ExceptionThrown = exception;

                // Stop all children coroutines.
                {
                    CustomCoroutine child = Child;
                    while (child != null && !child.Executed)
                    {
                        // Children get null, so they do not report the parent's error a second
                        // time.
                        child.Stop(null);
                        child = child.Child;
                    }
                }

                // We stop processing prior to calling callback in order to keep the callback stack as small as
                // possible. This prevents exceptions from appearing to be thrown higher up in the stack when in
                // reality the end of the stack has already been executed and was synchronously run within the
                // exception callbacks.
                stack = new CoroutineStack(this);
                try
                {
                    if (FinishCallback != null)
                    {
                        FinishCallback(exception);
                    }
                }
                catch (Exception e)
                {
                    // A throwing callback replaces the original error and is treated as not
                    // handled, so it bubbles up in its place.
                    exception = e;
                    ExceptionThrown = e;
                    Handled = false;
                }

                lock (createdEnumerators)
                {
                    // Freeing the entry lets the same enumerator be wrapped again as a new
                    // coroutine.
                    createdEnumerators.Remove(WrappedEnum);
                }
                
                // Queued behind the finish callbacks, which the dispatcher runs first, so a TryCatch
                // has set Handled by the time this looks at it.
                ThreadDispatcher.Invoke(() => {
                    // The callback didn't handle the exception, so bubble it up the stack so it is eventually
                    // caught by a callback.
                    if (exception != null && !Handled)
                    {
                        if (Parent != null)
                        {
                            // The parent's own TryCatch and finish callbacks then see this exception.
                            Parent.Stop(exception);
                        }
						else if (UnhandledException != null)
                        {
                            UnhandledException(this, new UnhandledCoroutineExceptionEventArgs(exception, stack));
                        }
                    }
                    else if (willRunParent == false)
                    {
						// With a successful finish move up to the parent's parent (when there are multiple levels of
						// nesting).
                        CustomCoroutine parent = Parent;
                        // Skips ancestors that have already finished, so the first live one resumes.
                        while (parent != null && parent.Executed)
                        {
                            parent = parent.Parent;
                        }

                        if (parent != null)
                        {
                            parent.MoveNext();
                        }
                    }
                });
            });
        }
    }
}
