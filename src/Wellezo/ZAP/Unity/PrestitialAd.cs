/** @file */
using System;

namespace Wellezo.ZAP.Unity
{
  /**  @brief C# bridge to the Objective-C library Wellezo::PrestitialAd
   */
  public class PrestitialAd : IDisposable {
    /// <summary>
    /// Holds the native instance this object drives; every native call below passes it, and it is
    /// the key under which this object is registered in ExistingPrestitials.
    /// </summary>
    private NativeInterface.NativeHandle Handle; // pointer to the instance of the Objective-C class
    private bool disposed;
	
    /// <summary>
    /// Weak map from native handle to wrapper, so native event messages can find their PrestitialAd
    /// without keeping it alive.
    /// </summary>
    private static  WeakReferenceMap<PrestitialAd> ExistingPrestitials = new WeakReferenceMap<PrestitialAd> ();

    /** @brief Constructor
     *  @param slotName   The slot name to use when making a targeting request 
     */
    public PrestitialAd (string slotName)
    {
      Handle = NativeInterface.CreatePrestitialAd(slotName);
      // Registering right after creation lets events raised by the native ad reach this object;
      // Dispose removes the entry again.
      ExistingPrestitials.Add(Handle, this);
    }
    
    // MARK: - Ad events

    public event EventHandler AdLoaded;
    public event EventHandler AdDisplayed;
    public event EventHandler AdClicked;
    public event EventHandler AdDismissed;
    public event EventHandler AdSkipped;
    public event EventHandler AdFailedToDisplay;
    public event EventHandler AdFailedToLoad;

    /// <summary>
    /// The finalizer only logs and never frees the native ad or the map entry, so callers must call
    /// Dispose themselves.
    /// </summary>
    ~PrestitialAd ()
    {
      Logger.LogWarning ("Dispose() has not been called.  This PrestitialAd object is leaking.");
    }

    public void Dispose ()
    {
      Dispose (true);
      // Once disposed explicitly, the warning-only finalizer has nothing left to report, so it is
      // skipped.
      GC.SuppressFinalize (this);
    }

    // MARK: - Public API

    /** @brief Precaches an ad creative and stages it for immediate presentation by calling Show()
     *
     *  This function *must* be called in order to have an ad staged; this
     *  is intended to facilitate preloading of an ad in users that are at the point in the game
     *  where they'll see this ad, eg on a loading screen or between rounds in a game where
     *  you want to show an ad every 3 levels.
     */
    public void Precache()
    {
        NativeInterface.PrecachePrestitialAd(Handle);
    }

    /** @brief Returns true if a prestitial ad is currently available to display
    */
    public bool Available {
      get {
        return NativeInterface.PrestitialAdIsAvailable (Handle);
      }
    }

    /// Shows a prestitial ad if one is available
    public void Show ()
    {
        NativeInterface.ShowPrestitialAdIfAvailable (Handle);
    }

    // MARK: - Private implementation

    private void Dispose (bool disposing)
    {
      // Repeat calls return early, so the native ad is destroyed only once.
      if (disposed) {
        return;
      }

      NativeInterface.DestroyPrestitialAd (Handle);
      ExistingPrestitials.Remove (Handle);

      disposed = true;
    }

    /// <summary>
    /// The values start at 0 and follow this order; the native messages name events by these
    /// numbers, so reordering or inserting entries changes which event fires.
    /// </summary>
    internal enum NativeMessageType
    {
      AdLoaded = 0,
      AdDisplayed,
      AdClicked,
      AdDismissed,
      AdSkipped,
      AdFailedToDisplay,
      AdFailedToLoad,
    };

    /// <summary>
    /// The message holds only the native handle. Messages for an ad that was disposed or collected
    /// find no entry and are dropped silently.
    /// </summary>
    internal static void RaiseEventForNativeMessage (string message, NativeMessageType type)
    {
      NativeInterface.NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage (message);
      PrestitialAd ad = ExistingPrestitials.Get (handle);
      if (ad != null) {
        switch (type) {
          case PrestitialAd.NativeMessageType.AdLoaded:
            // A null check is needed because invoking an event with no subscribers would throw.
            if (ad.AdLoaded != null)
              ad.AdLoaded (ad, EventArgs.Empty);
            break;
          case PrestitialAd.NativeMessageType.AdDisplayed:
            if (ad.AdDisplayed != null)
              ad.AdDisplayed (ad, EventArgs.Empty);
            break;
          case PrestitialAd.NativeMessageType.AdClicked:
            if (ad.AdClicked != null)
              ad.AdClicked (ad, EventArgs.Empty);
            break;
          case PrestitialAd.NativeMessageType.AdDismissed:
            if (ad.AdDismissed != null)
              ad.AdDismissed (ad, EventArgs.Empty);
            break;
          case PrestitialAd.NativeMessageType.AdSkipped:
            if (ad.AdSkipped != null)
              ad.AdSkipped (ad, EventArgs.Empty);
            break;
          case PrestitialAd.NativeMessageType.AdFailedToDisplay:
            if (ad.AdFailedToDisplay != null)
              ad.AdFailedToDisplay (ad, EventArgs.Empty);
            break;
          case PrestitialAd.NativeMessageType.AdFailedToLoad:
            if (ad.AdFailedToLoad != null)
              ad.AdFailedToLoad (ad, EventArgs.Empty);
            break;
        }
      }
    }
  }
}
