/*
 * Copies the inspector-tunable weights into static fields every frame, so starfish code can read
 * them without a reference; until this runs, the statics keep their defaults.
 */
using UnityEngine;

public class StarfishControl : MonoBehaviour
{
	public float radiusWeight = 4;
	public float deltaAngleWeight = 0.4f;
	public float maxSpeedWeight = 4;
	public float decelRate = 1;
	
	
	public static float radiusWeight1 = 4;
	public static float deltaAngleWeight1 = 0.4f;
	public static float maxSpeedWeight1 = 4;
	public static float decelRate1 = 1;
	// Update is called once per frame
	void Update ()
	{
		radiusWeight1 = radiusWeight;
		deltaAngleWeight1 = deltaAngleWeight;
		maxSpeedWeight1 = maxSpeedWeight;
		decelRate1 = decelRate;
	}
}
