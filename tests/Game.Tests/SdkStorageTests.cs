/*
 * Tests a storage service taken from a freshly logged-in SDK on a new folder, checking its
 * compare-and-swap rules. Each create or save returns a Cas that the next save or delete must
 * present. A stale Cas is refused with CasMismatch and leaves the stored text as it was. Appends
 * gather their strings into a JSON array.
 */
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Storage;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	public class SdkStorageTests
	{
		/// <summary>
		/// Each call builds the SDK on a new folder with new preferences, so tests share no blobs.
		/// The blob id is keyed by this session's player id and the name "save".
		/// </summary>
		static StorageServiceBase LoggedInStorage(out BlobId blobId)
		{
			SdkServices sdk = new SdkServices(SdkServices.NewFolder(), new SdkPreferences());
			sdk.LogIn();
			sdk.m_Monitor.EndMonitoring();
			blobId = new BlobId(sdk.m_Client.Session.PlayerId, "save");
			return sdk.Storage();
		}

		[Fact]
		public void ABlobIsSavedReadBackAndDeleted()
		{
			BlobId blobId;
			StorageServiceBase storage = LoggedInStorage(out blobId);

			CasResult created = storage.CreateBlob(blobId, BlobType.Regular, "{\"level\":3}", null).Result;
			Assert.True(created.IsSuccessful);
			BlobDataResult read = storage.GetBlob(blobId, BlobType.Regular).Result;
			Assert.Equal("{\"level\":3}", read.Blob.Blob);
			// The Cas read back is the one creation returned, so the read's Cas can be handed
			// straight to SaveBlob.
			Assert.Equal(created.Cas, read.Blob.Cas);

			CasResult saved = storage.SaveBlob(blobId, "{\"level\":4}", read.Blob.Cas, false, null).Result;
			Assert.True(saved.IsSuccessful);
			// A successful save moves the Cas on, which is what makes the earlier one stale.
			Assert.NotEqual(created.Cas, saved.Cas);
			Assert.Equal("{\"level\":4}", storage.GetBlob(blobId, BlobType.Regular).Result.Blob.Blob);

			// The delete presents the latest Cas, the one from the save rather than from creation.
			Result<StorageError> deleted = storage.DeleteBlob(blobId, BlobType.Regular, saved.Cas).Result;
			Assert.True(deleted.IsSuccessful);
			BlobDataResult gone = storage.GetBlob(blobId, BlobType.Regular).Result;
			Assert.False(gone.IsSuccessful);
			// A deleted blob reads as a failure with DoesNotExist, not as an empty blob.
			Assert.Equal(StorageError.DoesNotExist, gone.ErrorInfo.Error);
		}

		[Fact]
		public void ASaveWithAStaleCasIsRefused()
		{
			BlobId blobId;
			StorageServiceBase storage = LoggedInStorage(out blobId);

			Cas first = storage.CreateBlob(blobId, BlobType.Regular, "a", null).Result.Cas;
			Assert.True(storage.SaveBlob(blobId, "b", first, false, null).Result.IsSuccessful);

			// first is stale here because the save just above replaced it with a new Cas.
			CasResult stale = storage.SaveBlob(blobId, "c", first, false, null).Result;
			Assert.False(stale.IsSuccessful);
			Assert.Equal(StorageError.CasMismatch, stale.ErrorInfo.Error);

			Result<StorageError> staleDelete = storage.DeleteBlob(blobId, BlobType.Regular, first).Result;
			Assert.Equal(StorageError.CasMismatch, staleDelete.ErrorInfo.Error);
			// Both refusals leave the text from the last good save, "b", in place.
			Assert.Equal("b", storage.GetBlob(blobId, BlobType.Regular).Result.Blob.Blob);
		}

		[Fact]
		public void AppendsGrowTheAppendBlob()
		{
			BlobId blobId;
			StorageServiceBase storage = LoggedInStorage(out blobId);

			// NewLength counts entries, not characters: "first" gives 1 and "second" gives 2, with
			// no CreateBlob call beforehand.
			Assert.Equal(1, storage.AppendToBlob(blobId, "first", null).Result.NewLength);
			Assert.Equal(2, storage.AppendToBlob(blobId, "second", null).Result.NewLength);
			Assert.Equal("[\"first\",\"second\"]", storage.GetBlob(blobId, BlobType.Append).Result.Blob.Blob);
		}
	}
}
