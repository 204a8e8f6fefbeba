using UnityEngine;

public class GameCenterButton : MonoBehaviour {

	SocialManager socialManager;
	
	// Use this for initialization
	void Start () {
		// Needs an object named SocialManager in the scene when this starts.
		socialManager = GameObject.Find("SocialManager").GetComponent<SocialManager>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnClick () {
		socialManager.ShowHighScores();
	}
}
