namespace Wellezo.ZAP.Unity
{
  /// <summary>
  /// This is a plain key/value pair, handed unchanged to the native AddTargetingParameter.
  /// </summary>
  public struct TargetingParameter
  {
    public string key;
    public string value;
    public TargetingParameter(string k, string v) { key = k; value = v; }
  }
  
  /// <summary>
  /// Each instance owns one native targeting context, created in the constructor and destroyed only
  /// by the finalizer, because this class has no Dispose.
  /// </summary>
  public class TargetingContext
  {
    internal NativeInterface.NativeHandle Handle { get; private set; }
    
    public TargetingContext() {
      Handle = NativeInterface.CreateTargetingContext();
    }
    
    /// <summary>
    /// The finalizer runs on the garbage collector's thread, so the native destroy happens at an
    /// unpredictable time.
    /// </summary>
    ~TargetingContext() {
      NativeInterface.DestroyTargetingContext(Handle);
    }

    // MARK: - AI Properties

    /// Set the app's network user ID, as returned by <code>AP.getAppNetworkUserId()</code>
    public string AppNetworkUserId {
      // These properties are write-only; values go straight to native code and cannot be read back
      // here.
      set {
        NativeInterface.SetAppNetworkUserId(Handle, value);
      }
    } 
    
    /// Set the player id of the logged in user
    public string PlayerId {
      set {
        NativeInterface.SetPlayerId(Handle, value);
      }
    }

    /// Set the Z+live Id of the currently logged in Z+Live user
    public string ZLiveId {
      set {
        NativeInterface.SetZLiveId(Handle, value);
      }
    }

    /// Set the facebook Z+ session token of the currently logged in Z+Live Facebook user
    public string ZLiveToken {
      set {
        NativeInterface.SetZLiveToken(Handle, value);
      }
    }

    /// Set the facebook id of the logged in Facebook user
    public string FacebookId {
      set {
        NativeInterface.SetFacebookId(Handle, value);
      }
    }

    /// Set the facebook session token of the currently logged in Facebook user
    public string FacebookToken {
      set {
        NativeInterface.SetFacebookToken(Handle, value);
      }
    }
    
    /// Set the Gwf id of the logged in Gwf user    
    public string GwfId {
      set {
        NativeInterface.SetGwfId(Handle, value);
      }
    }

    /// Set the Gwf session token of the currently logged in Gwf User
    public string GwfToken {
      set {
        NativeInterface.SetGwfToken(Handle, value);
      }
    }
    
    // MARK: - Targeting API

    /** @brief Set the authentication information of the current user
        @param SnId Id of the user based on the integration, eg facebook id, gwf id
        @param SnZid Z+ users representation of snId
        @param SnAuthToken Z+ session key corresponding to the user, if it exists

        The provided infomration is unrelated to ZAP, however, if provided, the values will be used to prevent unecessary authentication calls to AI.
    */
    public void UserAuthInfo (string SnId, string SnZid, string SnAuthToken)
    {
      NativeInterface.SetUserAuthInfo (Handle, SnId, SnZid, SnAuthToken);
    }
        
    /** @brief Add and object of targeting parameter type to the targeting context
     *  @param parameter  The key/value pair of the targeting parameter
      */
    public void AddTargetingParameter (TargetingParameter parameter)
    {
      NativeInterface.AddTargetingParameter (Handle, parameter);
    }
        
    /** @brief Remove an object of targeting parameter type to the targeting context
     *  @param key The key part of the key/value pair of the targeting parameter
     */
    public void RemoveTargetingParameter (string key)
    {
      NativeInterface.RemoveTargetingParameter (Handle, key);
    }
        
    /** @brief Remove all targeting parameters that are currently set
     */
    public void RemoveTargetingParameters ()
    {
      NativeInterface.RemoveTargetingParameters (Handle);
    }
  }
}
