using System;
using System.Collections.Generic;

/** @file
 * @brief Our own weak reference map 
 *
 * To pass references to managed objects to native code
 * we need them to be pinned most of the time. Pinning all of them is a pitfall.
 * This helper class allows us to map references to objects with a native handle
 * and allows the native code to fire events on those C# objects.
 */

namespace Wellezo.ZAP.Unity
{
  /** @brief Helper class to maintain a relationship between a native handle and a managed reference
   */
  internal class WeakReferenceMap<AdType> where AdType : class
  {
    /// <summary>
    /// Keys compare by NativeHandle equality, so each native handle maps to at most one wrapper.
    /// </summary>
    private Dictionary<NativeInterface.NativeHandle, WeakReference> dictionary = new Dictionary<NativeInterface.NativeHandle, WeakReference> ();

    public WeakReferenceMap ()
    {
    }
    
    internal void Add (NativeInterface.NativeHandle key, AdType reference)
    {
      // A WeakReference lets the managed object be collected while it is still listed; Add throws
      // if the key is already present.
      dictionary.Add (key, new WeakReference (reference));
    }
    
    internal AdType Get (NativeInterface.NativeHandle key)
    {
      WeakReference reference;
      if ( dictionary.TryGetValue (key, out reference) ) {
        // This is null when the target has been collected or is not of type AdType.
        return reference.Target as AdType;
      }
      // A missing key yields null, because AdType is constrained to reference types.
      return default(AdType);
    }
    
    internal void Remove (NativeInterface.NativeHandle key)
    {
      // Removing a key that is absent is a no-op.
      dictionary.Remove (key);
    }

  }
}
