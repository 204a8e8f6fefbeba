// Stand-in for NGUI's UISlider and UICheckbox (NGUI is not available here).
using System;
using UnityEngine;

public class UISlider : MonoBehaviour {
	float value = 1f;

	public float sliderValue {
		get { return value; }
		set { this.value = Math.Clamp(value, 0f, 1f); }
	}

	// Tells the slider's object its value, as NGUI does when the thumb is redrawn.
	public void ForceUpdate() {
		gameObject.SendMessage("OnSliderChange", value);
	}
}

public class UICheckbox : MonoBehaviour {
	UISprite mark;
	bool isCheckedNow;

	// The tick sprite is set in the missing scene; here a blank child "Checkmark" stands for it.
	public UISprite checkSprite {
		get {
			if (mark == null) {
				GameObject o = Engine.Placeholder("Checkmark");
				o.transform.parent = transform;
				if (!gameObject.active) o.SetActiveRecursively(false);
				mark = o.AddComponent<UISprite>();
			}
			return mark;
		}
		set { mark = value; }
	}

	bool started;

	// A new value is announced to the checkbox's object with OnActivate(value) once the checkbox has
	// started; before that it is only kept, and Start announces the value it starts with.
	public bool isChecked {
		get { return isCheckedNow; }
		set {
			if (value == isCheckedNow) return;
			isCheckedNow = value;
			if (started) gameObject.SendMessage("OnActivate", value);
		}
	}

	void Start() {
		started = true;
		gameObject.SendMessage("OnActivate", isCheckedNow);
	}

	// A click toggles the box; a disabled checkbox ignores clicks (StoreItemButton relies on it).
	void OnClick() {
		if (enabled) isChecked = !isChecked;
	}
}
