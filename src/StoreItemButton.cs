/*
 * Drives one expandable item tile in the store grid. Setup fills its labels; a click slides the
 * background sideways, then grows it and reveals the unlock, description and equip panels,
 * reporting to the parent grid and the store manager. Opening is a chain of tween callbacks
 * (MoveIn, ScaleUp, FinishedScaleUp), and closing runs it backwards (ScaleDown, MoveOut,
 * FinishedMoveOut). The animating flag stays true from the start of either chain until its last
 * callback, and clicks do nothing meanwhile. Setup has to run before any click, because it
 * supplies the grid and store manager that every later step calls.
 */
using UnityEngine;

public class StoreItemButton : MonoBehaviour {
	/// <summary>
	/// Set true when an open or close starts and cleared by FinishedScaleUp or FinishedMoveOut;
	/// OnClick and Open do nothing while it is true.
	/// </summary>
	public bool animating;
	public int itemId;
	public bool unlocked;
	/// <summary>
	/// Chooses where MoveIn slides the background: x becomes 75 when true and -75 when false.
	/// </summary>
	public bool left;
	
	private tfMain main;
	private BoxCollider boxCollider;
	
	private TweenPosition gridPositionTween;
    private ItemGrid parentGrid;
    /// <summary>
    /// Records whether ShiftDown has moved this tile, so ShiftBack only moves it up after a
    /// matching shift down.
    /// </summary>
    private bool hasShifted;
	
	private TweenPosition slideTween;
	private TweenScale scaleTween;
	private GameObject backgroundObject;
	private TweenPosition tweenPositionToScale;
	
	private GameObject bottomObject;
	private TweenPosition tweenBottom;
	
	/// <summary>
	/// The unlock, description and equip panels each keep a TweenScale and the scale they had in
	/// the scene. Awake shrinks them to zero and deactivates them, and the Scale...Up methods grow
	/// them back to that saved scale.
	/// </summary>
	private GameObject unlockObject;
	private TweenScale tweenUnlock;
	private Vector3 unlockScale;
	
	private GameObject descriptionObject;
	private TweenScale tweenDescription;
	private Vector3 descriptionScale;
	
	private GameObject equipObject;
	private TweenScale equipTween;
	private Vector3 equipScale;
	
	private UILabel descriptionLabel;
	private UILabel costLabel;
	private UICheckbox preference;
	private UICheckbox iconCheckbox;
	private UILabel nameLabel;
	private UILabel countLabel;
	private UILabel unlockLabel;
	private UISprite icon;
	private StoreManager storeManager;
	private UISprite coinSprite;
	
	private Vector3 temp;
    private bool selected;
    /// <summary>
    /// Becomes false when an item arrives with empty unlock text; the price is then hidden and the
    /// unlock panel is never grown.
    /// </summary>
    private bool canPurchase = true;
	
