/*
 * Implements Unity's ILocalUser for the platform object passed to the constructor. Authenticate
 * and authenticated are delegated to that platform, and every other member returns a fixed value:
 * no friends, an empty name and id, Online state and no image.
 */
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class ZGooglePlayGamesLocalUser : ILocalUser
{
    private ZGooglePlayGamesPlatform m_pPlatform = null;

    internal ZGooglePlayGamesLocalUser(ZGooglePlayGamesPlatform pPlatform)
    {
     	m_pPlatform = pPlatform;
    }

    public void Authenticate(System.Action<bool> callback)
    {
        m_pPlatform.Authenticate(callback);
    }

    public void Authenticate(System.Action<bool> callback, bool silent)
    {
        m_pPlatform.Authenticate(callback, silent);
    }

    public void LoadFriends(System.Action<bool> callback)
    {
        // Friend loading is not supported, so the callback is told it failed straight away, inside
        // this call.
        if (callback != null)
        {
            callback(false);
        }
    }

    public IUserProfile[] friends
	{
	    get
	    {
	        return new IUserProfile[0];
	    }
	}
	
    public bool authenticated
	{
	    get
	    {
	        return m_pPlatform.IsAuthenticated();
	    }
	}
	
    public bool underage
	{
	    get
	    {
	        // Fixed at true whatever the signed-in account is.
	        return true;
	    }
	}
	
    public string userName
	{
	    get
        {
            return string.Empty;
	    }
	}
	
    public string id
	{
	    get
	    {
	        return string.Empty;
	    }
	}
    
    public bool isFriend
	{
	    get
	    {
	        return true;
	    }
	}
    
    public UserState state
	{
	    get
	    {
	        return UserState.Online;
	    }
	}
	
    public Texture2D image
	{
	    get
	    {
	        return null;
	    }
	}

}
