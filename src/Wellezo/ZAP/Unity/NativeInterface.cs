/*
 * Wraps the native ad library behind handles and relays its events back into the game. Prestitial
 * and rewarded ads are both made by CreateAd, told apart only by its boolean flag, and then share
 * the same precache, show, availability and destroy calls. Creating either kind lazily builds a
 * persistent receiver object and registers its name with the library. The library's messages then
 * reach that receiver, which splits each one into a type number and a payload and passes them to
 * PrestitialAd or RewardedAd. Targeting contexts and rewards are separate handles that are written
 * or read by key.
 */
using System;
using System.Globalization;
using UnityEngine;
using WellezoBackend;

namespace Wellezo.ZAP.Unity
{
    // The calls into the native ad library, and the receiver of the messages it sends back. The
    // library knows its ads, rewards and targeting contexts by handle; it reports ad events as
    // engine messages to the receiver object, which hands them to the ad classes.
    public static class NativeInterface
    {
        /// <summary>
        /// This one string both names the receiver GameObject and is registered with the library,
        /// so messages are addressed to it by name and the two must match.
        /// </summary>
        private const string ReceiverName = "ZAPNativeMessageReceiver";

        /// <summary>
        /// Stays null until the first ad is created.
        /// </summary>
        private static MessageReceiver receiver;

        /// <summary>
        /// Compares, hashes and prints by the wrapped long alone; Zero stands for no handle.
        /// </summary>
        public struct NativeHandle : IEquatable<NativeHandle>
        {
            public static readonly NativeHandle Zero = new NativeHandle(0);

            private readonly long value;

            internal NativeHandle(long value)
            {
                this.value = value;
            }

            internal long Value
            {
                get { return value; }
            }

            // A message names its handle in decimal; anything else names no handle.
            public static NativeHandle CreateWithNativeMessage(string message)
            {
                long parsed;
                // NumberStyles.Integer allows a sign and surrounding white space, so "42" and " -7
                // " parse to 42 and -7, while "abc", "" or a null message yield Zero.
                return long.TryParse(message, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? new NativeHandle(parsed) : Zero;
            }

            public bool Equals(NativeHandle other)
            {
                return value == other.value;
            }

            public override bool Equals(object obj)
            {
                // A boxed handle compares by value; null or any other type gives false.
                return obj is NativeHandle && Equals((NativeHandle)obj);
            }

            public override int GetHashCode()
            {
                return value.GetHashCode();
            }

            public override string ToString()
            {
                // The invariant culture keeps the text in the form that CreateWithNativeMessage
                // parses back.
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public static bool operator ==(NativeHandle a, NativeHandle b)
            {
                return a.Equals(b);
            }

            public static bool operator !=(NativeHandle a, NativeHandle b)
            {
                return !a.Equals(b);
            }
        }

        // Receives the library's messages, each "type|payload" with the type a number of the ad
        // class's NativeMessageType.
        private class MessageReceiver : MonoBehaviour
        {
            /// <summary>
            /// Nothing in C# calls this; the engine finds it by name when a message arrives, so
            /// renaming it stops delivery.
            /// </summary>
            void PrestitialAdEvent(string message)
            {
                string payload;
                int type = Split(message, out payload);
                // For "3|17" the payload "17" is handed on with the type cast from 3.
                PrestitialAd.RaiseEventForNativeMessage(payload, (PrestitialAd.NativeMessageType)type);
            }

            void RewardedAdEvent(string message)
            {
                string payload;
                int type = Split(message, out payload);
                RewardedAd.RaiseEventForNativeMessage(payload, (RewardedAd.NativeMessageType)type);
            }

            private static int Split(string message, out string payload)
            {
                // Only the first bar splits, so "1|a|b" gives type 1 and payload "a|b".
                int bar = message.IndexOf('|');
                payload = message.Substring(bar + 1);
                // A message with no bar leaves bar at -1, and this Substring then throws.
                return int.Parse(message.Substring(0, bar), CultureInfo.InvariantCulture);
            }
        }

        // The receiver lives as long as the game; a new one is made if the scene lost it.
        private static void EnsureReceiver()
        {
            // Unity's overloaded == treats a destroyed receiver as null, so a receiver lost with
            // its object is rebuilt and registered again.
            if (receiver == null)
            {
                GameObject go = new GameObject(ReceiverName);
                // Keeps the receiver alive across scene loads, so events for ads made in an
                // earlier scene still arrive.
                UnityEngine.Object.DontDestroyOnLoad(go);
                receiver = go.AddComponent<MessageReceiver>();
                ZapNativeLibrary.SetMessageReceiver(ReceiverName);
            }
        }

        /// <summary>
        /// Every ad creation passes through here, so a receiver exists once any ad handle has been
        /// returned.
        /// </summary>
        private static NativeHandle Created(long handle)
        {
            EnsureReceiver();
            return new NativeHandle(handle);
        }

        // Prestitial ads

        public static NativeHandle CreatePrestitialAd(string slotName)
        {
            // false selects a prestitial ad; CreateRewardedAd passes true.
            return Created(ZapNativeLibrary.CreateAd(slotName, false));
        }

        public static void PrecachePrestitialAd(NativeHandle handle)
        {
            ZapNativeLibrary.Precache(handle.Value);
        }

        public static bool PrestitialAdIsAvailable(NativeHandle handle)
        {
            return ZapNativeLibrary.IsAvailable(handle.Value);
        }

        public static void ShowPrestitialAdIfAvailable(NativeHandle handle)
        {
            ZapNativeLibrary.Show(handle.Value);
        }

        public static void DestroyPrestitialAd(NativeHandle handle)
        {
            ZapNativeLibrary.Destroy(handle.Value);
        }

        // Rewarded ads

        public static NativeHandle CreateRewardedAd(string slotName)
        {
            return Created(ZapNativeLibrary.CreateAd(slotName, true));
        }

        public static void PrecacheRewardedAd(NativeHandle handle)
        {
            ZapNativeLibrary.Precache(handle.Value);
        }

        public static void ShowRewardedAd(NativeHandle handle)
        {
            ZapNativeLibrary.Show(handle.Value);
        }

        public static bool RewardedAdIsAvailable(NativeHandle handle)
        {
            return ZapNativeLibrary.IsAvailable(handle.Value);
        }

        /// <summary>
        /// The reward is a handle of its own, read with RewardType and RewardValue and freed with
        /// DestroyReward.
        /// </summary>
        public static NativeHandle RewardedAdReward(NativeHandle handle)
        {
            return new NativeHandle(ZapNativeLibrary.RewardOf(handle.Value));
        }

        public static string RewardedAdOfferImageUrl(NativeHandle handle)
        {
            return ZapNativeLibrary.OfferImageUrl(handle.Value);
        }

        /// <summary>
        /// Tells the library whether the game showed the player the offer for this ad.
        /// </summary>
        public static void DidOfferRewardedAd(NativeHandle handle)
        {
            ZapNativeLibrary.SetOffered(handle.Value, true);
        }

        public static void DidNotOfferRewardedAd(NativeHandle handle)
        {
            ZapNativeLibrary.SetOffered(handle.Value, false);
        }

        public static void DestroyRewardedAd(NativeHandle handle)
        {
            ZapNativeLibrary.Destroy(handle.Value);
        }

        // Rewards

        public static string RewardType(NativeHandle handle)
        {
            return ZapNativeLibrary.RewardField(handle.Value, "type");
        }

        public static string RewardValue(NativeHandle handle)
        {
            return ZapNativeLibrary.RewardField(handle.Value, "value");
        }

        public static void DestroyReward(NativeHandle handle)
        {
            ZapNativeLibrary.Destroy(handle.Value);
        }

        // Targeting

        public static NativeHandle CreateTargetingContext()
        {
            // Unlike ad creation, this does not set up the receiver.
            return new NativeHandle(ZapNativeLibrary.CreateTargetingContext());
        }

        public static void DestroyTargetingContext(NativeHandle handle)
        {
            ZapNativeLibrary.Destroy(handle.Value);
        }

        public static void SetAppNetworkUserId(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "appNetworkUserId", value);
        }

