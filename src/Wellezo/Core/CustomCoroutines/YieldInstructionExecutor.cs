using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Wellezo.Core.Util;

#if UNITY
namespace Wellezo.Core.CustomCoroutines
{
    public class YieldInstructionWrapper : ICoroutineWait
    {
        private YieldRunner runner;
        private IEnumerator unityCoroutine;
        private volatile bool done;
        private Action callback;

        public static event Action<IEnumerator> CoroutineStarted;
        public static event Action<IEnumerator> CoroutineEnded;

        public YieldInstructionWrapper(object yi, YieldRunner runner)
        {
            this.runner = runner;
            done = false;
            unityCoroutine = runner.RunYieldInstruction(
                yi, () => {
                    done = true;
                    if (CoroutineEnded != null)
                    {
                        CoroutineEnded(unityCoroutine);
                    }
                    if (callback != null)
                    {
                        callback();
                    }
                }
            );

            if (CoroutineStarted != null)
            {
                CoroutineStarted(unityCoroutine);
            }
            runner.StartCoroutine(unityCoroutine);
        }

        public bool IsDone()
        {
            return done;
        }

        public void Cancel()
        {
            if (runner != null)
            {
                runner.StopCoroutine(unityCoroutine);
            }
        }

        public void NotifyWhenDone(Action callback, IThreadDispatcher threadDispatcher)
        {
            this.callback = callback;
        }

        public void FinishNow()
        {
            Cancel();
            done = true;

            if (callback != null)
            {
                callback();
            }
        }
    }

    public class YieldRunner : MonoBehaviour
    {
        public IEnumerator RunYieldInstruction(object yi, Action callback)
        {
            yield return yi;
            callback();
        }

        public void Kill()
        {
            Invoke("SafeKill", 0);
        }

        private void SafeKill()
        {
            Destroy(gameObject);
        }
    }
}
#endif
