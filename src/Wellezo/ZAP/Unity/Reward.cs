/** @file
*   @brief C# bridge to the Objective-C library Wellezo::Reward
*/

namespace Wellezo.ZAP.Unity
{
  /**  @brief C# class for a reward returned from the next ad server
   */
  public class Reward : System.IDisposable {

    /// <summary>
    /// This is zero until FindOrCreateReward assigns it, because the public constructor never sets
    /// it.
    /// </summary>
    private NativeInterface.NativeHandle Handle; // pointer to the instance of the Objective-C class

    /// <summary>
    /// Caches one wrapper per native reward handle, so repeated lookups return the same object
    /// while it is still alive.
    /// </summary>
    private static WeakReferenceMap<Reward> ExistingRewards = new WeakReferenceMap<Reward>();

    private bool disposed;

    public Reward() { }

    /** @brief Points to an item type
    */    
    public string Type {
        get {
          return NativeInterface.RewardType(Handle);
        }
    }

    /** @brief Points to an item value
    */
    public string Value {
        get {
          return NativeInterface.RewardValue(Handle);
        }
    }
	
    /// <summary>
    /// Unlike the ad classes, this finalizer frees the native reward, and its map entry with it.
    /// </summary>
    ~Reward ()
    {
      Dispose (false);
    }

    public void Dispose ()
    {
      Dispose (true);
      System.GC.SuppressFinalize (this);
    }
    
    private void Dispose (bool disposing)
    {
      if (disposed) {
        return;
      }
      
      NativeInterface.DestroyReward (Handle);
      ExistingRewards.Remove (Handle);
      disposed = true;
    }
    
    /// <summary>
    /// Returns the live wrapper for a handle, or makes and registers a new one.
    /// </summary>
    internal static Reward FindOrCreateReward(NativeInterface.NativeHandle handle) {
      Reward existingReward = ExistingRewards.Get(handle);
      // This is null both when the handle is unknown and when its earlier wrapper was collected.
      if (existingReward == null) {
        existingReward = new Reward();
        existingReward.Handle = handle;
        ExistingRewards.Add(handle, existingReward);
      }
      
      return existingReward;
    }
  }
}
