/// <summary>
/// Three ticket alert kinds, with ChallengeAvailable as zero.
/// </summary>
public enum TicketAlert
{
	ChallengeAvailable,
	ChapterUnlocked,
	GoToGate
}
