/*
 * Input events built on ZGameEvent: start and stop markers with no data, a move event wrapping one
 * InputTracker.PosTime sample plus twist and spread values, and a gesture event carrying a gesture
 * kind with either start and end points or one amount.
 */
using UnityEngine;

//=============================================================================
public class InputStartEvent : ZGameEvent
{
  public InputStartEvent() {}
};

//=============================================================================
public class InputMoveEvent : ZGameEvent
{
  public InputMoveEvent(InputTracker.PosTime pt)
  {
    posTime = pt;
  }
  public InputTracker.PosTime posTime { get; private set; }

  /// <summary>
  /// Plain public fields rather than constructor-set properties, so these can be filled in after
  /// construction and stay zero otherwise.
  /// </summary>
  public float twistRad;    //twist
  public float spreadPct;   //pinch
};

//=============================================================================
public class InputStopEvent : ZGameEvent
{
  public InputStopEvent() {}
};

//=============================================================================
public class InputGestureEvent : ZGameEvent
{
  public enum eGesture { none, Swipe, SwipeU, SwipeD, SwipeL, SwipeR, Tap }

  public InputGestureEvent(eGesture e, Vector2 vStart, Vector2 vEnd)
  {
    gesture = e;
    start = vStart;
    end = vEnd;
  }

  /// <summary>
  /// For amount-based gestures; start and end stay Vector2.zero here, as amount stays zero with the
  /// other constructor.
  /// </summary>
  public InputGestureEvent(eGesture e, float fAmount)
  {
    gesture = e;
    amount = fAmount;
  }

  public eGesture gesture { get; private set; }
  public Vector2 start { get; private set; }
  public Vector2 end { get; private set; }
  public float amount { get; private set; }
};
