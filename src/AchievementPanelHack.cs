using UnityEngine;

/// <summary>
/// Puts the panel back at x 25 on every frame it has drifted away.
/// </summary>
public class AchievementPanelHack : MonoBehaviour {

	private int x = 25;
	private Vector3 temp = new Vector3();

	// Update is called once per frame
	void Update () {
		// keep the panel in the correct x position.
		if (transform.localPosition.x != x) {
			temp = transform.localPosition;
			temp.x = x;
			transform.localPosition = temp;
		}
	}
}
