/*
 * Builds the concrete StorageService once from the shared common package's Client and Settings and
 * exposes it; Dispose has no work to do.
 */
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Storage
{
	public class StoragePackage : StoragePackageBase
	{
		StorageServiceBase service;

		public StoragePackage(IServicesCommonPackage servicesCommon)
		{
			service = new StorageService(servicesCommon.Client, servicesCommon.Settings);
		}

		public override StorageServiceBase Service
		{
			get
			{
				return service;
			}
		}

		public override void Dispose()
		{

		}
	}

}
