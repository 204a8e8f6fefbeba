/*
 * On click, tells SocialManager to disable GPG.
 */
using UnityEngine;

public class GPGInitNo : MonoBehaviour {

	void OnClick () {
		SocialManager.DisableGPG();
	}
}
