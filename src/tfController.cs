using UnityEngine;

/// <summary>
/// Base for controllers exposing a screen target; Start creates the crosshair from the
/// tfPrefabFinger resource.
/// </summary>
public abstract class tfController : MonoBehaviour {

	//global target
	protected Vector3 screenTarget;
	/// <summary>
	/// Never set here, so it stays false unless a subclass sets it.
	/// </summary>
	protected bool hasTarget;
	protected GameObject crosshair;				
	
	
	// Use this for initialization
	void Start () 
	{
		screenTarget = new Vector3(0.0f,0.0f,0.0f);
		crosshair = (GameObject) GameObject.Instantiate(Resources.Load("tfPrefabFinger", typeof(GameObject)));
	}
	
	public bool HasTarget()
	{
		return hasTarget;
	}
	
	public Vector3 GetScreenTarget()
	{
		return screenTarget;
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
}