        public static void SetPlayerId(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "playerId", value);
        }

        public static void SetZLiveId(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "zLiveId", value);
        }

        public static void SetZLiveToken(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "zLiveToken", value);
        }

        public static void SetFacebookId(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "facebookId", value);
        }

        public static void SetFacebookToken(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "facebookToken", value);
        }

        public static void SetGwfId(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "gwfId", value);
        }

        public static void SetGwfToken(NativeHandle handle, string value)
        {
            ZapNativeLibrary.SetTargeting(handle.Value, "gwfToken", value);
        }

        public static void SetUserAuthInfo(NativeHandle handle, string snId, string snZid, string snAuthToken)
        {
            // The three values go under three separate keys, set one after another on the same
            // context.
            ZapNativeLibrary.SetTargeting(handle.Value, "snId", snId);
            ZapNativeLibrary.SetTargeting(handle.Value, "snZid", snZid);
            ZapNativeLibrary.SetTargeting(handle.Value, "snAuthToken", snAuthToken);
        }

        public static void AddTargetingParameter(NativeHandle handle, TargetingParameter parameter)
        {
            // Custom keys get the "param." prefix so they cannot clash with the named keys above;
            // key "level" is stored as "param.level".
            ZapNativeLibrary.SetTargeting(handle.Value, "param." + parameter.key, parameter.value);
        }

        public static void RemoveTargetingParameter(NativeHandle handle, string key)
        {
            ZapNativeLibrary.RemoveTargeting(handle.Value, "param." + key);
        }

        public static void RemoveTargetingParameters(NativeHandle handle)
        {
            // Passes the bare prefix that AddTargetingParameter puts on every custom key.
            ZapNativeLibrary.RemoveTargeting(handle.Value, "param.");
        }
    }

    public static class Logger
    {
        public static void LogWarning(string message)
        {
            // The "[ZAP]" prefix marks these warnings in the engine log.
            Debug.LogWarning("[ZAP] " + message);
        }
    }
}
