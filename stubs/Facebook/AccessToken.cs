// Stands in for the Facebook SDK's AccessToken (Facebook.Unity): the token of the player's
// Facebook login. The SDK sets CurrentAccessToken when a login succeeds and clears it on logout;
// here ZFacebook does, over the Facebook stand-in (FacebookServer).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
		{
			if (string.IsNullOrEmpty(tokenString))
			{
				throw new ArgumentNullException("tokenString");
			}
			if (string.IsNullOrEmpty(userId))
			{
				throw new ArgumentNullException("userId");
			}
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions != null ? new List<string>(permissions) : new List<string>();
			LastRefresh = lastRefresh;
		}

		// Null while no one is logged in.
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public DateTime ExpirationTime { get; private set; }

		public IEnumerable<string> Permissions { get; private set; }

		public string UserId { get; private set; }

		public DateTime? LastRefresh { get; private set; }
	}
}
