/// <summary>
/// Six comparison modes for event conditions: equality, inequality and four ordered comparisons.
/// </summary>
public enum EventConditionModes
{
	Equal,
	NotEqual,
	GreaterThan,
	LessThan,
	GreaterEqualThan,
	LessEqualThan,
}
