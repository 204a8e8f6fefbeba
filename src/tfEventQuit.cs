using UnityEngine;

/// <summary>
/// Quit button; NGUI calls OnClick, which ends the application.
/// </summary>
public class tfEventQuit : MonoBehaviour {
	// Use this for initialization
	void Start ()
        {}
	
	// OnClick gets called when the user mouses down on this gameObject.
	void OnClick()
	{tfMain.ExitGracefully(true);}
	
	// Update is called once per frame
	void Update ()
        {}
}
