/*
 * Describes one tutorial step as serializable settings, and Build turns its string board spot
 * lists into parallel CRPair arrays for later lookup.
 */
using System.Collections.Generic;

[System.Serializable]
public class PuzzleFTUESteps
{
	public enum eSteps
	{
		infoOn = 0,
		infoOff = 1,
		match3 = 2,
		unlockPowerup = 3,
		selectPowerup = 4,
		usePowerup = 5,
		placePowerup = 6,
		hintFTUE = 7,
		unused = 8,
		tapToActivate = 9,
		unlockAndSelectPowerup = 10,
		unlockPregamePowerup = 11,
	}

	public eSteps m_Step;
	public string m_Text;
	public float m_Delay;
	public string m_BoardCoords;
	public string[] m_BoardSpots;
	public string[] m_LitBoardSpots;
	public string m_Powerup;
	public string m_StepName;
	public bool m_MatchAny;
	public bool m_TapToContinue;
	public bool m_AllowInput;
	public List<FTUEFocusable.FTUEDimType> m_UndimmedList;
	public DisplayFTUEEvent.eParams m_InfoType;
	public bool m_Match3WaitForMoveFinished = true;
	public bool m_BackgroundDimmer = true;

	/// <summary>
	/// Stays null until Build fills it.
	/// </summary>
	public CRPair[] m_BoardSpotIndices { get; set; }

	public CRPair[] m_LitBoardSpotIndices { get; set; }

	/// <summary>
	/// Call after the string arrays are set; a null array yields an empty index array, and three
	/// spots give three CRPairs in the same order.
	/// </summary>
	public void Build()
	{
		int spotCount = m_BoardSpots == null ? 0 : m_BoardSpots.Length;
		m_BoardSpotIndices = new CRPair[spotCount];
		for (int i = 0; i < spotCount; i++)
		{
			m_BoardSpotIndices[i] = new CRPair(m_BoardSpots[i]);
		}

		// Lit spots are converted the same way but independently, so the two lists may differ in
		// length.
		int litCount = m_LitBoardSpots == null ? 0 : m_LitBoardSpots.Length;
		m_LitBoardSpotIndices = new CRPair[litCount];
		for (int i = 0; i < litCount; i++)
		{
			m_LitBoardSpotIndices[i] = new CRPair(m_LitBoardSpots[i]);
		}
	}
}
