/// <summary>
/// Raised by ZAssetBundleSystem once a new bundle manifest is in place.
/// </summary>
public class ZAssetBundleManifestUpdateComplete : ZGameEvent
{
	public ZAssetBundleManifestUpdateComplete()
	{
	}
}
