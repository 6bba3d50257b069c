// Unity engine stand-in: UnityEngine.SocialPlatforms, the user interfaces a social platform's local user implements.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public enum UserState
	{
		Online = 0,
		OnlineAndAway = 1,
		OnlineAndBusy = 2,
		Offline = 3,
		Playing = 4
	}
}
