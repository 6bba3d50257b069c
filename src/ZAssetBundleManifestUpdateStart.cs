/// <summary>
/// Raised by ZAssetBundleSystem when it starts reading the bundle manifest again.
/// </summary>
public class ZAssetBundleManifestUpdateStart : ZGameEvent
{
	public ZAssetBundleManifestUpdateStart()
	{
	}
}
