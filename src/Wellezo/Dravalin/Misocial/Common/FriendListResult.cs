using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
	/// Result returned by IFriendFinder
	/// </summary>
	public class FriendListResult: Result
	{
        /// <summary>
		/// constructor
		/// </summary>
		public FriendListResult(List<Friend> friendList)
			: base()
		{
            // Set only on success; the error constructor leaves FriendList null.
            FriendList = friendList;
		}

		/// <summary>
		/// constructor for an error result.
		/// </summary>
		public FriendListResult(object error, string message, ErrorInfo innerError = null, System.Exception e = null)
			: base(new ErrorInfo(error, message, innerError, e))
		{
		}

        /// <summary>
		/// Friend list.
		/// </summary>
		public List<Friend> FriendList { get; private set; }
	}
}
