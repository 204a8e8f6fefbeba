/*
 * Sets its UILabel to "build: " plus the bundleID held by the tfMain component on the main camera.
 */
using UnityEngine;

public class DisplayProjectBuild : MonoBehaviour {

	UILabel build;

	void Start() {
		build = this.GetComponent<UILabel>();
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		deviceID = Camera.mainCamera.GetComponent<tfMain>().bundleID;
		build.text = "build: " + deviceID;
	}

	void Update() {
	}
}
