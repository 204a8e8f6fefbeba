/*
 * Animates the store overlay in and out: a grey pixel fades to full alpha while the box panel
 * slides from 600 units above down to y 0. GetCash checks the static animating flag before
 * toggling. Opening needs the product list; while it is being fetched, or has not been fetched
 * yet, a loading prompt shows and Open is retried from ProductsReceived. Two collision boxes are
 * moved away until the open finishes and moved away again after closing.
 */
using UnityEngine;

public class IAPTween : MonoBehaviour {
	public static bool animating = false;
	
	private TweenColor pixelTween;
	private TweenPosition panelTween;
	private Vector3 temp = new Vector3();
	
	private Vector3 collisionBox1Pos;
	private Vector3 collisionBox2Pos;
	
	private Transform collisionBox1Transform;
	private Transform collisionBox2Transform;
	
	private Color color = new Color(1f, 1f, 1f, 0f);
	
	private bool open;
	
	void Awake() {
		panelTween = transform.FindChild("IAPBoxPanel").GetComponent<TweenPosition>();
		pixelTween = transform.FindChild("Sprite (greypixel)").GetComponent<TweenColor>();
		
		collisionBox1Transform = gameObject.transform.FindChild("CollisionBox");
		collisionBox2Transform = gameObject.transform.FindChild("CollisionBox2");
		
		collisionBox1Pos = collisionBox1Transform.localPosition;
		collisionBox2Pos = collisionBox2Transform.localPosition;
		
		temp = collisionBox1Pos;
		// Moves both boxes to y 3000, using the first box's x and z for each.
		temp.y = 3000;
		
		collisionBox1Transform.localPosition = temp;
		collisionBox2Transform.localPosition = temp;
		
		temp = panelTween.gameObject.transform.localPosition;
        // The panel starts 600 units above its placed position; Open slides it down to y 0.
        temp.y += 600;
        panelTween.gameObject.transform.localPosition = temp;
		
		// The grey pixel starts fully transparent, at alpha 0.
		pixelTween.gameObject.GetComponent<UISprite>().color = color;
		
		pixelTween.eventReceiver = this.gameObject;
		panelTween.eventReceiver = this.gameObject;
	}
	
	public void Open() {
		if (IAPManager.productsReady && !IAPManager.gettingProducts) {
			animating = true;
			
			gameObject.SetActiveRecursively(true);
			
			// Fades from the sprite's current colour to the same colour at alpha 1.
			color = pixelTween.gameObject.GetComponent<UISprite>().color;
			pixelTween.from = color;
			color.a = 1f;
			pixelTween.to = color;
			
			pixelTween.Play(true);
			pixelTween.callWhenFinished = "FinishedOpen";
			
			temp = panelTween.gameObject.transform.localPosition;
			panelTween.from = temp;
			
			temp.y = 0f;
			panelTween.to = temp;
			
			panelTween.Play(true);
		}
		else if (IAPManager.gettingProducts) {
			// register that a products receive notice is required
			IAPManager.productListReceived += ProductsReceived;
			tfMain.uiManager.ShowLoading();
		}
		else {
			// quiry product list
			IAPManager.GetProductInfo();
			tfMain.uiManager.ShowLoading();
			// ProductsReceived removes its own subscription after it runs, so each wait is
			// answered only once.
			IAPManager.productListReceived += ProductsReceived;
		}
	}
	
	public void ProductsReceived(bool result) {
		// On success Open runs again and takes the first branch if the products are ready and not
		// being fetched; on failure a connect prompt is shown.
		if (result) Open(); 
		else tfMain.uiManager.ShowIAPTransactionOutcome(TastyFishStrings.Get("Prompt_FailedTo"), TastyFishStrings.Get("Prompt_Connect"));
		
		tfMain.uiManager.RemoveLoading();
		// unregister for notices
		IAPManager.productListReceived -= ProductsReceived;
	}
	
	public void Close() {
		// Does nothing until FinishedOpen has run, so a close during the open animation is
		// ignored.
		if (open) {
			animating = true;
			
			pixelTween.Play(false);
			pixelTween.callWhenFinished = "FinishedClose";
			
			panelTween.Play(false);
		}
	}
	
	/// <summary>
	/// Runs when the pixel fade finishes; the boxes are moved away before the object is
	/// deactivated.
	/// </summary>
	public void FinishedClose() {
		animating = false;
		open = false;
		
		temp = collisionBox1Pos;
		temp.y = 3000;
		
		collisionBox1Transform.localPosition = temp;
		collisionBox2Transform.localPosition = temp;
		
		gameObject.SetActiveRecursively(false);
	}
	
	public void FinishedOpen() {
		animating = false;
		open = true;
		
		// Puts the boxes back at the positions recorded in Awake.
		collisionBox1Transform.localPosition = collisionBox1Pos;
		collisionBox2Transform.localPosition = collisionBox2Pos;
	}
}
