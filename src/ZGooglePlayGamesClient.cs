/*
 * Wraps a Java plugin object on Android and forwards sign-in, achievement and leaderboard requests
 * to it by Java method name. Awake looks up the Java class and stores the object returned by its
 * static GetInstance. Every forwarding method checks that object for null first, so off Android,
 * or when the class is not found, each call does nothing and IsConnected returns false. The
 * single-string methods under event handlers turn incoming messages into the static C# events.
 */
using UnityEngine;

public class ZGooglePlayGamesClient : MonoBehaviour
{
	
	private static readonly string PROXY_CLASS_NAME = "com.renrobexplugin.gpg.core.ClientManager";
	
    public static event System.Action ServiceConnectedEvent;
    public static event System.Action<bool> ServiceNotConnectedEvent;
    public static event System.Action ServiceManualSignoutDetectedEvent;
	
	public static ZGooglePlayGamesClient instance{ get; private set; }
	private AndroidJavaObject m_pAndroidPlugin 	= null;
	private bool m_bInited = false;
	
	void Awake()
	{
		// Whichever instance wakes last becomes the static instance, so a second copy in a scene
		// overwrites the first.
		instance = this;
		
		// Gives the GameObject a fixed name, the type name, which is how Unity's UnitySendMessage
		// finds a receiver for the handler methods below.
		gameObject.name = GetType().ToString();

		DontDestroyOnLoad(this);
		
		if (Application.platform == RuntimePlatform.Android && m_pAndroidPlugin == null)
        {          
            using (AndroidJavaClass jAndroidClass = new AndroidJavaClass(PROXY_CLASS_NAME))
            {
                // A zero raw class means the Java class could not be resolved, so the plugin stays
                // null and every later call becomes a no-op.
                if (jAndroidClass.GetRawClass() == System.IntPtr.Zero)
                {
                    return;
                }
                
                m_pAndroidPlugin	= jAndroidClass.CallStatic<AndroidJavaObject>("GetInstance");
            }
        } 
	}
	
	public bool IsInited()
	{
		return m_bInited;
	}
	
	public void InitPlayServices()
	{
		if(m_pAndroidPlugin != null)
		{
			// The flag is set only when a plugin exists, so IsInited stays false off Android.
			m_bInited = true;
			m_pAndroidPlugin.Call("initPlayServices");
		}
	}
	
	public void SignIn()
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("signIn");
		}
	}
	
	public void Disconnect()
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("disconnectService");
		}
	}
	
	public bool IsConnected()
	{
		// The null check short-circuits, so no Java call is made when the plugin is missing.
		return m_pAndroidPlugin != null && m_pAndroidPlugin.Call<bool>("isConnected");
	}
	
	public void UnlockAchievement(string sAchievementID)
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("unlockAchievement", sAchievementID);
		}
	}
	
	public void RevealAchievement(string sAchievementID)
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("revealAchievement", sAchievementID);
		}
	}	
	
	public void IncrementAchievement(string sAchievementID, int nNumSteps)
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("incrementAchievement", sAchievementID, nNumSteps);
		}
	}
	
	public void SetAchievementSteps(string sAchievementID, int nNumSteps)
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("setAchievementSteps", sAchievementID, nNumSteps);
		}
	}	
	
	public void ShowAchievementsUI()
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("showAchievementsUI");
		}
	}
	
	public void SubmitLeaderboardScore(string sLeaderboardID, long nScore)
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("submitLeaderboardScore", sLeaderboardID, nScore);
		}
	}
	
	public void ShowLeaderboardsUI()
	{
		if(m_pAndroidPlugin != null)
		{
			m_pAndroidPlugin.Call("showLeaderboardsUI");
		}
	}
	
#region event handlers
	
	public void ServiceConnected(string param)
	{
        if (ServiceConnectedEvent != null)
		{
			ServiceConnectedEvent();
		}
	}
	
	public void ServiceConnectionResolutionFailed(string sManuallyDeclined)
	{
		if (ServiceNotConnectedEvent != null)
		{
			// TryParse overwrites this default on failure, so "True" or "true" gives true, and
			// "yes" or null gives false.
			bool bManuallyDeclined = true;
			bool.TryParse(sManuallyDeclined, out bManuallyDeclined);
			ServiceNotConnectedEvent(bManuallyDeclined);   
		}
	}
	
	public void ServiceConnectionFailed(string errorMsg)
	{
		if (ServiceNotConnectedEvent != null)
		{
			// The error message is ignored, and listeners always receive true here.
			ServiceNotConnectedEvent(true);   
            return;
		}
	}
	
    public void ServiceManualSignoutDetected(string param)
    {
        if (ServiceManualSignoutDetectedEvent != null)
        {
            ServiceManualSignoutDetectedEvent();
            return;
        }
    }
#endregion
}
