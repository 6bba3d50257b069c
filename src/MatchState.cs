/// <summary>
/// Reports a symbol, a match, or both (value 3 = 1|2).
/// </summary>
internal enum MatchState
{
	HasSymbol = 1,
	HasMatch,
	HasSymbolAndMatch
}
