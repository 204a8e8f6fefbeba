/*
 * When enabled while double cash is on, moves this object to shiftedYPos on y; otherwise its
 * position is left alone.
 */
using UnityEngine;

public class GStatIconShift : MonoBehaviour {
	public float shiftedYPos;
	Vector3 temp3 = new Vector3();

	void OnEnable(){
		if(IAPManager.doubleCashEnabled){
			temp3 = this.transform.localPosition;
			temp3.y = shiftedYPos;
			this.transform.localPosition = temp3;
		}
	}
}
