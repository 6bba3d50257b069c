/// <summary>
/// The story characters; None is 0. NOCHARACTER is the climbers' name for None.
/// </summary>
public enum CharacterType
{
	None,
	Chef,
	SousChef,
	Rival,
	NOCHARACTER = None
}
