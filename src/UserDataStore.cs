/// <summary>
/// Bit flags where LocalAndServer is 3, the combination of Local 1 and Server 2.
/// </summary>
public enum UserDataStore
{
    Local           = 0x01
,	Server          = 0x02
,	LocalAndServer  = Local | Server
}
