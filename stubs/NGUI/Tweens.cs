// Stand-in for NGUI's animation parts (RealTime, UITweener and its tweens, SpringPosition, UISpriteAnimation, UIPlayAnimation, AnimationOrTween): values move with the engine's time and finish callbacks run at the end.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}

// Runs from `from` to `to` over `duration` (after `delay`) while enabled, forward or in reverse;
// a Once tween disables itself at its end and runs onFinished.
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	[NonSerialized] bool mStarted;
	[NonSerialized] float mStartTime, mFactor, mDirection = 1f;


	void Update()
	{
		float t = ignoreTimeScale ? RealTime.time : Time.time;
		if (!mStarted) { mStarted = true; mStartTime = t + delay; }
		if (t < mStartTime) return;
		mFactor += mDirection * (ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime) / Mathf.Max(duration, 1e-5f);
		if (style == Style.Loop && mFactor > 1f) mFactor -= (float)Math.Floor(mFactor);
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mDirection = -mDirection;
		}
		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		const float hp = (float)Math.PI * 0.5f;
		if (method == Method.EaseIn) f = 1f - (float)Math.Sin(hp * (1f - f));
		else if (method == Method.EaseOut) f = (float)Math.Sin(hp * f);
		else if (method == Method.EaseInOut) f = f - (float)Math.Sin(4f * hp * f) / (4f * hp);
		OnUpdate(f, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Gets or adds the tween on go and starts it afresh, forward, once.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float f, bool isFinished) { transform.localPosition = Vector3.LerpUnclamped(from, to, f); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate(float f, bool isFinished) { transform.localScale = Vector3.LerpUnclamped(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return comp;
	}
}

// Turns through the Euler angles from `from` to `to`.
public class TweenRotation : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float f, bool isFinished) { transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, f)); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = go.transform.localRotation.eulerAngles;
		comp.to = rot.eulerAngles;
		return comp;
	}
}

// The alpha of the object's widget, or of its panel.
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	public float value
	{
		get { UIWidget w = GetComponent<UIWidget>(); if (w != null) return w.alpha; UIPanel p = GetComponent<UIPanel>(); return p != null ? p.alpha : 1f; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; else { UIPanel p = GetComponent<UIPanel>(); if (p != null) p.alpha = value; } }
	}

	protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return comp;
	}
}

// Pulls the local position towards target, faster with more strength, and stops (disabled) on arrival.
public class SpringPosition : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 p = transform.localPosition;
		float k = 1f - (float)Math.Exp(-strength * Mathf.Min(RealTime.deltaTime, 1f));
		p = Vector3.LerpUnclamped(p, target, k);
		if ((target - p).sqrMagnitude < 1e-4f) { p = target; enabled = false; }
		transform.localPosition = p;
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

// Shows the frames of the sprite's atlas whose names start with namePrefix, framesPerSecond of them a
// second. The game's own additions: mDelay (seconds to wait before the frames run), Play(float)
// (plays from that time), duration (the length of one run) and mCallback (called when a run that does
// not loop ends).
public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = "";
	public int framesPerSecond = 30;
	public bool loop = true;
	public float mDelay;
	public Action mCallback;
	[NonSerialized] List<string> mNames;
	[NonSerialized] string mNamesPrefix;
	[NonSerialized] UIAtlas mNamesAtlas;
	[NonSerialized] bool mActive = true;
	[NonSerialized] float mTime;
	[NonSerialized] int mIndex = -1;

	public bool isPlaying { get { return mActive; } }
	public int frames { get { return Names().Count; } }
	public float duration { get { return framesPerSecond > 0 ? (float)frames / framesPerSecond : 0f; } }

	List<string> Names()
	{
		UISprite sprite = GetComponent<UISprite>();
		UIAtlas atlas = sprite != null ? sprite.atlas : null;
		if (mNames == null || mNamesPrefix != namePrefix || mNamesAtlas != atlas) RebuildSpriteList();
		return mNames;
	}

	public void RebuildSpriteList()
	{
		UISprite sprite = GetComponent<UISprite>();
		mNamesAtlas = sprite != null ? sprite.atlas : null;
		mNamesPrefix = namePrefix;
		mNames = new List<string>();
		List<UISpriteData> list = mNamesAtlas != null ? mNamesAtlas.GetSprites(namePrefix) : null;
		if (list != null) foreach (UISpriteData sd in list) mNames.Add(sd.name);
	}

	public void ResetToBeginning()
	{
		mActive = true;
		mTime = 0f;
		mIndex = -1;
		ShowFrame(0);
	}

	public void Play(float time)
	{
		enabled = true;
		mActive = true;
		mTime = time;
	}

	void Update()
	{
		if (!mActive) return;
		float dt = RealTime.deltaTime;
		if (mDelay > 0f) { mDelay -= dt; return; }
		List<string> names = Names();
		if (names.Count == 0 && loop) return;
		mTime += dt;
		int i = framesPerSecond > 0 ? (int)(mTime * framesPerSecond) : 0;
		if (i >= names.Count && !loop)
		{
			mActive = false;
			ShowFrame(names.Count - 1);
			if (mCallback != null) mCallback();
			return;
		}
		ShowFrame(names.Count > 0 ? i % names.Count : 0);
	}

	void ShowFrame(int i)
	{
		List<string> names = Names();
		if (i < 0 || i >= names.Count || i == mIndex) return;
		mIndex = i;
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null) sprite.spriteName = names[i];
	}
}

// Plays the Animator's state clipName (the one given, or the first under this object) in playDirection
// (Reverse: from its end, backwards); Play(false) plays it the other way.
public class UIPlayAnimation : MonoBehaviour
{
	public Animator animator;
	public string clipName = "";
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;

	public void Play(bool forward)
	{
		Animator a = animator != null ? animator : GetComponentInChildren<Animator>();
		if (a == null) return;
		int dir = forward ? (int)playDirection : -(int)playDirection;
		a.enabled = true;
		a.speed = dir < 0 ? -Mathf.Abs(a.speed) : Mathf.Abs(a.speed);
		a.Play(clipName, 0, dir < 0 ? 1f : 0f);
	}
}
