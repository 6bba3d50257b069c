/// <summary>
/// Gender values with nuetral as zero, the default, then male and female.
/// </summary>
public enum eGender
{
	nuetral,
	male,
	female
}
