/// <summary>
/// The player statistics that live-ops goals count. Daily challenge config names a StatType by
/// its name ("StatType": "CollectAnyGem"), so the names are part of the config format.
/// </summary>
public class Stat
{
	public enum StatType
	{
		None,
		CollectSingleGem,
		DestroyBlockers,
		TriggerColorBombs,
		CollectAnyGem,
		TriggerFrostingPoppers,
		CompleteLevels,
		EarnStars,
		EarnPoints,
		BreakCages,
		ActivateLineBoosters,
		ActivateBombs,
		CreateFrostingPopperWithStack,
		CombinePowerups,
		SendFriendHearts,
		HelpFriendsWithLifeLine,
	}
}
