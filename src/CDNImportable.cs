/// <summary>
/// A resource loaded from a CDN asset bundle that merges itself into the shipped data when
/// CDNResUpdater has loaded it.
/// </summary>
public interface CDNImportable
{
	void Import();
}
