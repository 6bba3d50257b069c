/*
 * Lists feedback kinds and offers a static Show taking one.
 */
using UnityEngine;

public class FeedbackUI : MonoBehaviour
{
	public enum EFeedbackTypes
	{
		LevelSuccess,
		LevelFail,
		Anytime
	}

	public static void Show( EFeedbackTypes eType ) {}
}
