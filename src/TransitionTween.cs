/*
 * A position tween that moves its object between its scene spot and a point past the screen edge,
 * with isOffscreen choosing the direction of each Play.
 */
using UnityEngine;

public class TransitionTween : TweenPosition {
	
	public bool isOffscreen = false;
	public float heightDifference = 0.0f;
	public bool autoInit = true;
	// Use this for initialization
	void Start () {
		// With autoInit, from is put half a screen plus heightDifference away, on the same side as
		// to; for example, height 960 and difference 100 give from.y 580, or -580 when to.y is
		// negative. A heightDifference of 0 is replaced by the first child's y scale.
		if (autoInit) {
			isOffscreen = false;
			to = gameObject.transform.localPosition;
			from = to;
			if (heightDifference == 0.0f) {
				heightDifference = gameObject.transform.GetChild(0).transform.localScale.y;
			}
			from.y = Screen.height/2.0f + heightDifference;
			if (to.y < 0.0f) {
				from.y = -from.y;
			}
		}
		BeginEnterScreen();
	}
	
	// Update is called once per frame
	void Update () {}
	
	/// <summary>
	/// Both methods play in the direction given by the flag before the call, then set the flag.
	/// </summary>
	public void BeginEnterScreen() {
		Play(isOffscreen);
		isOffscreen = false;
	}
	
	public void BeginExitScreen() {
		Play(isOffscreen);
		isOffscreen = true;
	}
	
	public void ToggleTransition() {
		if (isOffscreen) {
			BeginEnterScreen();
		}
		else {
			BeginExitScreen();
		}
	}
}
