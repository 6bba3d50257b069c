/// <summary>
/// Three emit modes, with Default as zero, then Upwards and Broadcast.
/// </summary>
public enum MecanimEventEmitTypes
{
	Default,
	Upwards,
	Broadcast,
}
