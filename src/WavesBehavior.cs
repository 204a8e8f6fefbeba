/*
 * Scrolls a wave right each frame and moves it back by its layer's reset distance, so it loops.
 */
using UnityEngine;

public class WavesBehavior : MonoBehaviour {
	public static readonly float WAVE_AMPLITUDE = 6.0f;
	public static readonly float WAVE_DERIVATIVE_AMPLITUDE = .1f;
	public static readonly float WAVE_HEIGHT = 35.0f;
	
	public static readonly float MIDDLE_WAVE_ANGULAR_FREQUENCY = 60;
	
	public static float startPosition = 100;
	public static float resetPosition_a = 1565.0f;
	public static float resetPosition_b = 1880.0f;
	public static float resetPosition_c = 1704.0f;
	
	public Vector3 wavePosition;
	public float speed = 3.0f;
	public int waveLayer = 1;
	
	private void Start() {
		wavePosition = transform.position;
	}

	private void ResetWave(float amount) {
		wavePosition.Set(wavePosition.x - amount, wavePosition.y, wavePosition.z);
	}
	
	private void PushWave() {
		// Moves speed × 60 units per second; at the default speed of 3 that is 180 per second.
		float xValue = wavePosition.x + speed*MIDDLE_WAVE_ANGULAR_FREQUENCY*Time.deltaTime;
		wavePosition.Set(xValue, wavePosition.y, wavePosition.z);
		// Layer 1 wraps once x reaches 1465 (1565 − 100), dropping by 1565 to about -100; layers 2
		// and 3 use 1880 and 1704 the same way, and any other layer never wraps.
		switch (waveLayer) {
			case 1:
				if (wavePosition.x >= resetPosition_a - startPosition) {
					ResetWave(resetPosition_a);
				}
				break;
			case 2:
				if (wavePosition.x >= resetPosition_b - startPosition) {
					ResetWave(resetPosition_b);
				}
				break;
			case 3:
				if (wavePosition.x >= resetPosition_c - startPosition) {
					ResetWave(resetPosition_c);
				}
				break;
		}
	}
	
	private void Update() {
		PushWave();
		// The position lives in wavePosition and is written to the transform here, so any outside
		// move of the transform is overwritten next frame.
		transform.position = wavePosition;
	}
}
