namespace Wellezo.Core.Net
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Provide information on the ability for the app to communicate with the outside world
    /// as well as whether or not we're communicating at an acceptable rate.
    /// </summary>
    public interface INetStatus : IDisposable
    {
        /// <summary>
        /// Signalled when we go from NOT online to online.
        /// </summary>
        event EventHandler WentOnline;

        /// <summary>
        /// Signalled when we go from online to NOT online.
        /// </summary>
        event EventHandler WentOffline;

        /// <summary>
        /// Signalled any time IsOnline is either set to something different to what it was
        /// set to before, of any time ConnectionLost pings are sent.
        /// </summary>
        event EventHandler StatusChanged;

        /// <summary>
        /// Signalled any time a new connection status check has been completed.
        /// </summary>
        event EventHandler ConnectionUpdated;

        /// <summary>
        /// Signalled once the first status check of the app has completed.
        /// </summary>
        event EventHandler FirstCheckPerformed;

        /// <summary>
        /// Gets or sets a value indicating whether or not we're online right now.
        /// When set will trigger the online/offline and status change events as appropriate.
        /// Note that the events will only trigger when the value changes; so setting IsOnline
        /// to true when it was already true, or setting it to false when it was already false
        /// will not trigger events.
        /// </summary>
        bool IsOnline { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not communication to our servers is lagging.
        /// </summary>
        bool IsLagging { get; }

        /// <summary>
        /// Disable network connection checks until IsOnline becomes true.
        /// To avoid casual network spam, starts a NetworkTimeoutRequest if PeriodicCheck is not running.
        /// </summary>
        /// <returns>A task that will complete when communication is back online.</returns>
        Task WaitUntilOnline();

        /// <summary>
        /// Accepts an action to run when the phone is marked as online.
        /// This ensures that the system will only make server calls when online,
        /// and prevents spamming of the server when offline.
        /// </summary>
        /// <param name="action">The async action you want to run when comms work.</param>
        /// <param name="timeout">
        /// If the connection doesn't reconnect within the specified seconds,
        /// even though the request has been made, force attempt the request
        /// by setting the IsOnline state to true, then setting it back
        /// to false if the request fails.
        /// </param>
        /// <returns>A task that will complete once the work has been completed, or the work is abandoned.</returns>
        Task RunWhenOnline(Action<bool> action, float timeout = 0f);

        /// <summary>
        /// Obsoletes AfterFirstCheckPerformed.
        /// </summary>
        /// <returns>A task that will complete once the net package has been initialized.</returns>
        Task WaitForFirstCheck();

        /// <summary>
        /// Executes the given event once we do the first actual IsOnline check.
        /// This should allow apps to prompt users to switch networks once we're
        /// sure that we don't actually have a working internet connection.
        /// </summary>
        /// <param name="action">The method to run after the first check has been performed.</param>
        [System.Obsolete("Replaced by WaitForFirstCheck.")]
        void AfterFirstCheckPerformed(Action<bool> action);

        /// <summary>
        /// Begins the sending of periodic requests to determine status.
        /// </summary>
        void StartPeriodicCheck();

        /// <summary>
        /// Stops periodic checking.
        /// </summary>
        void StopPeriodicCheck();

        /// <summary>
        /// Notifies the NetStatus that a network request has started.
        /// The first request to start will begin a timeout that will
        /// cause StatusRunner to perform an update if no results have been received.
        /// </summary>
        /// <param name="timeout">The maximum permitted time for a network request.</param>
        void NotifyRequestStarted(float timeout);

        /// <summary>
        /// Notify the NetStatus that a network request has encountered a networking error.
        /// </summary>
        void NotifyRequestError();

        /// <summary>
        /// Notify the NetStatus that a network request has returned.
        /// </summary>
        void NotifyRequestSuccess();
    }
}
