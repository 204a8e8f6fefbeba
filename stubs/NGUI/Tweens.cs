// Stand-in for NGUI's tweens, UITweener and TweenPosition/TweenScale/TweenColor (NGUI is not available here).
using System;
using UnityEngine;

// Runs while enabled: the factor moves from 0 (from) to 1 (to) over duration seconds of unscaled
// time, or back from 1 to 0 when played in reverse. At its end the tween disables itself and sends
// callWhenFinished (no argument) to eventReceiver, or to its own object when there is none.
// There is no scene data for from/to here, so a tween stays still until Play is first called.
public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float factor;
	bool forward = true;
	bool played;

	public void Play(bool forward) {
		this.forward = forward;
		played = true;
		enabled = true;
	}

	public void Reset() {
		factor = 0f;
	}

	void Update() {
		if (!played) return;
		float step = duration > 0f ? Time.realDeltaTime / duration : 1f;
		factor = forward ? Math.Min(1f, factor + step) : Math.Max(0f, factor - step);
		Apply(factor);
		if (forward ? factor < 1f : factor > 0f) return;
		enabled = false;
		if (!string.IsNullOrEmpty(callWhenFinished)) {
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(callWhenFinished);
		}
	}

	protected abstract void Apply(float factor);

	protected static float Lerp(float a, float b, float f) {
		return a + (b - a) * f;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float f) {
		transform.localPosition = new Vector3(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f));
	}
}

public class TweenScale : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float f) {
		transform.localScale = new Vector3(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f));
	}
}

// Tweens the colour of the widget on the same object, if there is one.
public class TweenColor : UITweener {
	public Color from;
	public Color to;

	protected override void Apply(float f) {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null) return;
		widget.color = new Color(Lerp(from.r, to.r, f), Lerp(from.g, to.g, f), Lerp(from.b, to.b, f), Lerp(from.a, to.a, f));
	}
}
