/// <summary>
/// Receives a stat increment as a double, plus optional int and string extra data.
/// </summary>
public interface IStatListener
{
    void UpdateListener(double dValueIncrement, int nIntExtraData, string sStringExtraData);
}
