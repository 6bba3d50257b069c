/// <summary>
/// Parameter types for Mecanim events, with None as zero, so an unset type reads as None.
/// </summary>
public enum MecanimEventParamTypes 
{	
	None,
	Int32,
	Float,
	String,
	Boolean,
}
