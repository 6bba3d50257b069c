/*
 * Starts coroutines and gives each one, and each nested child through ChildStarted, the shared
 * adapters, dispatcher and unhandled-exception relay. It tracks which coroutine is inside a step
 * so that Exclusive can find its caller and serialize callers of the same enumerator type.
 */
namespace Wellezo.Core.CustomCoroutines
{
    using Wellezo.Core.Util;
    using System.Collections;
    using System.Collections.Generic;
    using System;

    public class Coroutines : IDisposable
    {
        /// <summary>
        /// Set by OnRunStart and cleared by OnRunEnd, so it names the coroutine whose step is
        /// running right now.
        /// </summary>
        private CustomCoroutine runningCoroutine;
        private readonly IThreadDispatcher threadDispatcher;
        private readonly IEnumerable<ICoroutineAdapter> coroutineAdapters;
        private bool disposed;
        /// <summary>
        /// Maps an enumerator type to the coroutine holding the exclusive slot for that type until
        /// it finishes.
        /// </summary>
        private Dictionary<Type, CustomCoroutine> exclusiveCoroutines = new Dictionary<Type, CustomCoroutine>();

		/// <summary>
		/// Called when an exception is thrown but uncaught. Exceptions are caught with the TryCatch(...) method.
		/// </summary>
		public event EventHandler<UnhandledCoroutineExceptionEventArgs> UnhandledException;

        public Coroutines(IThreadDispatcher threadDispatcher, params ICoroutineAdapter[] coroutineAdapters)
        {
            this.threadDispatcher = threadDispatcher;
            this.coroutineAdapters = coroutineAdapters;
        }

        /// <summary>
        /// Begins coroutine enumeration.
		/// Returns the wrapped custom coroutine that was generated from the enumerator.
        /// </summary>
        /// <param name="coroutine">Coroutine.</param>
        public CustomCoroutine Begin(IEnumerator coroutine)
        {
            CustomCoroutine coroutineInst = CustomCoroutine.Wrap(coroutine);
            OnCoroutineStarted(coroutineInst);
            coroutineInst.Start();
            return coroutineInst;
        }

        /// <summary>
        /// A coroutine that has already started is returned unchanged, without attaching handlers a
        /// second time.
        /// </summary>
        public CustomCoroutine Begin(CustomCoroutine coroutine)
        {
            if (!coroutine.Started)
            {
                OnCoroutineStarted(coroutine);
                coroutine.Start();
            }

            return coroutine;
        }

        private void OnCoroutineStarted(CustomCoroutine coroutine)
        {
            coroutine.CoroutineAdapters = coroutineAdapters;
            coroutine.UnhandledException = UnhandledExceptionHandler;
            coroutine.ThreadDispatcher = threadDispatcher;
            coroutine.OnRunStart += () => {
                runningCoroutine = coroutine;
            };
            coroutine.OnRunEnd += () => {
                runningCoroutine = null;
            };
            // Subscribing this method again means children at any depth are set up the same way
            // before they start.
            coroutine.ChildStarted += OnCoroutineStarted;
        }

        private void UnhandledExceptionHandler(object sender, UnhandledCoroutineExceptionEventArgs e)
        {
            if (UnhandledException != null)
            {
                UnhandledException(sender, e);
            }
        }

        /// <summary>
        /// Meant to be yielded from a coroutine, so runningCoroutine is this enumerator's own
        /// wrapper and its Parent is the caller. Example: two Loader coroutines yield Exclusive();
        /// the second finds Loader in the map, waits for the first to finish, checks again and then
        /// takes the slot.
        /// </summary>
        public IEnumerator Exclusive()
        {
            CustomCoroutine parent = runningCoroutine.Parent;
            Type parentType = parent.WrappedEnum.GetType();

            while (exclusiveCoroutines.ContainsKey(parentType))
            {
                CustomCoroutine waitForCoroutine = exclusiveCoroutines[parentType];
                WaitForNotify notify = new WaitForNotify();

                // A later caller of the same type waits until the holder finishes. It then checks
                // again and takes the slot only once it is free.
                waitForCoroutine.Finally(() => {
                    notify.Notify();
                });

                yield return notify;
            }

            // The slot is freed when the caller finishes, not when this Exclusive enumerator ends.
            exclusiveCoroutines[parentType] = parent;
            parent.Finally(() => {
                exclusiveCoroutines.Remove(parentType);
            });
        }

        public void Dispose()
        {
            // The flag makes a repeated Dispose leave the adapters alone.
            if (disposed)
                return;

            disposed = true;
            foreach (var adapter in coroutineAdapters)
            {
                adapter.Dispose();
            }
        }
    }
}
