/*
 * Writes this object's x position each frame to a static field, which every instance overwrites.
 */
using UnityEngine;

public class Wave : MonoBehaviour {
	public static float middleWavePosition = 0.0f;
	private void Start() {
		
	}
	
	private void Update() {
		middleWavePosition = transform.position.x;
	}
}
