using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Friend object.
    /// </summary>
    public class Friend
    {
        /// <summary>
        /// constructor
        /// </summary>
        public Friend(Snuid snuid, string name, string firstName, bool installed, string picUrl)
        {
            // Zid and PlayerId are not set here; they stay null until assigned.
            Snuid = snuid;
            Name = name;
            FirstName = firstName;
            Installed = installed;
            PicUrl = picUrl;
        }

        /// <summary>
        /// Snuid of the friend
        /// </summary>
        public Snuid Snuid { get; private set; }

        /// <summary>
        /// Full name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string FirstName { get; private set; }

        /// <summary>
        /// Whether or not this friend has the app installed.
        /// </summary>
        public bool Installed { get; private set; }

        /// <summary>
        /// Url to a picture for the friend.
        /// </summary>
        public string PicUrl { get; private set; }

        /// <summary>
        /// If already known, set the Zid for this friend. It is optional, the auth service from dravalin can populate it.
        /// </summary>
        public Zid? Zid { get; set; }

        /// <summary>
        /// If already known, set the player id for this friend. It is optional, the auth service from dravalin can populate it.
        /// </summary>
        public Pid? PlayerId { get; set; }
    }
}
