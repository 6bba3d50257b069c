/*
 * Abstract package contract that exposes a storage service and requires disposal.
 */
using System;

namespace Wellezo.Dravalin.Services.Storage
{
	public abstract class StoragePackageBase : IDisposable, IStoragePackage
	{
		public abstract StorageServiceBase Service { get; }

		public abstract void Dispose();
	}
}