	private void Awake() {
		itemId = 0;
        hasShifted = false;
		// Awake finds every child by name, so a missing "Background", "Bottom", "Description",
		// "Unlock", "Equip", "Cost", "Checkbox" or "CoinSprite" child throws when its .gameObject
		// is read.
		main = Camera.mainCamera.GetComponent<tfMain>();
		boxCollider = gameObject.GetComponent<BoxCollider>();
		gridPositionTween = gameObject.GetComponent<TweenPosition>();
		backgroundObject = gameObject.transform.Find("Background").gameObject;
		scaleTween = backgroundObject.GetComponent<TweenScale>();
		// Tween finish callbacks are sent to this object, so the method names stored in
		// callWhenFinished (ScaleUp, MoveOut, FinishedScaleUp and so on) run on this component.
		scaleTween.eventReceiver = gameObject;
		
		// Background needs two TweenPosition components: the first slides it sideways for MoveIn
		// and MoveOut, and the second shifts it while ScaleUp and ScaleDown change its scale.
		TweenPosition[] tweenPositions = backgroundObject.GetComponents<TweenPosition>();
		tweenPositionToScale = tweenPositions[1];
		slideTween = tweenPositions[0];
		slideTween.eventReceiver = gameObject;
		
		bottomObject = gameObject.transform.Find("Bottom").gameObject;
		tweenBottom = bottomObject.GetComponent<TweenPosition>();
		
		descriptionObject = gameObject.transform.Find("Description").gameObject;
		tweenDescription = descriptionObject.GetComponent<TweenScale>();
		descriptionLabel = descriptionObject.GetComponent<UILabel>();
		descriptionScale = descriptionObject.transform.localScale;
		temp.Set(0.0f, 0.0f, 0.0f);
		descriptionObject.transform.localScale = temp;
		descriptionObject.SetActiveRecursively(false);
		
		unlockObject = gameObject.transform.Find("Unlock").gameObject;
		tweenUnlock = unlockObject.GetComponent<TweenScale>();
		tweenUnlock.eventReceiver = gameObject;
		unlockScale = unlockObject.transform.localScale;
		temp.Set(0.0f, 0.0f, 0.0f);
		unlockObject.transform.localScale = temp;
		unlockObject.SetActiveRecursively(false);
		
		equipObject = gameObject.transform.Find("Equip").gameObject;
		equipTween = equipObject.GetComponent<TweenScale>();
		equipScale = equipObject.transform.localScale;
		temp.Set(0.0f, 0.0f, 0.0f);
		equipObject.transform.localScale = temp;
		equipObject.SetActiveRecursively(false);
		
		costLabel = gameObject.transform.Find("Cost").gameObject.GetComponent<UILabel>();
		preference = gameObject.transform.Find("Equip").gameObject.GetComponent<UICheckbox>();
		iconCheckbox = gameObject.transform.Find("Checkbox").gameObject.GetComponent<UICheckbox>();
		nameLabel = bottomObject.transform.Find("Name").gameObject.GetComponent<UILabel>();
		countLabel = bottomObject.transform.Find("Count").gameObject.GetComponent<UILabel>();
		icon = gameObject.transform.Find("Checkbox").Find("Icon").gameObject.GetComponent<UISprite>();
		unlockLabel = gameObject.transform.Find("Unlock").Find("Label").gameObject.GetComponent<UILabel>();
		coinSprite = gameObject.transform.Find("CoinSprite").gameObject.GetComponent<UISprite>();
		selected = false;
		animating = false;
		temp.Set(0.0f, 0.0f, 0.0f);
		// The click collider is fitted to the background's current position and scale;
		// FinishedScaleUp and FinishedMoveOut refit it, so it follows the expanded or collapsed
		// size.
		boxCollider.center = backgroundObject.transform.localPosition;
		boxCollider.size = backgroundObject.transform.localScale;
		// The equip checkbox stays disabled until ScaleEquipUp shows the equip panel.
		preference.enabled = false;
	}
	
	/// <summary>
	/// Acts only when the tile is neither selected nor animating, so repeated calls during the
	/// animation do nothing. The grid is told through ItemSelected first, then MoveIn starts the
	/// chain that ends in FinishedScaleUp.
	/// </summary>
	public void Open() {
        if (!selected && !animating) {
			StatisticsTracker.RecordOneTimeEvent(nameLabel.text + " opened");
            parentGrid.ItemSelected(this);
            selected = true;
            animating = true;
		    MoveIn();
        }
    }
	
	/// <summary>
	/// Close has no guard of its own. Every panel starts collapsing at once and the grid hears
	/// ItemClosed right away, while animating stays true until FinishedMoveOut.
	/// </summary>
	public void Close() {
		animating = true;
        selected = false;
		ScaleDown();
		TweenBottomUp();
		ScaleUnlockDown();
		ScaleEquipDown();
		ScaleDescriptionDown();
        parentGrid.ItemClosed();
    }
	
	/// <summary>
	/// An empty unlockText marks the item as not purchasable and hides the price and coin; any
	/// other text goes to the unlock label. This overload takes the unlocked state from the caller,
	/// and both checkboxes get the same checked state and tick sprite.
	/// </summary>
	public void Setup(StoreManager storeManager, ItemGrid grid, int id, string sprite, string name, string description, string unlockText, int cost, int count, bool preferenced, bool unlocked) {
		nameLabel.text = name;
		descriptionLabel.text = description;
		costLabel.text = "" + cost;
		countLabel.text = "" + count;
		preference.isChecked = preferenced;
		iconCheckbox.isChecked = preferenced;
		icon.spriteName = sprite;
		itemId = id;
		if (unlockText.Equals("")) {
			canPurchase = false;
			HidePrice();
		}
		else {
			unlockLabel.text = unlockText;
		}
		parentGrid = grid;
		this.storeManager = storeManager;
		
		this.unlocked = unlocked;
		
		preference.checkSprite.spriteName = "GUI-Icon-Shop-Tick";
		iconCheckbox.checkSprite.spriteName = preference.checkSprite.spriteName;
	}
	
