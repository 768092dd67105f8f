// Stand-in for NGUI's tweens (UITweener, TweenTransform, TweenAlpha, TweenColor; NGUI plug-in, not available
// here): each is a behaviour whose Update moves its value from 'from' to 'to' over 'duration' seconds of frame
// time, then disables itself and runs onFinished. Begin adds the tween to an object (or reuses the one there)
// and starts it from the object's current value.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	float mDirection = 1f;

	void Update()
	{
		mFactor += duration > 0f ? mDirection * Time.deltaTime / duration : mDirection;
		bool done = mFactor >= 1f || mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);
		if (!done) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	protected abstract void OnUpdate(float factor);

	/// Plays forward (towards 'to') or back (towards 'from') from where the tween stands.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.enabled = true;
		return comp;
	}
}

public class TweenTransform : UITweener
{
	Transform from;
	Transform to;
	Vector3 mStartPos;
	Quaternion mStartRot;

	protected override void OnUpdate(float factor)
	{
		if (to == null) return;
		transform.position = Vector3.Lerp(from != null ? from.position : mStartPos, to.position, factor);
		transform.rotation = Quaternion.Slerp(from != null ? from.rotation : mStartRot, to.rotation, factor);
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform to) { return Begin(go, duration, null, to); }

	public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
	{
		TweenTransform comp = Begin<TweenTransform>(go, duration);
		comp.from = from;
		comp.to = to;
		comp.mStartPos = go.transform.position;
		comp.mStartRot = go.transform.rotation;
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	float from = 1f;
	float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		UIRect rect = go.GetComponent<UIRect>();
		comp.from = rect != null ? rect.alpha : 1f;
		comp.to = alpha;
		return comp;
	}
}

public class TweenColor : UITweener
{
	Color from = Color.white;
	Color to = Color.white;

	protected override void OnUpdate(float factor)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		comp.from = w != null ? w.color : Color.white;
		comp.to = color;
		return comp;
	}
}
