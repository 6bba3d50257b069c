/// <summary>
/// Three gift collection states, with locked as the zero default.
/// </summary>
public enum GiftCollect
{
	locked,
	collectible,
	collecting
}