	/// <summary>
	/// Same as the other Setup, except that the item is always treated as unlocked.
	/// </summary>
	public void Setup(StoreManager storeManager, ItemGrid grid, int id, string sprite, string name, string description, string unlockText, int cost, int count, bool preferenced) {
		nameLabel.text = name;
		descriptionLabel.text = description;
		costLabel.text = "" + cost;
		countLabel.text = "" + count;
		preference.isChecked = preferenced;
		iconCheckbox.isChecked = preferenced;
		icon.spriteName = sprite;
		itemId = id;
		if (unlockText.Equals("")) {
			canPurchase = false;
			HidePrice();
		}
		else {
			unlockLabel.text = unlockText;
		}
		parentGrid = grid;
		this.storeManager = storeManager;
		unlocked = true;
		
		preference.checkSprite.spriteName = "GUI-Icon-Shop-Tick";
		iconCheckbox.checkSprite.spriteName = "GUI-Icon-Shop-Tick";
	}
	
	/// <summary>
	/// Marks the item unlocked and restarts the TweenColor on the equip tick; when that tween ends,
	/// SwapCheckBox checks both boxes. With empty unlockText the unlock panel collapses, the price
	/// is hidden and ScaleEquipUp is tried, which shows the equip panel only if the tile is
	/// currently selected.
	/// </summary>
	public void UpdateItem(string description, string unlockText, int cost, int count, bool preferenced) {
		unlocked = true;
		descriptionLabel.text = description;
		costLabel.text = "" + cost;
		countLabel.text = "" + count;
		iconCheckbox.isChecked = preferenced;
		preference.isChecked = preferenced;
		preference.checkSprite.gameObject.GetComponent<TweenColor>().Reset();
		preference.checkSprite.gameObject.GetComponent<TweenColor>().Play(true);
		preference.checkSprite.gameObject.GetComponent<TweenColor>().eventReceiver = gameObject;
		preference.checkSprite.gameObject.GetComponent<TweenColor>().callWhenFinished = "SwapCheckBox";
		
		if (unlockText.Equals("")) {
			canPurchase = false;
			ScaleUnlockDown();
			HidePrice();
			ScaleEquipUp();
		}
		else {
			unlockLabel.text = unlockText;
		}
	}
	
	public void UpdateCost(int cost) {
		costLabel.text = "" + cost;
	}
	
	/// <summary>
	/// Labels are always refreshed, but unlocked can only change from false to true here, never
	/// back, and that change clears both checkboxes. An empty unlockText then stops purchase as it
	/// does in Setup.
	/// </summary>
	public void UpdateOnEnable(string description, string unlockText, int cost, int count, bool unlocked) {
		descriptionLabel.text = description;
		costLabel.text = "" + cost;
		countLabel.text = "" + count;
		if (!this.unlocked) {
			this.unlocked = unlocked;
			if (unlocked) {
				iconCheckbox.isChecked = false;
				iconCheckbox.checkSprite.spriteName = "GUI-Icon-Shop-Tick";
				preference.isChecked = false;
				preference.checkSprite.spriteName = "GUI-Icon-Shop-Tick";
			}
		}
		
		if (unlockText.Equals("")) {
			canPurchase = false;
			ScaleUnlockDown();
			HidePrice();
		}
		else {
			unlockLabel.text = unlockText;
		}
	}
	
	private void OnEnable() {
		
	}
	
	/// <summary>
	/// A count of zero forces both checkboxes off whatever preferenced says; for example, count 0
	/// with preferenced true leaves both unchecked.
	/// </summary>
	public void UpdateItem(int count, bool preferenced) {
		countLabel.text = "" + count;
		if (count > 0) {
			iconCheckbox.isChecked = preferenced;
			preference.isChecked = preferenced;
		}
		else {
			iconCheckbox.isChecked = false;
			preference.isChecked = false;
		}
	}
	
	public void UpdateItem(bool preferenced) {
		iconCheckbox.isChecked = preferenced;
		preference.isChecked = preferenced;
	}
	
