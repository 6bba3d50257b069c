/// <summary>
/// Pause menu screens, with main as zero, the default.
/// </summary>
public enum PauseScreen
{
    main,
    sound,
    quitconfirm,
    retryconfirm
}
