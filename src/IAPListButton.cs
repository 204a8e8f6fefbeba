/*
 * One expandable row in the store list. Setup fills its labels and icon from the store data, moves
 * a recognised currency symbol out of the price text into a sprite, and marks the row bought when
 * the price is empty. Clicking toggles the row through the parent IAPGrid, which decides when
 * ScaleUp runs. ScaleUp grows the background by 103 units, reveals the buy button and has the
 * lower rows shift down, and ScaleDown reverses this. The tween finish callbacks clear animating,
 * refit the collider to the background and hand control back to the grid.
 */
using UnityEngine;

public class IAPListButton : MonoBehaviour {
	
	/// <summary>
	/// Public so that IAPGrid.CanSelect can block selection while this row's tweens are running.
	/// </summary>
	public bool animating;
	private Vector3 temp = new Vector3();
	private Color color = new Color(0, 0, 0, 1);
	
	/// <summary>
	/// Guards ShiftDown and ShiftBack, so a row moves down at most once and only moves back if it
	/// moved.
	/// </summary>
	public bool hasShifted;
	/// <summary>
	/// Set when growing starts and cleared only when shrinking finishes, unlike selected, which
	/// changes at the click itself.
	/// </summary>
	public bool open;
	
	public int iapId;
	
	private GameObject buyObject;
	private TweenScale tweenBuy;
	/// <summary>
	/// The buy button's authored scale, saved before SetupBuyButton collapses it to zero and used
	/// as the target when it grows.
	/// </summary>
	private Vector3 buyScale;
	private UISprite adsBackground;
	private UILabel adsLabel1;
	private UILabel adsLabel2;
	
	// positions for positioning the rest of the components
	private TweenPosition gridPositionTween;
	private BoxCollider boxCollider;
	
	private tfMain main;
	
	// text labels
	private UILabel descriptionLabel;
	private UILabel nameLabel;
	private UILabel coinsLabel;
	private UILabel priceLabel;
	
	// sprites
	private UISprite iconSprite;
	private UISprite coinSprite;
	private UISprite tickSprite;
	
	// activate background box
	private GameObject backgroundObject;
	private TweenPosition backgroundPositionTween;
	private TweenScale backgroundScaleTween;
	
	private bool selected;
	/// <summary>
	/// While this is set, the buy button stays hidden through every open and close.
	/// </summary>
	private bool bought;
	
	private IAPGrid parentGrid;
	
	private const int DOLLAR_INDEX = 0, POUND_INDEX = 1, EURO_INDEX = 2, YEN_INDEX = 3;
	private const string DOLLAR = "$", POUND = "??", EURO = "???", YEN = "??";
	private UISprite currencySymbol;
	
	
	void Awake() {
		iapId = 0;
		
		backgroundObject = gameObject.transform.Find("Background").gameObject;
		boxCollider = gameObject.GetComponent<BoxCollider>();
		
		iconSprite = gameObject.transform.Find("Sprite (IAPIcon)").GetComponent<UISprite>();
		
		coinSprite = gameObject.transform.Find("CoinSprite").GetComponent<UISprite>();
		tickSprite = gameObject.transform.Find("Tick").GetComponent<UISprite>();
		tickSprite.alpha = 0f;
		
		backgroundPositionTween = backgroundObject.GetComponent<TweenPosition>();
		backgroundScaleTween = backgroundObject.GetComponent<TweenScale>();
		// Lets the scale tween call FinishedScaleUp or FinishedScaleDown on this object by name.
		backgroundScaleTween.eventReceiver = gameObject;
		
		nameLabel = gameObject.transform.Find("Top").Find("Name").GetComponent<UILabel>();
		descriptionLabel = gameObject.transform.Find("Description").GetComponent<UILabel>();
		coinsLabel = gameObject.transform.Find("Cost").GetComponent<UILabel>();
		priceLabel = gameObject.transform.Find("Price").GetComponent<UILabel>();
		
		gridPositionTween = gameObject.GetComponent<TweenPosition>();
		
		Transform adsTransform = gameObject.transform.FindChild("RemovesAds");
		adsLabel1 = adsTransform.FindChild("RemoveLabel1").GetComponent<UILabel>();
		adsLabel2 = adsTransform.FindChild("RemoveLabel2").GetComponent<UILabel>();
		adsBackground = adsTransform.FindChild("RemoveSprite").GetComponent<UISprite>();
		
		SetupBuyButton();
		
		main = Camera.mainCamera.GetComponent<tfMain>();
		
		temp = new Vector3();
		animating = false;
		selected = false;
		hasShifted = false;
		open = false;
		bought = false;
		
		// Fits the collider to the collapsed background before any tween runs.
		AdjustBoxCollider(backgroundObject.transform.localPosition, backgroundObject.transform.localScale);
		ShowDescription(false);
	}
	
