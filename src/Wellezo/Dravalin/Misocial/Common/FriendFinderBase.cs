using System.Threading.Tasks;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Abstract base class for friend finders.
    /// </summary>
    public abstract class FriendFinderBase: IFriendFinder
    {
        /// <summary>
        /// Get friends that have installed the app.
        /// </summary>
        public abstract Task<FriendListResult> GetAppFriends(int limit, int offset);

        /// <summary>
        /// Get friends that have not installed the app.
        /// </summary>
        public abstract Task<FriendListResult> GetInvitableFriends(int limit, int offset);
    }
}
