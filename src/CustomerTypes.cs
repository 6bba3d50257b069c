/// <summary>
/// Customer kinds with implicit values: Default is zero and the three sheep kinds follow.
/// </summary>
public enum CustomerTypes
{
    Default,
    SheepBaby,
    SheepMom,
    SheepElder
}
