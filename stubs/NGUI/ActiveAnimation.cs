// Stands in for the NGUI plug-in: ActiveAnimation plays a legacy Animation's clip in real time, unaffected by Time.timeScale.
using AnimationOrTween;
using UnityEngine;

// The six-argument Play is this game's own variant of NGUI's: its last argument keeps the clip looping.
public class ActiveAnimation : MonoBehaviour
{
	Animation mAnim;
	string mClip;
	Direction mLastDirection = Direction.Reverse;
	DisableCondition mDisableDirection = DisableCondition.DoNotDisable;
	bool mLoop;
	float mBaseSpeed = 1f;
	bool mPlaying;

	public bool isPlaying
	{
		get { return mPlaying && mAnim != null && mAnim.IsPlaying(mClip); }
	}

	// Plays clipName (the default clip when empty) of anim. An inactive object plays only with EnableThenPlay, which activates it first.
	// Toggle plays the other way from the last play. A play that ends in the direction disableCondition names deactivates the object.
	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection, EnableCondition enableBeforePlay, DisableCondition disableCondition, bool loop)
	{
		if (anim == null)
		{
			return null;
		}
		if (!NGUITools.GetActive(anim.gameObject))
		{
			if (enableBeforePlay != EnableCondition.EnableThenPlay)
			{
				return null;
			}
			NGUITools.SetActive(anim.gameObject, true);
		}
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null)
		{
			aa = anim.gameObject.AddComponent<ActiveAnimation>();
		}
		aa.mAnim = anim;
		aa.mDisableDirection = disableCondition;
		aa.mLoop = loop;
		aa.Begin(clipName, playDirection);
		return aa;
	}

	void Begin(string clipName, Direction playDirection)
	{
		if (string.IsNullOrEmpty(clipName))
		{
			clipName = mAnim.clip != null ? mAnim.clip.name : null;
		}
		AnimationState state = clipName != null ? mAnim[clipName] : null;
		if (state == null)
		{
			Debug.LogWarning("ActiveAnimation: no clip " + clipName + " on " + mAnim.name);
			mPlaying = false;
			enabled = false;
			return;
		}
		if (playDirection == Direction.Toggle)
		{
			playDirection = mLastDirection == Direction.Forward ? Direction.Reverse : Direction.Forward;
		}
		if (clipName != mClip)
		{
			mBaseSpeed = Mathf.Abs(state.speed);
			if (mBaseSpeed == 0f)
			{
				mBaseSpeed = 1f;
			}
		}
		mClip = clipName;
		mLastDirection = playDirection;
		state.wrapMode = mLoop ? WrapMode.Loop : WrapMode.Once;
		mAnim.Play(clipName);
		if (playDirection == Direction.Forward && state.time >= state.length)
		{
			state.time = 0f;
		}
		if (playDirection == Direction.Reverse && state.time <= 0f)
		{
			state.time = state.length;
		}
		mPlaying = true;
		enabled = true;
		Drive(state, 0f);
	}

	void Update()
	{
		if (!mPlaying || mAnim == null)
		{
			enabled = false;
			return;
		}
		AnimationState state = mAnim[mClip];
		if (state == null || !mAnim.IsPlaying(mClip))
		{
			Finish();
			return;
		}
		Drive(state, Time.unscaledDeltaTime);
	}

	// Sets the state's speed so that the engine's scaled clock moves it at real-time pace; with time stopped, moves it here.
	void Drive(AnimationState state, float realDelta)
	{
		float speed = mBaseSpeed * (int)mLastDirection;
		float scale = Time.timeScale;
		if (scale > 0f)
		{
			state.speed = speed / scale;
		}
		else
		{
			state.speed = speed;
			float t = state.time + speed * realDelta;
			if (mLoop && state.length > 0f)
			{
				t = Mathf.Repeat(t, state.length);
			}
			state.time = Mathf.Clamp(t, 0f, state.length);
		}
	}

	void Finish()
	{
		mPlaying = false;
		enabled = false;
		AnimationState state = mAnim != null ? mAnim[mClip] : null;
		if (state != null)
		{
			state.speed = mBaseSpeed;
		}
		if ((int)mDisableDirection != 0 && (int)mDisableDirection == (int)mLastDirection)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}
