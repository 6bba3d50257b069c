using System;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Arguments passed on ChannelLoggedIn event.
    /// </summary>
    public class ChannelLoggedInEventArgs: EventArgs
    {
		/// <summary>
		/// constructor
		/// </summary>
		public ChannelLoggedInEventArgs(IChannel channel)
        {
            // A public field, so handlers can reassign it.
            this.Channel = channel;
        }

        /// <summary>
        /// Which channel that has logged in successfully.
        /// </summary>
        public IChannel Channel;
    }
}
