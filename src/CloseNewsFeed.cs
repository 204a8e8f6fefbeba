/*
 * On click, asks the UI manager to remove the news feed.
 */
using UnityEngine;

public class CloseNewsFeed : MonoBehaviour {

	void OnClick() {
		tfMain.uiManager.RemoveNewsFeed();
	}
}
