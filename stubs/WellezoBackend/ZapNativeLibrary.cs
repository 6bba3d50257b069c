// Stands in for the ad library's native code (the part behind Wellezo.ZAP.Unity.NativeInterface):
// it keeps the ads, rewards and targeting contexts the game creates, but has no ad to show, so
// every precache ends in "failed to load" and every show in "failed to display". It sends its
// messages to the receiver object on the next frame, as the engine delivers native messages.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace WellezoBackend
{
	public static class ZapNativeLibrary
	{
		// Message type numbers, as the ad classes count them.
		const int PrestitialFailedToDisplay = 5;
		const int PrestitialFailedToLoad = 6;
		const int RewardedFailedToDisplay = 4;
		const int RewardedFailedToLoad = 5;

		class NativeObject
		{
			public bool m_Rewarded;
			public bool m_IsAd;
			public string m_SlotName;
			public Dictionary<string, string> m_Targeting = new Dictionary<string, string>();
		}

		class Pump : MonoBehaviour
		{
			void Update()
			{
				Deliver();
			}
		}

		static readonly object s_Lock = new object();
		static readonly Dictionary<long, NativeObject> s_Objects = new Dictionary<long, NativeObject>();
		static readonly Queue<KeyValuePair<string, string>> s_Messages = new Queue<KeyValuePair<string, string>>();
		static long s_NextHandle = 1;
		static string s_ReceiverName;
		static Pump s_Pump;

		public static void SetMessageReceiver(string gameObjectName)
		{
			s_ReceiverName = gameObjectName;
		}

		public static long CreateAd(string slotName, bool rewarded)
		{
			return Add(new NativeObject { m_IsAd = true, m_Rewarded = rewarded, m_SlotName = slotName });
		}

		public static long CreateTargetingContext()
		{
			return Add(new NativeObject());
		}

		// Asks the ad server for the slot: it has nothing to fill it with.
		public static void Precache(long handle)
		{
			NativeObject ad = Find(handle);
			if (ad != null && ad.m_IsAd)
			{
				Send(ad, handle, ad.m_Rewarded ? RewardedFailedToLoad : PrestitialFailedToLoad);
			}
		}

		public static bool IsAvailable(long handle)
		{
			return false;
		}

		public static void Show(long handle)
		{
			NativeObject ad = Find(handle);
			if (ad != null && ad.m_IsAd)
			{
				Send(ad, handle, ad.m_Rewarded ? RewardedFailedToDisplay : PrestitialFailedToDisplay);
			}
		}

		// No ad, so no reward: the zero handle.
		public static long RewardOf(long handle)
		{
			return 0;
		}

		public static string OfferImageUrl(long handle)
		{
			return null;
		}

		public static string RewardField(long handle, string field)
		{
			return null;
		}

		public static void SetOffered(long handle, bool offered)
		{
		}

		public static void SetTargeting(long handle, string key, string value)
		{
			NativeObject context = Find(handle);
			if (context != null)
			{
				lock (s_Lock)
				{
					context.m_Targeting[key] = value;
				}
			}
		}

		// A key ending in '.' removes every key it begins.
		public static void RemoveTargeting(long handle, string key)
		{
			NativeObject context = Find(handle);
			if (context == null)
			{
				return;
			}
			lock (s_Lock)
			{
				foreach (string existing in new List<string>(context.m_Targeting.Keys))
				{
					if (existing == key || (key.EndsWith(".") && existing.StartsWith(key)))
					{
						context.m_Targeting.Remove(existing);
					}
				}
			}
		}

		public static void Destroy(long handle)
		{
			lock (s_Lock)
			{
				s_Objects.Remove(handle);
			}
		}

		static long Add(NativeObject nativeObject)
		{
			lock (s_Lock)
			{
				long handle = s_NextHandle++;
				s_Objects[handle] = nativeObject;
				return handle;
			}
		}

		static NativeObject Find(long handle)
		{
			lock (s_Lock)
			{
				NativeObject nativeObject;
				return s_Objects.TryGetValue(handle, out nativeObject) ? nativeObject : null;
			}
		}

		// A rewarded ad's dismissal would carry ":flag"; the failures carry the handle alone.
		static void Send(NativeObject ad, long handle, int type)
		{
			string method = ad.m_Rewarded ? "RewardedAdEvent" : "PrestitialAdEvent";
			string message = type.ToString(CultureInfo.InvariantCulture) + "|" + handle.ToString(CultureInfo.InvariantCulture);
			lock (s_Lock)
			{
				s_Messages.Enqueue(new KeyValuePair<string, string>(method, message));
			}
			if (s_Pump == null)
			{
				GameObject go = new GameObject("ZAPNativeLibrary");
				Object.DontDestroyOnLoad(go);
				s_Pump = go.AddComponent<Pump>();
			}
		}

		static void Deliver()
		{
			List<KeyValuePair<string, string>> messages;
			lock (s_Lock)
			{
				messages = new List<KeyValuePair<string, string>>(s_Messages);
				s_Messages.Clear();
			}

			GameObject receiver = s_ReceiverName != null ? GameObject.Find(s_ReceiverName) : null;
			if (receiver == null)
			{
				return;
			}
			foreach (KeyValuePair<string, string> message in messages)
			{
				receiver.SendMessage(message.Key, message.Value);
			}
		}
	}
}
