/*
 * Holds the configuration for an event-tracking client: an app token, an optional track service,
 * three behaviour flags and a map from event names to event tokens. The named token properties and
 * AddCustomEvent all write into that one map, and the built-in events are keyed by their
 * TrackerEvent name. A token is never overwritten, so the first value stored for a name is kept.
 * DeepClone copies the flags and the map, so later changes to the copy leave the original
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Wellezo.Metrics.UserAcquisition.ExternalFacades;

namespace Wellezo.Metrics.UserAcquisition
{
	public class AdjustOptions
	{
		public readonly string AppToken;
		/// <summary>
		/// This stays null when the one-argument constructor is used. DeepClone hands the same
		/// instance to the copy.
		/// </summary>
		public readonly TrackServiceBase TrackService;

		public bool EventBufferingEnabled;
		public bool UsingPurchaseVerification;
		public bool SendInBackground;

		/// <summary>
		/// Keys for built-in events are TrackerEvent.ToString() names, so built-in and custom
		/// events share one set of keys.
		/// </summary>
		Dictionary<string, string> events;

		public AdjustOptions(string appToken)
		{
			this.AppToken = appToken;
			this.events = new Dictionary<string, string>();
		}

		public AdjustOptions(string appToken, TrackServiceBase trackService)
		{
			this.AppToken = appToken;
			this.TrackService = trackService;
			this.events = new Dictionary<string, string>();
		}

		/// <summary>
		/// This getter, like every token property below, returns null until a token is stored. The
		/// setter goes through AddEvent, so only the first assignment takes effect and later ones
		/// are silently dropped.
		/// </summary>
		public string AppOpenToken
		{
            get
            {
                return GetEventToken(TrackerEvent.AppOpen);
            }
            set
            {
                AddEvent(TrackerEvent.AppOpen, value);
            }
		}

		public string RegistrationToken
		{
            get
            {
                return GetEventToken(TrackerEvent.Registration);
            }
            set
            {
                AddEvent(TrackerEvent.Registration, value);
            }
        }

		public string FTUECompleteToken
        {
            get
            {
                return GetEventToken(TrackerEvent.FTUEComplete);
            }
            set
            {
                AddEvent(TrackerEvent.FTUEComplete, value);
            }
        }

        public string PurchaseToken
		{
            get
            {
                return GetEventToken(TrackerEvent.Purchase);
            }
            set
            {
                AddEvent(TrackerEvent.Purchase, value);
            }
        }

		public string PurchaseFailedToken
        {
            get
            {
                return GetEventToken(TrackerEvent.PurchaseFailed);
            }
            set
            {
                AddEvent(TrackerEvent.PurchaseFailed, value);
            }
        }

        public string PurchaseUnknownToken
        {
            get {
                return GetEventToken(TrackerEvent.PurchaseUnknown);
            }
            set {
                AddEvent(TrackerEvent.PurchaseUnknown, value);
            }
        }

        /// <summary>
        /// This property uses the same PurchaseNotVerified key as PurchaseNotVerifiedToken.
        /// Whichever of the two is set first wins, and both return that value.
        /// </summary>
        [System.Obsolete("Please use PurchaseNotVerifiedToken instead.")]
        public string PurchaseNotVerified
        {
            get
            {
                return GetEventToken(TrackerEvent.PurchaseNotVerified);
            }
            set
            {
                AddEvent(TrackerEvent.PurchaseNotVerified, value);
            }
        }

        public string PurchaseNotVerifiedToken
        {
            get
            {
                return GetEventToken(TrackerEvent.PurchaseNotVerified);
            }
            set
            {
                AddEvent(TrackerEvent.PurchaseNotVerified, value);
            }
        }

		public string AdjustDeviceTrackingToken
		{
            get {
                return GetEventToken(TrackerEvent.AdjustDeviceTracking);
            }
            set {
                AddEvent(TrackerEvent.AdjustDeviceTracking, value);
            }
        }

		public string GameUpdatedToken
		{
            get
            {
                return GetEventToken(TrackerEvent.GameUpdated);
            }
            set
            {
                AddEvent(TrackerEvent.GameUpdated, value);
            }
        }

		public string TutorialCompleteToken
		{
			get
			{
				return GetEventToken(TrackerEvent.TutorialComplete);
			}
			set
			{
				AddEvent(TrackerEvent.TutorialComplete, value);
			}
		}

		public string LeveledUpToken
		{
			get
			{
				return GetEventToken(TrackerEvent.LeveledUp);
			}
			set
			{
				AddEvent(TrackerEvent.LeveledUp, value);
			}
		}

		/// <summary>
		/// The check rejects names that exactly match a TrackerEvent member name, case included, so
		/// a custom event cannot take a built-in key. For example, "Purchase" is ignored while
		/// "purchase" is stored. The method returns this so calls can be chained.
		/// </summary>
		public AdjustOptions AddCustomEvent(string eventName, string eventToken)
        {
			if (Array.IndexOf(Enum.GetNames(typeof(TrackerEvent)), eventName) == -1)
			{
				AddEvent(eventName, eventToken);
			}
            return this;
		}

		/// <summary>
		/// On a miss, TryGetValue leaves eventToken null, so a missing name and a stored null token
		/// both return null. HasEventDefinition tells the two cases apart.
		/// </summary>
		public string GetEventToken(string eventName)
		{
			string eventToken;

			events.TryGetValue(eventName, out eventToken);

			return eventToken;
		}

        internal string GetEventToken(TrackerEvent trackerEventName)
        {
            return GetEventToken(trackerEventName.ToString());
        }

		public bool HasEventDefinition(string eventName)
		{
			return events.ContainsKey(eventName);
		}

		/// <summary>
		/// The first token for a name is kept, and later calls return without error. A null
		/// eventName makes the dictionary throw ArgumentNullException.
		/// </summary>
		void AddEvent(string eventName, string eventToken)
		{
			if (events.ContainsKey(eventName))
			{
				return;
			}

			events.Add(eventName, eventToken);
		}

        void AddEvent(TrackerEvent trackerEventName, string eventToken)
        {
            AddEvent(trackerEventName.ToString(), eventToken);
        }

        public AdjustOptions DeepClone()
        {
            AdjustOptions adjustOptions = new AdjustOptions(AppToken, TrackService);
            adjustOptions.EventBufferingEnabled = EventBufferingEnabled;
            adjustOptions.UsingPurchaseVerification = UsingPurchaseVerification;
            adjustOptions.SendInBackground = SendInBackground;

            // Copying into a new dictionary means later AddEvent calls on the clone or the
            // original do not reach the other.
            adjustOptions.events = new Dictionary<string, string>(events);
            return adjustOptions;
        }
	}
}
