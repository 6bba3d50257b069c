/// <summary>
/// Cutscene type for a level: None as zero, then Intro and Outro.
/// </summary>
public enum eLevelCutsceneType
{
    None,
    Intro,
    Outro
}
