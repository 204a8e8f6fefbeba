using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a transform list for inspector use; it has no behaviour.
/// </summary>
public class TestFish : MonoBehaviour {
	
	public List<Transform> transforms;
	
	void Start() {
			
	}
	
	
	// Update is called once per frame
	void Update () {
	}
}
