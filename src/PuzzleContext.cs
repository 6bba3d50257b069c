/*
 * Holds one puzzle session's custom level, progress, event, sharing flag and text overrides; each
 * reference field starts null, meaning not set.
 */
using System.Collections.Generic;

public class PuzzleContext {
	public CustomLevelProgression customProgression = null;
	public CustomLevelInfo activeCustomLevelInfo = null;
	public List<LevelProgress> customLevelProgress = null;
	public GameEvent activeEvent = null;
	public bool puzzleSharing = false;
	public string restaurantOverride = null;
	public string postGameSuccessOverride = null;
	public string shareBackgroundOverride = null;
	public string modeName = null;
	public string modeInstanceName = null;
	/// <summary>
	/// Has no initializer, so it starts at the enum's zero value.
	/// </summary>
	public ProgressTracking.LifeType lifeType;
}
