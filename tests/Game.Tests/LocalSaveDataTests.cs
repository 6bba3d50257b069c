/*
 * Checks that values set through LocalSaveData and saved under one persistentDataPath are read
 * back once the path is switched away and then back, while a fresh folder holds none of them. Each
 * test starts from a new temp folder, so no saved state carries over from earlier tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("Engine")]
	public class LocalSaveDataTests
	{
		public LocalSaveDataTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = NewFolder();
		}

		private static string NewFolder()
		{
			return Path.Combine(Path.GetTempPath(), "core2-tests", Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void SavedValuesSurviveAReload()
		{
			string sFolder = Application.persistentDataPath;
			DateTime oDate = new DateTime(2016, 5, 1, 10, 30, 0);
			LocalSaveData.setInt("DayWinCount", 4);
			LocalSaveData.setString("CachedMicroEvents", "a\tb\nc");
			LocalSaveData.setBool("HasSeenChefShopInfoPopup", true);
			LocalSaveData.setDate("LastUsedPuzzleSharingRequest", oDate, "yyyy-MM-dd HH:mm:ss");
			// addInt returns the new total: 0 + 1 = 1 here, and after the reload the saved 1 + 1 =
			// 2.
			Assert.Equal(1, LocalSaveData.addInt("PuzzleID", 1));
			// Save is called before the path changes; the later reads depend on what this writes.
			LocalSaveData.save();

			// Another data folder is another device: nothing there.
			Application.persistentDataPath = NewFolder();
			Assert.False(LocalSaveData.hasKey("DayWinCount"));

			// Pointing back at the first folder makes the saved file readable again.
			Application.persistentDataPath = sFolder;
			Assert.Equal(4, LocalSaveData.getInt("DayWinCount", 0));
			Assert.Equal("a\tb\nc", LocalSaveData.getString("CachedMicroEvents", string.Empty));
			Assert.True(LocalSaveData.getBool("HasSeenChefShopInfoPopup"));
			Assert.Equal(oDate, LocalSaveData.getDate("LastUsedPuzzleSharingRequest", "yyyy-MM-dd HH:mm:ss", DateTime.MinValue));
			Assert.Equal(2, LocalSaveData.addInt("PuzzleID", 1));
		}
	}
}
