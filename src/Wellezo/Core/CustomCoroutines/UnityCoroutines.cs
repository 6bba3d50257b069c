using System.Collections;

using UnityEngine;

#if UNITY
namespace Wellezo.Core.CustomCoroutines
{
    public static class UnityCoroutines
    {
        public static ICoroutineAdapter CreateAdapter()
        {
            return new UnityCoroutineAdapter();
        }

        /// <summary>
        /// Converts an IEnumerator into a form that can be passed to Unity's StartCoroutine.
        /// The coroutine is started if it has not been started yet, and the returned
        /// enumerator waits at the end of each frame until it has executed.
        ///
        /// For example:
        /// StartCoroutine(coroutines.ToUnity(rawCoroutine));
        /// </summary>
        /// <param name="coroutines">The Coroutines object to use when running the coroutine.</param>
        /// <param name="rawCoroutine">The coroutine to run.</param>
        /// <returns>An enumerable usable with Unity's StartCoroutine.</returns>
        public static IEnumerator ToUnity(this Coroutines coroutines, IEnumerator rawCoroutine)
        {
            CustomCoroutine coroutine = CustomCoroutine.Wrap(rawCoroutine);
            
            if (!coroutine.Started)
            {
                coroutines.Begin(coroutine);
            }

            while(!coroutine.Executed)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
#endif