	private void HideRemovesAds() {
		adsLabel1.alpha = 0f;
		adsLabel2.alpha = 0f;
		adsBackground.alpha = 0f;
	}
	
	private void SetupBuyButton() {
		buyObject = gameObject.transform.Find("Buy").gameObject;
		tweenBuy = buyObject.GetComponent<TweenScale>();
		tweenBuy.eventReceiver = gameObject;
		buyScale = buyObject.transform.localScale;
		
		// Starting at zero scale and inactive lets ScaleBuyUp grow the button from nothing.
		temp.Set(0, 0, 0);
		buyObject.transform.localScale = temp;
		
		buyObject.SetActiveRecursively(false);
	}
	
	public void ShowDescription(bool show) {
		descriptionLabel.enabled = show;
	}
	
	// setup icon sprite, description text
	public void Setup(IAPGrid grid, StoreManager storeManager, int id, string spriteName, string name, string description, string coins, string price, bool detectCurrency)  {
		if (detectCurrency) {
			currencySymbol = gameObject.transform.Find("CurrencySymbol").GetComponent<UISprite>();
			
			// The checks run in order, so the first symbol found wins and only that one is
			// removed; a price with no recognised symbol hides the currency sprite and keeps its
			// text unchanged.
			if (price.Contains(DOLLAR)) {
				currencySymbol.spriteName = "GUI-Glyph-Dollar-2";
				price = price.Replace(DOLLAR, string.Empty);
			}
			else if (price.Contains(POUND)) {
				currencySymbol.spriteName = "GUI-Glyph-Pound-2";
				price = price.Replace(POUND, string.Empty);
			}
			else if (price.Contains(EURO)) {
				currencySymbol.spriteName = "GUI-Glyph-Euro-2";
				price = price.Replace(EURO, string.Empty);
			}
			else if (price.Contains(YEN)) {
				currencySymbol.spriteName = "GUI-Glyph-Yen-2";
				price = price.Replace(YEN, string.Empty);
			}
			else {
				currencySymbol.alpha = 0f;
			}
		}
		
		iapId = id;
		parentGrid = grid;
		
		descriptionLabel.text = description;
		
		nameLabel.text = name;
		priceLabel.text = "" + price;
		
		// An empty coins string hides the coin amount; "all" swaps in the fish icon at a fixed 28
		// by 24 scale; any other value keeps the default coin sprite.
		if (coins.Equals(string.Empty))  {
			coinSprite.alpha = 0;
			coinsLabel.alpha = 0;
		}
		else if (coins.Equals("all")) {
			coinSprite.spriteName = "GUI-Icon-Shop-Fish";
			coinSprite.transform.localScale = new Vector3(28, 24, 1);
		}
		
		coinsLabel.text = "" + coins;
		
		// Only ids 2004 and 2005 keep the removes-ads labels, and even they lose them once either
		// unlock flag is on or the row is bought.
		if (id != 2004 && id != 2005) HideRemovesAds();
		if (IAPManager.fishUnlockEnabled || IAPManager.doubleCashEnabled) HideRemovesAds();
		
		// An empty price, checked after the currency symbol was removed, marks the row bought: the
		// tick shows, and the price and buy button are hidden.
		if (price.Equals(string.Empty)) {
			bought = true;
			priceLabel.alpha = 0;
			tickSprite.alpha = 1;
			
			buyObject.SetActiveRecursively(false);
			HideRemovesAds();
		}
		
		iconSprite.spriteName = spriteName;
		ShowDescription(false);
		
		// Zeroes the local z and keeps x and y as placed.
		temp = transform.localPosition;
		temp.z = 0;
		transform.localPosition = temp;
	}
	
	/// <summary>
	/// Reached through IAPGrid.DisableItem by id; puts the row into the same bought state that
	/// Setup uses for an empty price.
	/// </summary>
	public void Disable() {
		buyObject.SetActiveRecursively(false);
		priceLabel.text = string.Empty;
		priceLabel.alpha = 0f;
		tickSprite.alpha = 1f;
		HideRemovesAds();
		bought = true;
	}
	
	// toggle open state on screen click
	void OnClick() {
		main.touchedUI = true;
		// Ignored while this row animates, or while the grid's selected row is still animating.
		if (animating == false && parentGrid.CanSelect() == true) {
			if (selected == false) Open();
			else {
				Close();
				// Only a click on the open row clears the grid's selection; a close forced by
				// selecting another row keeps that new row selected.
				parentGrid.ItemManuallyDeselected(this);
			}
		}
	}
	