	/// <summary>
	/// Runs when the TweenColor started by UpdateItem finishes. It then clears that tween's
	/// receiver and callback, so later plays of the tween don't check the boxes again.
	/// </summary>
	public void SwapCheckBox() {
		iconCheckbox.checkSprite.spriteName = "GUI-Icon-Shop-Tick";
		iconCheckbox.isChecked = true;
		preference.checkSprite.spriteName = "GUI-Icon-Shop-Tick";
		preference.isChecked = true;
		preference.checkSprite.gameObject.GetComponent<TweenColor>().eventReceiver = null;
		preference.checkSprite.gameObject.GetComponent<TweenColor>().callWhenFinished = "";
	}
	
	/// <summary>
	/// Tweens from the current position, with x forced to 0, to a point 123.6 lower; for example, y
	/// 0 ends at -123.6.
	/// </summary>
	public void ShiftDown() {
		hasShifted = true;
		gridPositionTween.Reset();
		temp = gameObject.transform.localPosition;
		temp.x = 0;
		gridPositionTween.from = temp;
		temp.y -= 123.6f;
		gridPositionTween.to = temp;
		gridPositionTween.Play(true);
	}
	
	/// <summary>
	/// Undoes only an earlier ShiftDown, moving the tile 123.6 back up (for example, from -123.6 to
	/// 0), and clears the flag so a second call does nothing.
	/// </summary>
	public void ShiftBack() {
		if (hasShifted) {
			gridPositionTween.Reset();
			temp = gameObject.transform.localPosition;
			temp.x = 0;
			gridPositionTween.from = temp;
			temp.y += 123.6f;
			gridPositionTween.to = temp;
			gridPositionTween.Play(true);
			hasShifted = false;
		}
	}
	
	/// <summary>
	/// Every click sets touchedUI on tfMain, even one that is then ignored. Clicks are ignored
	/// while animating or when the grid's CanSelect is false, and a click on an open tile closes it
	/// and reports a manual deselect.
	/// </summary>
	private void OnClick() {
		main.touchedUI = true;
		if (!animating && parentGrid.CanSelect()) {
            if (!selected) {
                Open();
            } else {
                Close();
                parentGrid.ItemManuallyDeselected(this);
            }
        }
	}
	
	/// <summary>
	/// Slides the background from its current position to x = 75 or -75, chosen by left; when the
	/// slide ends, ScaleUp runs.
	/// </summary>
	public void MoveIn() {
		temp = backgroundObject.transform.localPosition;
		slideTween.from = temp;
		temp.x = left ? 75 : -75;
		slideTween.to = temp;
		slideTween.Play(true);
		slideTween.callWhenFinished = "ScaleUp";
	}
	
	/// <summary>
	/// Plays the slide backwards to its start; when it ends, FinishedMoveOut completes the close.
	/// </summary>
	public void MoveOut() {
		slideTween.Play(false);
		slideTween.callWhenFinished = "FinishedMoveOut";
	}
	
	/// <summary>
	/// Grows the background height by 103 while moving it 51 down, slides the bottom strip 103 down
	/// and grows the other panels at the same time. The grid then gets the tile's world position
	/// and the store manager gets the item id; FinishedScaleUp completes the open.
	/// </summary>
	public void ScaleUp() {
		temp = backgroundObject.transform.localScale;
		scaleTween.from = temp;
		temp.y += 103;
		scaleTween.to = temp;
		scaleTween.Play(true);
		scaleTween.callWhenFinished = "FinishedScaleUp";
		
		temp = backgroundObject.transform.localPosition;
		tweenPositionToScale.from = temp;
		temp.y -= 51;
		tweenPositionToScale.to = temp;
		tweenPositionToScale.Play(true);
		
		TweenBottomDown();
		ScaleUnlockUp();
		ScaleDescriptionUp();
		ScaleEquipUp();
        parentGrid.ItemOpened(gameObject.transform.position);
		storeManager.DeploySelected(itemId);
	}
	
	/// <summary>
	/// Calls storeManager.Remove, then reverses both background tweens; when the scale reversal
	/// ends, MoveOut starts the slide back.
	/// </summary>
	public void ScaleDown() {
		storeManager.Remove();
		scaleTween.Play(false);
		scaleTween.callWhenFinished = "MoveOut";
		tweenPositionToScale.Play(false);
	}
	
