using UnityEngine;

public class CoinClamIcon : MonoBehaviour {
	
	//reference to the sprite
	UISprite sprite;
	
	void OnEnable () {
		//get the reference
		if(sprite == null){
			sprite = gameObject.GetComponent<UISprite>();
		}
		
		//DoubleCash checker
		if(IAPManager.doubleCashEnabled){
			sprite.enabled = true;
		}
		else{
			sprite.enabled = false;
		}
	}
}
