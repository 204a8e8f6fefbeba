using UnityEngine;
/// <summary>
/// Adjust position of this GameObject with respect to rendered size of orthographic camera.
/// </summary>
public class AdjustPosition : MonoBehaviour {
	/// <summary>
	/// When true the offset is negated so the object sits at the top edge instead of the bottom.
	/// </summary>
	public bool alignTop;
	
	void Start () {
		float screenAspect = ((float)Screen.width)/((float)Screen.height);
	
		float newHeight = 0.0f;
		if( screenAspect > 1.5f )
		{
			newHeight = 534.0f;
		}
		else
		{
			newHeight = tfMain.FRUSTUM_WIDTH / screenAspect;
		}
		
		// Half the difference between the 480 design height and the visible height; for a 4:3
		// screen, 800/1.333 gives 600, so (480-600)/2 = -60.
		float offScreenBy = (tfMain.FRUSTUM_HEIGHT-newHeight) /2.0f;
		
		if( alignTop )
		{
			// Divided by half the visible height, so the offset is in units of half-screens, not
			// pixels.
			offScreenBy = -offScreenBy/(newHeight/2.0f);
		}
		else
		{
			offScreenBy = offScreenBy/(newHeight/2.0f); 
		}
		
		Vector2 screenOffset = new Vector2(0,offScreenBy);
		transform.position = screenOffset;
	}
}