	public void Open() {
		// record statistics event
		StatisticsTracker.RecordOneTimeEvent(nameLabel.text + " opened");
		
		selected = true;
		// The grid may call ScaleUp now, or wait until the previously open row has shrunk.
		parentGrid.ItemSelected(this);
	}
	
	public void Close() {
		// scale down
		selected = false;
		
		ShowDescription(false);
		
		ScaleDown();
		// Every row shifts back at once, while this row's shrink is still playing.
		parentGrid.ItemClosed();
	}
	
	public void ScaleUp() {
		// Skipped if the row was deselected before the grid got round to growing it.
		if (selected) {
			open = true;
			animating = true;
			
			temp = backgroundObject.transform.localScale;
			backgroundScaleTween.from = temp;
			
			// The background grows 103 units taller and moves down 51; a height of 80 at y 0
			// becomes 183 at y -51.
			temp.y += 103;
			backgroundScaleTween.to = temp;
			
			backgroundScaleTween.Play(true);
			// The finish callback is set after Play, and ScaleDown overwrites it, so the finisher
			// that runs is the one from the most recent call.
			backgroundScaleTween.callWhenFinished = "FinishedScaleUp";
			
			temp = backgroundObject.transform.localPosition;
			backgroundPositionTween.from = temp;
			
			temp.y -= 51;
			backgroundPositionTween.to = temp;
			
			backgroundPositionTween.Play(true);
			
			if (!bought) ScaleBuyUp();
			
			// Passes its world position so that only the rows below it shift.
			parentGrid.ItemOpened(gameObject.transform.position);
		}
	}
	
	public void ScaleDown() {
		animating = true;
		
		backgroundScaleTween.callWhenFinished = "FinishedScaleDown";
		// Playing in reverse returns both tweens to the from values saved in ScaleUp.
		backgroundScaleTween.Play(false);
		backgroundPositionTween.Play(false);
		
		if (!bought) ScaleBuyDown();
	}
	
	public void ShiftDown() {
		if (hasShifted == false) {
			hasShifted = true;
			
			temp = gameObject.transform.localPosition;
			gridPositionTween.from = temp;
			
			// Shifts by 103, the same as the background growth in ScaleUp, so the rows below clear
			// the expanded row.
			temp.y -= 103;
			gridPositionTween.to = temp;
			
			gridPositionTween.Play(true);
		}
	}
	
	public void ShiftBack() {
		if (hasShifted) {
			gridPositionTween.Play(false);
			hasShifted = false;
		}
	}
	
	/// <summary>
	/// Runs when the background scale tween finishes; the description appears only once the row is
	/// fully grown.
	/// </summary>
	public void FinishedScaleUp() {
		animating = false;
		AdjustBoxCollider(backgroundObject.transform.localPosition, backgroundObject.transform.localScale);
		
		ShowDescription(true);
	}
	
	public void FinishedScaleDown() {
		open = false;
		animating = false;
		
		AdjustBoxCollider(backgroundObject.transform.localPosition, backgroundObject.transform.localScale);
		
		// Lets the grid grow a newly selected row now that this one has collapsed.
		parentGrid.FinishedScaleDown();
	}
	
	// Buy item methods
	public void ScaleBuyUp() {
		buyObject.SetActiveRecursively(true);
		// Grows from the current scale, so reopening during a shrink continues from wherever the
		// button is.
		tweenBuy.from = buyObject.transform.localScale;
		tweenBuy.to = buyScale;
		tweenBuy.Play(true);
		// The collapse's finish call would hide the button again once it has grown.
		tweenBuy.callWhenFinished = "";
	}
	
	public void ScaleBuyDown() {
		// Does nothing while the button is inactive.
		if (buyObject.active) {
			tweenBuy.Play(false);
			tweenBuy.callWhenFinished = "FinishedScaleBuyDown";
		}
	}
	
	/// <summary>
	/// Deactivates the buy button once its shrink has finished.
	/// </summary>
	public void FinishedScaleBuyDown() {buyObject.SetActiveRecursively(false);}
	
	// Method to adjust the box collider associated with the button
	public void AdjustBoxCollider(Vector3 center, Vector3 size) {
		temp = center;
		// The collider is 10 units taller than the background and centred 5 higher, so all the
		// extra height is at the top; a size y of 80 at y 0 gives 90 at y 5.
		temp.y += 5;
		boxCollider.center = temp;
		
		temp = size;
		temp.y += 10;
		boxCollider.size = temp;
	}
}
