// -------------------------------------------------------------------------
// Description: provides extensions methods to enum types for the User objects
public static class Extensions
{
	/// <summary>
	/// Flag test, so a store with both Server and Local bits set makes both IsServer and IsLocal
	/// true.
	/// </summary>
	public static bool IsServer(this UserDataStore eDataStore)
	{ return ((UserDataStore.Server & eDataStore) != 0); }

	public static bool IsLocal(this UserDataStore eDataStore)
	{ return ((UserDataStore.Local & eDataStore) != 0); }
}
