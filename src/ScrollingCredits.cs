/*
 * Moves this panel's content along y by speed units per second, wrapping to yMin after passing
 * yMax and the reverse. The clip range moves the opposite way, so the visible window stays in
 * place.
 */
using UnityEngine;

public class ScrollingCredits : MonoBehaviour {

	public int speed = 10;
	public int yMax = 1000;
	public int yMin = -1000;
	public int clippingOffset = -140;
	Vector3 temp;
	UIPanel panel;
	Vector4 temp4;
	
	bool uiTouching;

	void Awake () {
		panel = gameObject.GetComponent<UIPanel>();
		uiTouching = false;
	}

    void OnPress(bool pressed)
    {
        uiTouching = true;
    }

    void OnRelease(bool pressed)
    {
        uiTouching = false;
    }

	
	// Update is called once per frame
	void Update () {
		temp = transform.localPosition;
		temp4 = panel.clipRange;
		
		
		if (temp.y > yMax)
		{
			temp.y = yMin;
		} else if (temp.y < yMin)
		{
			temp.y = yMax;
		}
		
		temp.y += speed * Time.deltaTime;
		transform.localPosition = temp;

		// The clip centre is the negated position plus clippingOffset. Example: at y 200 with the
		// default offset of -140, the clip y is -340.
		temp4.y = -temp.y + clippingOffset;

		panel.clipRange = temp4;
	}

    
}
