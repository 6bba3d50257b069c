/*
 * Defines game events for earned stars, round end and puzzle teardown, plus a timer event that
 * counts played seconds against a limit and raises itself through ZEventSystem whenever either
 * changes.
 */
using UnityEngine;

public class StarEarnedEvent : ZGameEvent {
	public StarEarnedEvent( int nStarCount ) { starCount = nStarCount; }
	public int starCount { get; private set; }
};

public class PuzzleTimerEvent : ZGameEvent {
	public PuzzleTimerEvent( PuzzleLevel puzzleLevel ) {
		isTimedPuzzle = puzzleLevel.isTimed;
		// The limit starts at zero, so a timed level with a limit of 0 gets 1 and percentComplete
		// never divides by zero; untimed levels get int.MaxValue.
		AdjustTimeLimit( isTimedPuzzle ? Mathf.Max( 1, puzzleLevel.m_TimeLimit ) : int.MaxValue );
	}

	public int timePlayed { get; private set; }
	public int timeLimit { get; private set; }
	public int timeBought { get; private set; }
	public bool pause { get; private set; }
	public int pauseResumeDelay { get; private set; }
	public bool disableAdds { get; private set; }
	public bool isTimedPuzzle { get; private set; }

	//-------------------------------------------------------------------------
	public void BuyTime( int nSeconds ) { ++timeBought; disableAdds = false; AdjustTimeLimit( nSeconds ); }
	public void AdjustTimeLimit( int nAdj ) {
		if ( !disableAdds ) {
			timeLimit += nAdj;
			ZEventSystem.Raise( this );
		}
	}


	public void IncTimePlayed() {
		if ( !pause ) {
			// A resume delay swallows ticks: after PauseResume(2), the first two calls only count
			// the delay down to zero, and the third call adds a second.
			if ( --pauseResumeDelay < 0 ) {
				pauseResumeDelay = 0;
				++timePlayed;
				ZEventSystem.Raise( this );
			}
		}
	}
	public void Pause() { pause = true; }
	public void PauseResume( int nResumeDelay = 0 ) {
		if ( pause ) {
			pauseResumeDelay = nResumeDelay;
			pause = false;
		}
	}
	/// <summary>
	/// Freezes the limit at the time already played, so timedOut turns true once unpaused; a later
	/// BuyTime re-enables additions.
	/// </summary>
	public void DisableAdds() { disableAdds = true; timeLimit = timePlayed; }

	public bool timedOut { get { return !pause && timePlayed >=  timeLimit; } }
	public int timeLeft { get { return Mathf.Max( 0, timeLimit - timePlayed ); } }
	public float percentComplete { get { return Mathf.Clamp01( ((float)timePlayed) / ((float)timeLimit) ); } }
};

public class PuzzleRoundOverEvent : ZGameEvent {
	public PuzzleRoundOverEvent( Puzzle p ) { puzzle = p; }
	public Puzzle puzzle { get; private set; }
};

public class PuzzleDestroyedEvent : ZGameEvent {
	public PuzzleDestroyedEvent() { }
};
