/// <summary>
/// Three parameter types for event conditions, with Int as zero, then Float and Boolean.
/// </summary>
public enum EventConditionParamTypes
{
	Int,
	Float,
	Boolean,
}
