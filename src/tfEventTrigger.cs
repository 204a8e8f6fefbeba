using UnityEngine;

/// <summary>
/// Only stores which trigger was chosen; the handlers here do nothing.
/// </summary>
public class tfEventTrigger: MonoBehaviour
{
	public enum Trigger{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease
	}

	public Trigger trigger;
	
	// Use this for initialization
	void Start () 
	{}
	
	// OnClick gets called when the user mouses down on this gameObject.
	void OnClick() 
	{}
	
	// Update gets called once per frame - do not over use this (unity3d)
	void Update () 
	{}
}
