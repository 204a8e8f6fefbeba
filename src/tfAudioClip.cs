using UnityEngine;

public class tfAudioClip : MonoBehaviour {
	public AudioClip clip;
	// Use this for initialization
	void Start () {
		// The clip is replaced on the next line by the loaded resource.
		clip = new AudioClip();
		clip = (AudioClip)Resources.Load("Audio/IncomingTransmission");
	}
	
	/// <summary>
	/// Plays the clip once when NGUI sends OnClick to this object.
	/// </summary>
	void OnClick() {
		audio.clip = clip;
		audio.PlayOneShot(clip);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
