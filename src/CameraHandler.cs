/*
 * Scrolls the main camera vertically over the map from touch input. The listeners queue input
 * events, and Update drains the queue once per frame. Null entries mark touch start or stop and
 * step the Start, Middle, End state, while move events supply the latest screen-ratio y.
 * UpdateCameraPosition turns the change into a velocity by gesture type, damps it after release,
 * and clamps the camera between m_MinBounds and m_MaxBounds, which UpdateYLimits sets. It then
 * notifies parallax objects, ambient light and the upper-limit delegate. RestartPosition and
 * MoveToChefCR jump or ease to a node or the chef and discard pending input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class CameraHandler : MonoBehaviour
{
	#region Delegates
	public delegate void UpperLimitReachedDelegate();
	#endregion Delegates

	#region Enum
	private enum GestureType
	{
		Hold,
		SlowSwipe,
		FastSwipe,
	}

	private enum InputMoveType
	{
		Start,
		Middle,
		End
	}
	#endregion Enum

	#region Fields
	/// <summary>
	/// Set in Awake; the static debug-menu setters write through it, so they work only after Awake.
	/// </summary>
	private static CameraHandler instance;


	#region Camera Y Limits
	public float m_LastBoundsOffset = -300f;
	public float m_BoundsOffset = -22f;
	public float m_LevelOffset = -17f;
	public float m_FirstLevelOffset = -40f;
	#endregion Camera Y Limits

	#region Drag Motion
	public float m_FingerHoldStopTimer = 0.3f;
	public float m_FingerHoldDampingFactor = 0.95f;
	public float m_MaxCameraSpeed = 5f;
	#endregion Drag Motion

	#region Debug
	bool m_isFirstMovement = true;
	#endregion Debug

	#region Gesture Detection
	public float m_SlowSwipeSpeedThreshold = 0.001f;
	public float m_FastSwipeSpeedThreshold = 2f;
	#endregion Gesture Detection

	#region Easing Decelaration
	[Range(0f,1f)]
	public float m_velocityDampingFactor = 0.05f;
	#endregion Easing Decelaration

	#region Easing Acceleration
	public float m_accelerationFactor = 2f;
	#endregion Easing Acceleration

	#region Sound
	public float m_SoundEffectInterval = 0.5f;
	#endregion Sound

	private InputMoveType m_InputType = InputMoveType.Start;
	[NonSerialized]
	public float m_MinBounds;
	[NonSerialized]
	public float m_MaxBounds;
	private float m_PrevScreenPos;
	private float m_NewScreenPos;
	/// <summary>
	/// Null entries stand for start and stop events, so they stay in order with moves.
	/// </summary>
	private Queue<InputMoveEvent> m_MoveQueue;

	private float m_newDeltaPos;

	private float m_stopTimer;
	private float m_Vel;
	private float m_LastSoundTime;

	private ZEventBank m_EventBank;

	#region Bounds Event Handle
	private UpperLimitReachedDelegate m_pUpperLimitReachedDelegate;
	#endregion Bounds Event Handle

	#region DebugMenu
	private static DebugMenuDelegate<float> slowSwipeSetter = (f) => instance.m_SlowSwipeSpeedThreshold = f;
	private static DebugMenuDelegate<float> fastSwipeSetter = (f) => instance.m_FastSwipeSpeedThreshold = f;
	private static DebugMenuDelegate<float> holdTimeSetter = (f) => instance.m_stopTimer = f;
	private static DebugMenuDelegate<float> moveThreshSetter = (f) => InputTracker.Get.SetMovementThreshold(f);
	private static DebugMenuDelegate<float> maxSpeedSetter = (f) => instance.m_MaxCameraSpeed = f;
	private static DebugMenuDelegate<float> accelerationSetter = (f) => instance.m_accelerationFactor = f;
	#endregion DebugMenu

	#endregion Fields

	#region Properties

	private Camera m_Camera
	{
		get { return Camera.main; }
	}

	#endregion Properties

	private void OnInputStartEvent(InputStartEvent e)
	{
		m_MoveQueue.Enqueue(null);
	}

	private void OnInputStopEvent(InputStopEvent e)
	{
		m_MoveQueue.Enqueue(null);
	}

	/// <summary>
	/// Moves are dropped while a modal dialog or ad is showing, but start and stop markers are
	/// still queued.
	/// </summary>
	private void OnInputMoveEvent(InputMoveEvent e)
	{
		if (!UIGlobal.instance.isModalDialogActive() && !AdSystemGame.IsPlaying())
		{
			m_MoveQueue.Enqueue(e);
		}
	}

	/// <summary>
	/// OnDisable removes these listeners, so input is queued only while the component is enabled.
	/// </summary>
	private void OnEnable()
	{
		this.m_MoveQueue = new Queue<InputMoveEvent>();
		
		m_EventBank = new ZEventBank(new ZEventBank.ListenerSet[]
		{
			ZEventBank.Listener<InputStartEvent>(this.OnInputStartEvent),
			ZEventBank.Listener<InputStopEvent>(this.OnInputStopEvent),
			ZEventBank.Listener<InputMoveEvent>(this.OnInputMoveEvent)
		});
	}

	private void OnDisable()
	{
		this.m_EventBank.RemoveAll();
	}
	
	public void Awake()
	{
		this.m_MoveQueue = new Queue<InputMoveEvent>();
		
		this.m_PrevScreenPos = 0.0f;
		instance = this;
		AddDebugMenuItems();
	}


	private static void AddDebugMenuItems()
	{
		DebugMenu.AddFloat("Camera/SlowSwipe",0.0001f,0.0f,0.3f,slowSwipeSetter);
		DebugMenu.AddFloat("Camera/FastSwipe",0.88f,0.0f,5f,fastSwipeSetter);
		DebugMenu.AddFloat("Camera/HoldTime",0.20f,0.0f,0.4f,holdTimeSetter);
		DebugMenu.AddFloat("Camera/MoveThresh",0.000001f,0.0f,0.5f,moveThreshSetter);
		DebugMenu.AddFloat("Camera/MaxSpeed",4.5f,0.0f,6.0f,maxSpeedSetter);
		DebugMenu.AddFloat("Camera/AccelerationFactor",1.0f,0.0f,2.0f,accelerationSetter);
	}

	/// <summary>
	/// Adds the UpperLimitReachedDelegate which will be triggered when
	/// the camera can no longer scroll up.
	/// </summary>
	/// <param name="pDelegate">P delegate.</param>
	public void AddUpperLimitReachedDelegate(UpperLimitReachedDelegate pDelegate)
	{
		m_pUpperLimitReachedDelegate += pDelegate;
	}

	#region Position
	#region Camera Move

	/// <summary>
	/// Works on the absolute speed: above the fast threshold is a fast swipe, above the slow one a
	/// slow swipe, and anything else a hold. With 0.001 and 2, a speed of 0.5 is a slow swipe.
	/// </summary>
	private GestureType GetGestureType(float swipeSpeed)
	{
		swipeSpeed = Mathf.Abs(swipeSpeed);
		if (swipeSpeed > m_SlowSwipeSpeedThreshold)
		{
			if (swipeSpeed > m_FastSwipeSpeedThreshold)
			{
				return GestureType.FastSwipe;
			}
			return GestureType.SlowSwipe;
		}
		return GestureType.Hold;
	}

	private void SetCameraPosition(float y)
	{
		Vector3 pos = m_Camera.transform.position;
		pos.y = y;
		m_Camera.transform.position = pos;
		MapAmbientLightDriver.instance.UpdateColor();
	}

	/// <summary>
	/// Discards queued input and velocity, and the End state makes the next start marker begin a
	/// fresh drag. Level index 0 uses the first-level offset, and the result is clamped to the
	/// current bounds.
	/// </summary>
	public void RestartPosition(int nNodeIndex)
	{
		InputTracker.Get.SetMovementThreshold(0.00001f);
		m_MoveQueue.Clear();
		m_Vel = 0;
		m_InputType = InputMoveType.End;
		float y = m_Camera.transform.position.y;
		
		float posLevelOffset = (Game.Get.selected.levelIndex == 0 ? m_FirstLevelOffset : m_LevelOffset);
		
		y = Map.Get.GetYWorldPosRelativeToNode(nNodeIndex) + posLevelOffset;
		y = Mathf.Clamp(y, m_MinBounds, m_MaxBounds);

		SetCameraPosition(y);
		Map.Get.m_PlayerChef.transform.position = Map.Get.CalcWorldPos(Map.Get.m_fChefPos,Map.Get.m_vChefOffset, out Map.Get.m_ChefPositionValid);

		m_isFirstMovement = true;

		Map.Get.CalcViewSections(true);
		Map.Get.CalcViewSections(false);
	}

	public IEnumerator MoveToChefCR(float time)
	{
		InputTracker.Get.SetMovementThreshold(0.00001f);
		m_MoveQueue.Clear();
		m_Vel = 0;
		m_InputType = InputMoveType.End;
		float oldPos = m_Camera.transform.position.y;
		float vPos = m_Camera.transform.position.y;

		float posLevelOffset = (Game.Get.selected.levelIndex == 0 ? m_FirstLevelOffset : m_LevelOffset);

		vPos = Map.Get.m_PlayerChef.transform.position.y + posLevelOffset;
		vPos = Mathf.Clamp(vPos, m_MinBounds, m_MaxBounds);
		if (time <= 0)
		{
			SetCameraPosition(vPos);
		}
		else
		{
			float startingTime = Time.time;
			do
			{
				float timeRatio = AIUtils.Ratio(Time.time, startingTime, startingTime + time);
				if (timeRatio > 1)
				{
					break;
				}
				// Ease-out quad t(2 - t): at t = 0.5 the camera has covered 0.75 of the distance.
				timeRatio = -(timeRatio * timeRatio - 2.0f * timeRatio);
				
				float pos = (vPos - oldPos) * timeRatio + oldPos;
				SetCameraPosition(pos);
				yield return null;
			} while (true);
		}
		// Snaps to the exact target once the ratio passes 1, since the last eased frame can fall
		// short.
		SetCameraPosition(vPos);
		m_isFirstMovement = true;
		Map.Get.CalcViewSections(true);
		Map.Get.CalcViewSections(false);
	}
	#endregion Camera Move
	#endregion Position

	#region Vertical Boundaries
	/// <summary>
	/// Leaves the bounds unchanged when Map has no loaded sections. The first node gives the lower
	/// bound from its bottom, and the last node the upper bound from its top, using
	/// m_LastBoundsOffset when that is the last section.
	/// </summary>
	public void UpdateYLimits(LinkedList<Map.SectionData> SectionsLoaded)
	{
		if (Map.Get.m_SectionsLoaded == null || Map.Get.m_SectionsLoaded.Count == 0)
		{
			return;
		}
			
		//Sections are loaded and can continue for camera to limits
		var lastSection = Map.Get.m_SectionsLoaded.First.Value;
		var firstSection = Map.Get.m_SectionsLoaded.Last.Value;
			
		m_MinBounds = Map.Get.m_Chapters.TransformPoint(lastSection.vBottom).y + m_BoundsOffset;
		if (firstSection.mapWall.m_IsLastSection)
		{
			m_MaxBounds = Map.Get.m_Chapters.TransformPoint(firstSection.vTop).y + m_LastBoundsOffset;
		}
		else
		{
			m_MaxBounds = Map.Get.m_Chapters.TransformPoint(firstSection.vTop).y - m_BoundsOffset;
		}
	}
	#endregion Vertical Boundaries
	#region Update
	private void Update()
	{
		// Frame time is floored at 1/60 s before screen deltas are turned into speed.
		float dt = Mathf.Max(0.016666668f, Time.deltaTime);
		// Starts equal to the previous position, so a frame with no move events gives zero delta
		// and reads as a hold.
		m_NewScreenPos = m_PrevScreenPos;
			
		// During a wipe all queued input is thrown away and m_isFirstMovement stays set.
		if (UIGlobal.instance.inWipe)
		{
			m_MoveQueue.Clear();
			return;
		}
		
		FetchNewScreenPos();
		
		bool ChangedPosition = UpdateCameraPosition(m_PrevScreenPos, m_NewScreenPos, dt);
		
		if (ChangedPosition)
		{
			Map.Get.CalcViewSections(m_newDeltaPos>0);
		}
		m_isFirstMovement = false;
	}

	/// <summary>
	/// Null markers step End to Start and Middle to End and restart the hold timer. The first move
	/// after Start copies its position into m_PrevScreenPos, so the drag begins with zero delta.
	/// </summary>
	private void FetchNewScreenPos()
	{
		while (m_MoveQueue.Count > 0)
		{
                InputMoveEvent MoveEvent = m_MoveQueue.Dequeue();
            if (MoveEvent == null)
			{
				if (m_InputType == InputMoveType.End)
					m_InputType = InputMoveType.Start;
				else if (m_InputType == InputMoveType.Middle)
					m_InputType = InputMoveType.End;


				m_stopTimer = m_FingerHoldStopTimer;
				continue;
			}
			
			InputTracker.PosTime posTime = MoveEvent.posTime;
			
			if (posTime != null)
			{
				Vector3 point = posTime.m_vPos;
				m_NewScreenPos = InputTracker.Get.ScreenToRatio(point).y;
				if (m_InputType == InputMoveType.Start)
				{
					m_PrevScreenPos = this.m_NewScreenPos;
					m_InputType = InputMoveType.Middle;
				}
			}

		}

	}
	private bool UpdateCameraPosition(float fPrevPos, float fPos, float dt)
	{
		float vel = m_Vel;
		// Keep track of direction first
		if (m_InputType == InputMoveType.Middle)
		{
			float delta = fPrevPos - fPos;
			float swipeSpeed = delta / dt;
			GestureType currentGestureType = GetGestureType(swipeSpeed);
			switch (currentGestureType)
			{
				case GestureType.Hold:
				{
					// A hold damps velocity only once the stop timer, reset by each marker, has
					// run out. With 0.95, each such frame keeps 5% of the velocity.
					if(this.m_stopTimer<0)
					{
						vel = vel * (1 - this.m_FingerHoldDampingFactor);
					}
					break;
				}

				case GestureType.SlowSwipe:
				{
					vel = 2 * swipeSpeed;

					break;
				}

				case GestureType.FastSwipe:
				{
					if (Time.time > m_LastSoundTime + m_SoundEffectInterval)
					{
						m_LastSoundTime = Time.time;
					}

					// A swipe in the same direction adds to the current speed, while a reversal
					// restarts from twice the swipe speed.
					if (vel*swipeSpeed >= 0)
					{
						vel += m_accelerationFactor * 2 * swipeSpeed;
					}
					else
					{
						vel = 2 * swipeSpeed;
					}
					break;
				}
			}
			
			this.m_stopTimer -= dt;
			vel = Mathf.Clamp(vel, -m_MaxCameraSpeed, m_MaxCameraSpeed);
		}

		else if (vel != 0)
		{
			if (Mathf.Abs(vel) < 0.005f)
			{
				vel = 0;
			}
			else
			{
				vel = vel * (1 - this.m_velocityDampingFactor);
			}
		}
		else
		{
			return false;
		}
		m_Vel = vel;

		m_PrevScreenPos = this.m_NewScreenPos;
		// The velocity is in screen ratio per second; dt here and orthographicSize below turn it
		// into world units, so vel 1, dt 0.02 and size 10 move 0.2.
		m_newDeltaPos = vel * dt;

		// m_isFirstMovement forces one pass even with zero delta, so parallax and light refresh
		// after a reposition.
		if(m_newDeltaPos != 0 ||m_isFirstMovement)
		{
			float camPos = m_Camera.transform.position.y;
			float Bound1 = camPos + m_newDeltaPos * m_Camera.orthographicSize;
			bool upperLimit = false;
			if (Bound1 < m_MinBounds)
			{
				Bound1 = m_MinBounds;
			}
			else if (Bound1 > m_MaxBounds)
			{
				upperLimit = true;
				Bound1 = m_MaxBounds;
			}
			// Recomputed after clamping so the parallax objects receive the distance actually
			// moved.
			m_newDeltaPos = Bound1 - camPos;
			m_Camera.transform.Translate(0, m_newDeltaPos, 0);

			foreach (var obj in Map.Get.m_RegisteredMapParallaxObjects)
			{
				obj.CameraMoved(m_newDeltaPos);
			}
			
			MapAmbientLightDriver.instance.UpdateColor();
			bool changed = m_newDeltaPos != 0;
			// Fire event if the camera has been moved up to the stop of the chapter
			if (m_pUpperLimitReachedDelegate != null)
			{
				// Fires only when the clamp hit the upper bound and the camera still moved, so
				// resting at the top does not fire it every frame.
				if (upperLimit)
				{
					if (changed)
					{
						m_pUpperLimitReachedDelegate();
					}
				}
			}

			return changed;

		}
		return false;
	}

	#endregion Update
}
