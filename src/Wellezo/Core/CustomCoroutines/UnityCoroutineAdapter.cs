using UnityEngine;

#if UNITY
namespace Wellezo.Core.CustomCoroutines
{
    /// <summary>
    /// Lets custom coroutines yield the engine's own waits: null (the next frame) and any
    /// YieldInstruction, such as WaitForSeconds or WaitForEndOfFrame. Each is run as an engine
    /// coroutine on one hidden YieldRunner, made on first use and destroyed on Dispose.
    /// </summary>
    public class UnityCoroutineAdapter : ICoroutineAdapter
    {
        private YieldRunner runner;

        public ICoroutineWait Convert(object obj)
        {
            if (obj != null && !(obj is YieldInstruction))
            {
                return null;
            }

            if (runner == null)
            {
                GameObject host = new GameObject("YieldRunner");
                Object.DontDestroyOnLoad(host);
                runner = host.AddComponent<YieldRunner>();
            }

            return new YieldInstructionWrapper(obj, runner);
        }

        public void Dispose()
        {
            if (runner != null)
            {
                runner.Kill();
                runner = null;
            }
        }
    }
}
#endif
