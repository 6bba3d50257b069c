/// <summary>
/// Two UI action kinds, with SwitchTo as zero, the default.
/// </summary>
public enum UIActionTypes
{
    SwitchTo,
    Action
}
