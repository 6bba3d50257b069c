/*
 * Checks how Facebook user ids map to zids the server issues, and how connecting Facebook after a
 * device login links the two accounts. LoggedInFacebook answers the Facebook SDK calls at once:
 * Init and both logins call their callbacks synchronously, a login sets a token for user 1001 that
 * is valid for an hour, and every Graph API call fails. The tests build the services with
 * SdkServices, log in through the anonymous channel, and end monitoring before the zid and
 * identity calls, so no later monitor check runs during them.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Misocial.Common;
using Wellezo.Dravalin.Misocial.Facebook;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	public class SdkFacebookTests
	{
		// The Facebook SDK as the channel sees it after the player logs in as user 1001.
		class LoggedInFacebook : IFacebookWrapper
		{
			public bool IsInitialized { get; private set; }
			public bool IsLoggedIn { get; private set; }
			public FacebookAccessToken CurrentAccessToken { get; private set; }

			/// <summary>
			/// IsInitialized is set before the callback, so the callback already sees it true.
			/// </summary>
			public void Init(string appId, InitDelegate onInitComplete)
			{
				IsInitialized = true;
				onInitComplete();
			}

			/// <summary>
			/// The callback is passed null as its result; the login shows only through IsLoggedIn
			/// and CurrentAccessToken.
			/// </summary>
			public void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
			{
				IsLoggedIn = true;
				// User id 1001 is the Facebook id the tests later map to a zid.
				CurrentAccessToken = new FacebookAccessToken("facebook-token", "1001", DateTime.UtcNow.AddHours(1));
				callback(null);
			}

			/// <summary>
			/// Publish permissions get the same login as read permissions.
			/// </summary>
			public void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
			{
				LogInWithReadPermissions(permissions, callback);
			}

			public void LogOut()
			{
				IsLoggedIn = false;
				CurrentAccessToken = null;
			}

			// No email permission was granted.
			public void API(string query, WebMethod method, FacebookDelegate<IResult> callback)
			{
				callback(new GraphError());
			}

			/// <summary>
			/// Every property but Error is empty, so the result carries only the error text.
			/// </summary>
			class GraphError : IResult
			{
				public string Error { get { return "no email permission"; } }
				public IDictionary<string, object> ResultDictionary { get { return null; } }
				public string RawResult { get { return null; } }
				public bool Cancelled { get { return false; } }
			}
		}

		[Fact]
		public void AFacebookIdMapsToTheZidTheServerIssued()
		{
			SdkServices sdk = new SdkServices(SdkServices.NewFolder(), new SdkPreferences());
			sdk.LogIn();
			sdk.m_Monitor.EndMonitoring();

			Snuid user = new Snuid("1001");
			// The first call maps two ids in one request; the second maps 1001 alone, to check
			// that the server returns the zid it issued before.
			MapZidsResult first = sdk.m_Zids.MapSnuidsToZids(Snid.Facebook, new[] { user, new Snuid("1002") }).Result;
			MapZidsResult again = sdk.m_Zids.MapSnuidsToZids(Snid.Facebook, new[] { user }).Result;

			Assert.True(first.IsSuccessful);
			Assert.Equal(first.ZidMappings[user], again.ZidMappings[user]);
			// Different Facebook users get different zids.
			Assert.NotEqual(first.ZidMappings[user], first.ZidMappings[new Snuid("1002")]);
			// The Facebook user's zid is not the device account's own zid.
			Assert.NotEqual(sdk.m_Client.Session.Zid, first.ZidMappings[user]);
		}

		[Fact]
		public void AnEmptyFacebookIdIsRefused()
		{
			SdkServices sdk = new SdkServices(SdkServices.NewFolder(), new SdkPreferences());
			// No login is done first; the empty id is refused with InvalidSnuids.
			MapZidsResult result = sdk.m_Zids.MapSnuidsToZids(Snid.Facebook, new[] { new Snuid(string.Empty) }).Result;
			Assert.Equal(MapZidsError.InvalidSnuids, result.ErrorInfo.Error);
		}

		// The player connects Facebook after the device login: the monitor's next check logs the
		// channel in under the zid of the Facebook user and links it to the device account.
		[Fact]
		public void ConnectingFacebookLinksItsZidToTheDeviceAccount()
		{
			SdkPreferences preferences = new SdkPreferences();
			SdkServices sdk = new SdkServices(SdkServices.NewFolder(), preferences);
			// The channel shares the SDK's player id, identity and zid services and asks for the
			// email permission, which the Graph call then refuses.
			FacebookChannel facebook = new FacebookChannel(new MisocialFacebookSettings("facebook-app", new List<string> { "email" }),
				new LoggedInFacebook(), sdk.m_PlayerIds, sdk.m_Identities, sdk.m_Zids, sdk.m_Track.Service, null, preferences);
			// The channel is added before LogIn, so the default flow built there includes it.
			sdk.m_Channels.Add(facebook);
			IAuthFlow flow = sdk.LogIn();
			// The anonymous login alone leaves Facebook unconnected.
			Assert.False(facebook.IsConnected);

			flow.Connect(facebook).Wait(SdkServices.Wait);
			// After Connect, an explicit monitor check logs the channel in; each step is waited on
			// up to the shared limit.
			sdk.m_Monitor.Check().Wait(SdkServices.Wait);
			sdk.m_Monitor.EndMonitoring();

			Assert.True(flow.WaitForLoggedIn(facebook).IsCompleted);
			Zid issued = sdk.m_Zids.MapSnuidsToZids(Snid.Facebook, new[] { new Snuid("1001") }).Result.ZidMappings[new Snuid("1001")];
			Assert.Equal(issued, facebook.Session.Zid);
			IdentitiesGet links = sdk.m_Identities.Get().Result;
			// Assert.Single checks that the device account's zid has exactly one linked identity,
			// and the next lines check it is the Facebook zid.
			ZidInfo link = Assert.Single(links.Mappings[sdk.m_Client.Session.Zid]);
			Assert.Equal(issued, link.Zid);
			Assert.Equal(Snid.Facebook, link.Snid);
		}
	}
}
