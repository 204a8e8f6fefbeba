using UnityEngine;

public class CoinPosition : MonoBehaviour {
	public static Vector2 position;
	// Use this for initialization
	void Start () {
		// Published statically; it holds the last started instance's local position.
		position = this.transform.localPosition;
	}
	
	void Update () {
	}
}
