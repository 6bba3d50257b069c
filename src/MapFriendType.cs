/// <summary>
/// Seven map friend kinds, numbered zero to six in declaration order.
/// </summary>
public enum MapFriendType
{
	ball_balance, 
	ball_bounce,
	eat, 
	stick_sit, 
	jumper,
	juggler,
	character
}
