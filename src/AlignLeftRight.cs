using UnityEngine;

public class AlignLeftRight : MonoBehaviour {

	public bool alignLeft, alignRight;
	private float xOffset;

// Use this for initialization
	void Start () {
		// Only screens wider than 1.5 to 1 get shifted.
		float aspectRatio = (float)Screen.width/(float)Screen.height;

		if (aspectRatio > 1.5f) {
			xOffset = tfMain.cameraXOffset;
			if (alignLeft) {
				// if it's a left align we need it to move left...
				xOffset = -xOffset;
			}
			Vector3 tempPos = transform.localPosition;
			tempPos.x += xOffset;
			transform.localPosition = tempPos;
			UpdateTween();
		}
	}

	/// <summary>
	/// Moves the tween ends by the same offset so an animation does not pull the object back.
	/// </summary>
	private void UpdateTween() {
		TweenPosition tween = gameObject.GetComponent<TweenPosition>();
		if (tween != null) {
			tween.from.x += xOffset;
			tween.to.x += xOffset;
		}
	}

}
