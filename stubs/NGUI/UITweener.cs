// Stands in for the NGUI plug-in: UITweener, the base of the tweens; while enabled it moves its factor through the frames in Update and applies it.
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;

	const float Epsilon = 0.0001f;

	bool mStarted;
	float mStartTime;
	float mLastTime;
	float mDuration;
	float mAmountPerDelta = 1000f;
	float mFactor;

	// Factor change per second: positive forward, negative in reverse.
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	public Direction direction
	{
		get { return amountPerDelta < 0f ? Direction.Reverse : Direction.Forward; }
	}

	protected virtual void Start()
	{
		Update();
	}

	// Time spent disabled does not count.
	protected virtual void OnEnable()
	{
		mLastTime = ignoreTimeScale ? Time.unscaledTime : Time.time;
	}

	protected virtual void Update()
	{
		float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = now + delay;
			mLastTime = now;
		}
		if (now < mStartTime)
		{
			return;
		}
		// The time since the last step, not counting any of the delay: a tween started in (or just before) frame k ends in frame k + duration * 60.
		float delta = now - Mathf.Max(mLastTime, mStartTime);
		mLastTime = now;
		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}
		if (style == Style.Once && (duration == 0f || (amountPerDelta > 0f ? mFactor > 1f - Epsilon : mFactor < Epsilon)))
		{
			mFactor = amountPerDelta < 0f ? 0f : 1f;
			Sample(mFactor, true);
			enabled = false;
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
		}
		OnUpdate(val, isFinished);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
		{
			mAmountPerDelta = -mAmountPerDelta;
		}
		enabled = true;
	}

	// Back to the start of the current direction: factor 0 when playing forward, 1 in reverse; the delay counts again from now.
	public void ResetToBeginning()
	{
		float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
		mStarted = true;
		mStartTime = now + delay;
		mLastTime = now;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
