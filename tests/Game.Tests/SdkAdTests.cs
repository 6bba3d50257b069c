using System;
using System.IO;
using UnityEngine;
using Wellezo.ZAP.Unity;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	[Collection("Engine")]
	public class SdkAdTests : IDisposable
	{
		public SdkAdTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sdk-ads-" + Guid.NewGuid().ToString("N"));
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		[Fact]
		public void ARewardedAdAskedForReportsNoneAvailable()
		{
			using (RewardedAd ad = new RewardedAd("level_end"))
			{
				int failedToLoad = 0;
				int failedToDisplay = 0;
				ad.AdFailedToLoad += (sender, args) => failedToLoad++;
				ad.AdFailedToDisplay += (sender, args) => failedToDisplay++;

				ad.Precache();
				EngineLoop.Step(2);
				Assert.Equal(1, failedToLoad);
				Assert.False(ad.Available);
				Assert.Null(ad.Reward);

				ad.Show();
				EngineLoop.Step(2);
				Assert.Equal(1, failedToDisplay);
			}
		}

		[Fact]
		public void APrestitialAdAskedForReportsNoneAvailable()
		{
			using (PrestitialAd ad = new PrestitialAd("app_start"))
			{
				int failedToLoad = 0;
				int displayed = 0;
				ad.AdFailedToLoad += (sender, args) => failedToLoad++;
				ad.AdDisplayed += (sender, args) => displayed++;

				ad.Precache();
				ad.Show();
				EngineLoop.Step(2);
				Assert.Equal(1, failedToLoad);
				Assert.Equal(0, displayed);
				Assert.False(ad.Available);
			}
		}
	}
}
