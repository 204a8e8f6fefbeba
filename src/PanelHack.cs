/*
 * Each frame, pins this object's local x to the value chosen by the last tween callback:
 * FishTweenOpened gives -64, FishTweenClosed -100, ItemsTweenOpened 64 and ItemsTweenClosed 100.
 * Until one of them is called, Update changes nothing.
 */
using UnityEngine;

public class PanelHack : MonoBehaviour {

    int x;
    bool ready;
    Vector3 temp = new Vector3();

	void Update () {
        if (ready)
        {
            if (transform.localPosition.x != x)
            {
                temp = transform.localPosition;
                temp.x = x;
                transform.localPosition = temp;
            }
        }
	}

    public void FishTweenOpened()
    {
        ready = true;
        x = -64;
    }

    public void FishTweenClosed()
    {
        ready = true;
        x = -100;
    }

    public void ItemsTweenOpened()
    {
        ready = true;
        x = 64;
    }

    public void ItemsTweenClosed()
    {
        ready = true;
        x = 100;
    }
}