	/// <summary>
	/// Completes the open by clearing animating and refitting the collider to the expanded
	/// background.
	/// </summary>
	public void FinishedScaleUp() {
		animating = false;
		temp.Set(0.0f, 0.0f, 0.0f);
		boxCollider.center = backgroundObject.transform.localPosition;
		boxCollider.size = backgroundObject.transform.localScale;
	}
	
	/// <summary>
	/// Completes the close the same way, refitting the collider to the collapsed background.
	/// </summary>
	public void FinishedMoveOut() {
		animating = false;
		temp.Set(0.0f, 0.0f, 0.0f);
		boxCollider.center = backgroundObject.transform.localPosition;
		boxCollider.size = backgroundObject.transform.localScale;
	}
	
	/// <summary>
	/// Moves the bottom strip 103 below its current spot; TweenBottomUp plays the same tween
	/// backwards.
	/// </summary>
	public void TweenBottomDown() {
		temp = bottomObject.transform.localPosition;
		tweenBottom.from = temp;
		temp.y -= 103;
		tweenBottom.to = temp;
		tweenBottom.Play(true);
	}
	
	public void TweenBottomUp() {
		tweenBottom.Play(false);
	}
	
	/// <summary>
	/// Does nothing for items that can't be purchased; otherwise it reactivates the panel and grows
	/// it from its current scale to the saved one.
	/// </summary>
	public void ScaleUnlockUp() {
		if (canPurchase) {
			unlockObject.SetActiveRecursively(true);
			
			tweenUnlock.from = unlockObject.transform.localScale;
			tweenUnlock.to = unlockScale;
			tweenUnlock.Play(true);
			// The collapse's finish call would hide the panel again once it has grown.
			tweenUnlock.callWhenFinished = "";
		}
	}
	
	/// <summary>
	/// Only shrinks an active panel; when the shrink ends, FinishedUnlockDown deactivates it.
	/// </summary>
	public void ScaleUnlockDown() {
		if (unlockObject.active) {
			tweenUnlock.Play(false);
			tweenUnlock.callWhenFinished = "FinishedUnlockDown";
		}
	}
	
	/// <summary>
	/// Needs the tile to be both unlocked and selected, so a call on a closed tile leaves the equip
	/// panel hidden; the checkbox is enabled before the panel grows.
	/// </summary>
	public void ScaleEquipUp() {
		if (unlocked && selected) {
			preference.enabled = true;
			equipObject.SetActiveRecursively(true);
			
			equipTween.from = equipObject.transform.localScale;
			equipTween.to = equipScale;
			equipTween.Play(true);
		}
	}
	
	/// <summary>
	/// Disables the checkbox and shrinks the panel, but leaves it active.
	/// </summary>
	public void ScaleEquipDown() {
		if (equipObject.active) {
			preference.enabled = false;
			equipTween.Play(false);
		}
	}
	
	public void FinishedUnlockDown() {
		unlockObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The label sits on descriptionObject, so the tween starts from the near-zero scale set here.
	/// MarkAsChanged makes NGUI rebuild the label at that scale before it grows.
	/// </summary>
	public void ScaleDescriptionUp() {
		descriptionObject.SetActiveRecursively(true);
		
		descriptionLabel.transform.localScale = new Vector3(.0001f, .0001f, .0001f);
		descriptionLabel.MarkAsChanged();
		tweenDescription.from = descriptionObject.transform.localScale;
		tweenDescription.to = descriptionScale;
		tweenDescription.Play(true);
	}
	
	public void ScaleDescriptionDown() {
		tweenDescription.Play(false);
	}
	
	/// <summary>
	/// Purchase, RemovePerk and CanSetPerk pass this tile's itemId to the store manager that Setup
	/// stored.
	/// </summary>
	public void Purchase() {
		storeManager.Purchase(itemId);
	}
	
	public void RemovePerk() {
		storeManager.RemovePerk(itemId);
	}
	
	public bool CanSetPerk() {
		return storeManager.CanSetPerk(itemId);
	}
	
	/// <summary>
	/// Deactivates the coin sprite and the cost label.
	/// </summary>
	private void HidePrice() {
		coinSprite.gameObject.SetActiveRecursively(false);
		costLabel.gameObject.SetActiveRecursively(false);
	}
}
