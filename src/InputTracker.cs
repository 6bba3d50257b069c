using UnityEngine;

// Turns the engine's pointer (the mouse, or the touches when there are any) into input events:
// InputStartEvent when a press begins, an InputMoveEvent at the press point and whenever the pointer
// has moved further than the movement threshold, InputStopEvent when it is released, and then an
// InputGestureEvent for a tap or a swipe. With two fingers down the move events also carry the
// twist and the spread between them. Positions are in screen pixels.
public class InputTracker : MonoBehaviour
{
	public class PosTime
	{
		public Vector3 m_vPos;
		public float m_fTime;

		public PosTime(Vector3 vPos, float fTime)
		{
			m_vPos = vPos;
			m_fTime = fTime;
		}
	}

	// Distances below are fractions of the screen (see ScreenToRatio); times are in seconds.
	public float m_fMovementThreshold = 0.00001f;
	public float m_fTapMaxDistance = 0.02f;
	public float m_fTapMaxTime = 0.5f;
	public float m_fSwipeMinDistance = 0.05f;
	public float m_fSwipeMaxTime = 1.0f;

	// A swipe whose direction is within this angle of an axis is up, down, left or right; one
	// nearer a diagonal is a plain Swipe.
	const float SWIPE_AXIS_DEGREES = 30.0f;

	private static InputTracker ms_Instance;

	private bool m_bDown;
	private bool m_bTouchInput;
	private int m_nFingerId;
	private PosTime m_StartPosTime;
	private PosTime m_LastPosTime;
	private float m_fFarthestFromStart;

	private bool m_bTwoFingers;
	private float m_fPrevFingerAngle;
	private float m_fPrevFingerDistance;

	public static InputTracker Get
	{
		get
		{
			if (ms_Instance == null)
			{
				GameObject go = new GameObject("InputTracker");
				DontDestroyOnLoad(go);
				ms_Instance = go.AddComponent<InputTracker>();
			}
			return ms_Instance;
		}
	}

	public void SetMovementThreshold(float fThreshold)
	{
		m_fMovementThreshold = fThreshold;
	}

	public Vector3 ScreenToRatio(Vector3 vScreen)
	{
		float fWidth = Mathf.Max(1, Screen.width);
		float fHeight = Mathf.Max(1, Screen.height);
		return new Vector3(vScreen.x / fWidth, vScreen.y / fHeight, vScreen.z);
	}

	void Awake()
	{
		if (ms_Instance == null)
		{
			ms_Instance = this;
		}
	}

	void OnDestroy()
	{
		if (ms_Instance == this)
		{
			ms_Instance = null;
		}
	}

	void Update()
	{
		if (Input.touchCount > 0 || (m_bDown && m_bTouchInput))
		{
			UpdateTouches();
		}
		else
		{
			UpdateMouse();
		}
	}

	private void UpdateMouse()
	{
		bool bHeld = Input.GetMouseButton(0);
		Vector3 vPos = Input.mousePosition;
		// A press and release inside one frame still makes a tap.
		if (!m_bDown && (bHeld || Input.GetMouseButtonDown(0)))
		{
			Begin(vPos, false);
		}
		if (m_bDown)
		{
			if (bHeld)
			{
				Move(vPos, false, 0f, 0f);
			}
			else
			{
				End(vPos);
			}
		}
	}

	private void UpdateTouches()
	{
		Touch[] touches = Input.touches;
		int nPrimary = -1;
		for (int i = 0; i < touches.Length; i++)
		{
			if (m_bDown && touches[i].fingerId == m_nFingerId)
			{
				nPrimary = i;
			}
		}

		if (!m_bDown)
		{
			if (touches.Length == 0)
			{
				return;
			}
			nPrimary = 0;
			m_nFingerId = touches[0].fingerId;
			Begin(touches[0].position, true);
		}
		else if (nPrimary < 0)
		{
			// The finger is gone without an Ended phase.
			End(m_LastPosTime.m_vPos);
			return;
		}

		Touch primary = touches[nPrimary];
		if (primary.phase == TouchPhase.Ended || primary.phase == TouchPhase.Canceled)
		{
			End(primary.position);
			return;
		}

		int nSecond = -1;
		for (int i = 0; i < touches.Length; i++)
		{
			if (i != nPrimary && touches[i].phase != TouchPhase.Ended && touches[i].phase != TouchPhase.Canceled)
			{
				nSecond = i;
				break;
			}
		}
		if (nSecond < 0)
		{
			m_bTwoFingers = false;
			Move(primary.position, false, 0f, 0f);
			return;
		}

		// Two fingers: the point between them moves, and their line turns and stretches.
		Vector2 vA = primary.position;
		Vector2 vB = touches[nSecond].position;
		Vector2 vLine = vB - vA;
		float fAngle = Mathf.Atan2(vLine.y, vLine.x);
		float fDistance = vLine.magnitude;
		float fTwist = 0f;
		float fSpread = 0f;
		if (m_bTwoFingers)
		{
			fTwist = Mathf.DeltaAngle(m_fPrevFingerAngle * Mathf.Rad2Deg, fAngle * Mathf.Rad2Deg) * Mathf.Deg2Rad;
			if (m_fPrevFingerDistance > 0f)
			{
				fSpread = fDistance / m_fPrevFingerDistance - 1f;
			}
		}
		m_bTwoFingers = true;
		m_fPrevFingerAngle = fAngle;
		m_fPrevFingerDistance = fDistance;
		Move((vA + vB) * 0.5f, fTwist != 0f || fSpread != 0f, fTwist, fSpread);
	}

