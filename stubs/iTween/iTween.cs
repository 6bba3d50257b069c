// Stands in for the iTween plug-in: Hash and RotateTo; a rotation runs over the frames as a component on the rotated object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// The enum lacks several of iTween's other curves, such as spring, easeOutBounce,
	/// easeOutElastic and easeInBack. An easetype naming one of them fails to parse below, so the
	/// rotation keeps easeOutExpo, where iTween would use that curve.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo
	}

	const float DefaultTime = 1f;
	const EaseType DefaultEase = EaseType.easeOutExpo;

	string mType;
	bool mIsLocal;
	float mTime;
	float mDelay;
	float mElapsed;
	EaseType mEase;
	Vector3 mFrom;
	Vector3 mTo;
	bool mStarted;

	// Pairs of name and value into a table: Hash("rotation", v, "time", 0.5f).
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			table.Add(args[i], args[i + 1]);
		}
		return table;
	}

	// Rotates target to the Euler angles given by "rotation" (a Vector3 or a Transform's angles) or "x", "y", "z",
	// over "time" seconds (or at "speed" degrees a second) after "delay", eased by "easetype", in world space unless "islocal".
	// A new rotation replaces one still running on the same object.
	public static void RotateTo(GameObject target, Hashtable args)
	{
		if (target == null || args == null)
		{
			return;
		}
		// Keys other than the ones read below, such as oncomplete, looptype or ignoretimescale,
		// are ignored in this stub. iTween, by contrast, calls its callbacks, repeats looped
		// tweens and can run on unscaled time.
		Hashtable a = Clean(args);
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.mType == "rotate")
			{
				Destroy(running);
				running.enabled = false;
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.mType = "rotate";
		tween.mIsLocal = a.Contains("islocal") && Convert.ToBoolean(a["islocal"]);
		Vector3 current = tween.mIsLocal ? target.transform.localEulerAngles : target.transform.eulerAngles;
		Vector3 to = current;
		if (a.Contains("rotation"))
		{
			object r = a["rotation"];
			if (r is Transform)
			{
				to = ((Transform)r).eulerAngles;
			}
			else if (r is Vector3)
			{
				to = (Vector3)r;
			}
		}
		if (a.Contains("x"))
		{
			to.x = Convert.ToSingle(a["x"]);
		}
		if (a.Contains("y"))
		{
			to.y = Convert.ToSingle(a["y"]);
		}
		if (a.Contains("z"))
		{
			to.z = Convert.ToSingle(a["z"]);
		}
		tween.mTo = to;
		tween.mDelay = a.Contains("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		if (a.Contains("speed"))
		{
			float speed = Convert.ToSingle(a["speed"]);
			float angle = Mathf.Max(Mathf.Abs(Mathf.DeltaAngle(current.x, to.x)), Mathf.Max(Mathf.Abs(Mathf.DeltaAngle(current.y, to.y)), Mathf.Abs(Mathf.DeltaAngle(current.z, to.z))));
			tween.mTime = speed > 0f ? angle / speed : 0f;
		}
		else
		{
			tween.mTime = a.Contains("time") ? Convert.ToSingle(a["time"]) : DefaultTime;
		}
		tween.mEase = DefaultEase;
		if (a.Contains("easetype"))
		{
			object e = a["easetype"];
			if (e is EaseType)
			{
				tween.mEase = (EaseType)e;
			}
			else
			{
				EaseType parsed;
				if (Enum.TryParse(e.ToString(), true, out parsed))
				{
					tween.mEase = parsed;
				}
			}
		}
	}

	static Hashtable Clean(Hashtable args)
	{
		Hashtable a = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args)
		{
			a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		return a;
	}

	void Update()
	{
		if (mElapsed < mDelay)
		{
			mElapsed += Time.deltaTime;
			return;
		}
		if (!mStarted)
		{
			mStarted = true;
			mFrom = mIsLocal ? transform.localEulerAngles : transform.eulerAngles;
			mElapsed = mDelay;
		}
		mElapsed += Time.deltaTime;
		float t = mTime > 0f ? Mathf.Clamp01((mElapsed - mDelay) / mTime) : 1f;
		float e = Ease(mEase, t);
		Vector3 angles = new Vector3(Lerp(mFrom.x, mTo.x, e), Lerp(mFrom.y, mTo.y, e), Lerp(mFrom.z, mTo.z, e));
		if (t >= 1f)
		{
			angles = mTo;
		}
		if (mIsLocal)
		{
			transform.localEulerAngles = angles;
		}
		else
		{
			transform.eulerAngles = angles;
		}
		if (t >= 1f)
		{
			enabled = false;
			Destroy(this);
		}
	}

	// Along the shorter way round.
	static float Lerp(float from, float to, float t)
	{
		return from + Mathf.DeltaAngle(from, to) * t;
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case EaseType.easeInOutSine: return 0.5f * (1f - Mathf.Cos(t * Mathf.PI));
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f)
				{
					return t;
				}
				return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
			default: return t;
		}
	}
}
