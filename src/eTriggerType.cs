/// <summary>
/// Four trigger types numbered zero to three, with no as the default.
/// </summary>
public enum eTriggerType
{
    no,
    instant,
    post,
    postPassThru
}
