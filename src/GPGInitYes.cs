/*
 * On click, starts SocialManager's first-time GPG initialisation.
 */
using UnityEngine;

public class GPGInitYes : MonoBehaviour {

	void OnClick () {
		SocialManager.FirstTimeGPGInit();
	}
}
