using System;
using Wellezo.Dravalin.Misocial.Common;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Arguments passed on PidChanged event.
    /// </summary>
    public class PidChangedEventArgs: EventArgs
    {
        /// <summary>
        /// constructor
        /// </summary>
        public PidChangedEventArgs(IChannel channel, Pid oldPid)
        {
            // OldPid holds the value from before the change; read the channel's session for the
            // new one.
            this.Channel = channel;
            this.OldPid = oldPid;
        }

        /// <summary>
        /// Which channel has changed pid.
        /// </summary>
        public IChannel Channel { get; private set; }

        /// <summary>
        /// The pid the channel was previously using.
        /// </summary>
        public Pid OldPid { get; private set; }
    }
}