	private void Begin(Vector3 vPos, bool bTouch)
	{
		m_bDown = true;
		m_bTouchInput = bTouch;
		m_bTwoFingers = false;
		m_fFarthestFromStart = 0f;
		m_StartPosTime = new PosTime(vPos, Time.unscaledTime);
		m_LastPosTime = m_StartPosTime;
		ZEventSystem.Raise(new InputStartEvent());
		// Listeners that test what was touched read the first move after a start, so a tap that
		// never moves still gets one at the press point.
		ZEventSystem.Raise(new InputMoveEvent(m_StartPosTime));
	}

	private void Move(Vector3 vPos, bool bForce, float fTwistRad, float fSpreadPct)
	{
		m_fFarthestFromStart = Mathf.Max(m_fFarthestFromStart, RatioDistance(vPos, m_StartPosTime.m_vPos));
		if (!bForce && RatioDistance(vPos, m_LastPosTime.m_vPos) <= m_fMovementThreshold)
		{
			return;
		}
		m_LastPosTime = new PosTime(vPos, Time.unscaledTime);
		InputMoveEvent e = new InputMoveEvent(m_LastPosTime);
		e.twistRad = fTwistRad;
		e.spreadPct = fSpreadPct;
		ZEventSystem.Raise(e);
	}

	private void End(Vector3 vPos)
	{
		Move(vPos, false, 0f, 0f);
		m_bDown = false;
		m_bTwoFingers = false;
		ZEventSystem.Raise(new InputStopEvent());

		PosTime endPosTime = new PosTime(vPos, Time.unscaledTime);
		InputGestureEvent.eGesture eGesture = CalcGesture(m_StartPosTime, endPosTime);
		if (eGesture != InputGestureEvent.eGesture.none)
		{
			ZEventSystem.Raise(new InputGestureEvent(eGesture, m_StartPosTime.m_vPos, endPosTime.m_vPos));
		}
	}

	private InputGestureEvent.eGesture CalcGesture(PosTime start, PosTime end)
	{
		float fDuration = end.m_fTime - start.m_fTime;
		if (m_fFarthestFromStart <= m_fTapMaxDistance)
		{
			return fDuration <= m_fTapMaxTime ? InputGestureEvent.eGesture.Tap : InputGestureEvent.eGesture.none;
		}

		Vector3 vDelta = ScreenToRatio(end.m_vPos) - ScreenToRatio(start.m_vPos);
		if (new Vector2(vDelta.x, vDelta.y).magnitude < m_fSwipeMinDistance || fDuration > m_fSwipeMaxTime)
		{
			return InputGestureEvent.eGesture.none;
		}

		float fAxis = Mathf.Tan(SWIPE_AXIS_DEGREES * Mathf.Deg2Rad);
		float fX = Mathf.Abs(vDelta.x);
		float fY = Mathf.Abs(vDelta.y);
		if (fY <= fX * fAxis)
		{
			return vDelta.x > 0f ? InputGestureEvent.eGesture.SwipeR : InputGestureEvent.eGesture.SwipeL;
		}
		if (fX <= fY * fAxis)
		{
			return vDelta.y > 0f ? InputGestureEvent.eGesture.SwipeU : InputGestureEvent.eGesture.SwipeD;
		}
		return InputGestureEvent.eGesture.Swipe;
	}

	private float RatioDistance(Vector3 vA, Vector3 vB)
	{
		Vector3 vDelta = ScreenToRatio(vA) - ScreenToRatio(vB);
		return new Vector2(vDelta.x, vDelta.y).magnitude;
	}
}
