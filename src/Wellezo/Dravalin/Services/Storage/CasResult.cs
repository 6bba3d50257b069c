/*
 * Wraps a single Cas on success, or a StorageError, in which case Cas keeps its default value.
 */
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Storage
{
	public class CasResult : Result<StorageError>
	{
		public CasResult(Cas value) : base()
		{
			this.Cas = value;
		}

		public CasResult(ErrorInfo<StorageError> error) : base(error)
		{
		}

		public Cas Cas { get; private set; }
	}
}
