/*
 * Pairs a blob's string content with the Cas value read alongside it.
 */
namespace Wellezo.Dravalin.Services.Storage
{
	public class BlobData
	{
		public BlobData(string blob, Cas cas)
		{
			this.Blob = blob;
			this.Cas = cas;
		}

		public string Blob { get; private set; }
		public Cas Cas { get; private set; }
	}
}
