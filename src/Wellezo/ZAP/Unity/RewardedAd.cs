/** @file
 *  @brief    C# bridge to the Objective-C library Wellezo::RewardedAd
 */

namespace Wellezo.ZAP.Unity
{
  /**  @brief C# bridge to the Objective-C library Wellezo::RewardedAd
   */
  public class RewardedAd : System.IDisposable {
    /// <summary>
    /// Weak map from native handle to wrapper, so native callbacks can reach this ad without
    /// keeping it alive.
    /// </summary>
    private static WeakReferenceMap<global::Wellezo.ZAP.Unity.RewardedAd> ExistingRewardeds = new WeakReferenceMap<global::Wellezo.ZAP.Unity.RewardedAd>();
    private global::Wellezo.ZAP.Unity.NativeInterface.NativeHandle Handle; // pointer to the instance of the Objective-C class
    private bool disposed;

    /** @brief Constructor
     *  @param slotName   The slot name to use when making a targeting request 
     */
    public RewardedAd (string slotName)
    {
      this.Handle = global::Wellezo.ZAP.Unity.NativeInterface.CreateRewardedAd(slotName);
      RewardedAd.ExistingRewardeds.Add(this.Handle, this);
    }
    
    // MARK: - Ad Events
    public event global::System.EventHandler AdLoaded;
    public event global::System.EventHandler AdDisplayed;
    public event global::System.EventHandler AdClicked;

    /** @brief DO NOT USE ADDISMISSED, USE ADDISMISSEDWITHRESULT !
        @deprecated Will be removed in a future version of ZAP
    */
    [System.Obsolete ("AdDismissed is deprecated, please update your code from listening to rewardedAd.AdDismissed to rewardedAd.AdDismissedWithResult and change your delegate signature from void HandleAdDismissed (object sender, System.EventArgs e) to void HandleAdDismissed (object sender, bool didReceiveCredit)", true)]
    public event global::System.EventHandler AdDismissed;

    /// <summary>
    /// The flag is true only when the native dismissal message carries "1" after the colon.
    /// </summary>
    public delegate void HandlerAdDismissedWithResult (object sender, bool didReceiveCredit);
    public event HandlerAdDismissedWithResult AdDismissedWithResult;

    public event System.EventHandler AdFailedToDisplay;
    public event System.EventHandler AdFailedToLoad;

    /// <summary>
    /// This finalizer only warns; the native ad and its map entry are released only by Dispose.
    /// </summary>
    ~RewardedAd ()
    {
      Logger.LogWarning ("Dispose() has not been called.  This RewardedAd object is leaking.");
    }

    public void Dispose ()
    {
      this.Dispose (true);
      global::System.GC.SuppressFinalize (this);
    }

    // MARK: - Public API

    /** @brief Precaches an ad creative
     */
    public void Precache()
    {
      NativeInterface.PrecacheRewardedAd(this.Handle);
    }

    /// Shows a rewarded ad if one is available
    public void Show ()
    {
      NativeInterface.ShowRewardedAd(this.Handle);
    }

    /// Returns true if a rewarded ad is currently available to display
    public bool Available {
      get {
        return global::Wellezo.ZAP.Unity.NativeInterface.RewardedAdIsAvailable(this.Handle);
      }
    }
      
    /// Returns the reward of the current ad, or null if the ad is not ready for display or has no reward
    public Reward Reward {
      get { 
        // A zero handle from the native side means no ad is ready or the ad carries no reward.
        NativeInterface.NativeHandle reward = global::Wellezo.ZAP.Unity.NativeInterface.RewardedAdReward(this.Handle);
        if (reward == Wellezo.ZAP.Unity.NativeInterface.NativeHandle.Zero) {
          return null;
        }

        // The same native reward maps to the same Reward object while it lives, so disposing one
        // copy affects every holder.
        return Reward.FindOrCreateReward(reward);
      }
    }

    /// Returns the url to an image that represents the reward
    public string OfferImageUrl {
      get {
        return global::Wellezo.ZAP.Unity.NativeInterface.RewardedAdOfferImageUrl(this.Handle);
      }
    }

    /// Tells ZAP the user has seen the reward
    public void DidOfferAd ()
    {
      NativeInterface.DidOfferRewardedAd(this.Handle);
    }

    /// Tells ZAP the user has not seen the reward and cancelled the offer before watching the ad
    public void DidNotOfferAd ()
    {
      NativeInterface.DidNotOfferRewardedAd(this.Handle);
    }

    // MARK: - Private implementation

    private void Dispose (bool disposing)
    {
      // This guard makes Dispose idempotent, so the native destroy runs at most once.
      if (this.disposed) {
        return;
      }

      NativeInterface.DestroyRewardedAd(this.Handle);
      RewardedAd.ExistingRewardeds.Remove(this.Handle);

      this.disposed = true;
    }

    /// <summary>
    /// The values start at 0 and follow this order. There is no AdSkipped value, so the numbers
    /// differ from PrestitialAd's enum after AdDismissed.
    /// </summary>
    internal enum NativeMessageType
    {
      AdLoaded = 0,
      AdDisplayed,
      AdClicked,
      AdDismissed,
      AdFailedToDisplay,
      AdFailedToLoad
    };

    internal static void RaiseEventForNativeMessage(string message, NativeMessageType type)
    {
      // The message has the form "handle:flag". Only AdDismissed reads the part after the colon;
      // without a colon, split[1] throws IndexOutOfRangeException.
      string[] split = message.Split (':');
      NativeInterface.NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage (split[0]);
      RewardedAd ad = ExistingRewardeds.Get (handle);
      if (ad != null) {
        switch ( type )
        {
          case NativeMessageType.AdLoaded:
            if (ad.AdLoaded != null)
              ad.AdLoaded (ad, System.EventArgs.Empty);
            break;
          case NativeMessageType.AdDisplayed:
            if (ad.AdDisplayed != null)
              ad.AdDisplayed (ad, System.EventArgs.Empty);
            break;
          case NativeMessageType.AdClicked:
            if (ad.AdClicked != null)
              ad.AdClicked (ad, System.EventArgs.Empty);
            break;
          // The obsolete AdDismissed event is never raised; dismissal is reported only through
          // AdDismissedWithResult.
          case NativeMessageType.AdDismissed:
            if (ad.AdDismissedWithResult != null)
              ad.AdDismissedWithResult (ad, (split[1] == "1"));
            break;
          case NativeMessageType.AdFailedToDisplay:
            if (ad.AdFailedToDisplay != null)
              ad.AdFailedToDisplay (ad, System.EventArgs.Empty);
            break;
          case NativeMessageType.AdFailedToLoad:
            if (ad.AdFailedToLoad != null)
              ad.AdFailedToLoad (ad, System.EventArgs.Empty);
            break;
        }
      }
    }
  }
}
