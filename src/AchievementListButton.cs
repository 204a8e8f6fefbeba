/*
 * One expandable row of the achievement list. Setup fills in the labels and icon. A click calls
 * Open or Close, which defer to the parent grid, and the grid calls ScaleUp once no row is open.
 * ScaleUp grows the background, drops the cash label and grows the description, while the grid
 * moves lower rows with ShiftDown; ScaleDown plays the same tweens in reverse. The finish
 * callbacks clear animating and fit the collider to the background, and on close they let the grid
 * expand the next selected row.
 */
using UnityEngine;

public class AchievementListButton : MonoBehaviour {

	private BoxCollider boxCollider;

	private tfMain main;
	private UILabel titleLabel;
	private UISprite iconSprite;
	private GameObject backgroundObject;
	private TweenPosition backgroundPositionTween;
	private TweenScale backgroundScaleTween;
	private bool selected;
	private AchievementGrid parentGrid;

	// booleans
	public bool animating, hasShifted, open;

	// progress stuff
	private GameObject progressBar, progressFull;
	/// <summary>
	/// Scratch vector reused by most methods; each use assigns it before reading, so it carries no
	/// state between calls.
	/// </summary>
	private Vector3 temp = new Vector3();
	private bool hasProgressBar, earned;

	// cash stuff
	private TweenPosition cashTween;
	private GameObject cashObject;
	private UILabel cashAmount;

	// description stuff
	private Color color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
	private TweenScale descriptionTween;
	private UILabel descriptionLabel;
	private Vector3 descriptionScale;

	// behaviour stuff
	private TweenPosition gridPositionTween;
	/// <summary>
	/// Matched by the grid's EarnItem, and used to look up progress when the row is enabled again.
	/// </summary>
	public int achievementId;

	void Awake () {
		temp = new Vector3();
		achievementId = 0;
		backgroundObject = gameObject.transform.Find("Background").gameObject;
		boxCollider = gameObject.GetComponent<BoxCollider>();
		iconSprite = gameObject.transform.Find("Sprite (AchievementIcon)").GetComponent<UISprite>();

		progressBar = transform.FindChild("ProgressBar").gameObject;
		progressFull = progressBar.transform.FindChild("ProgressFull").gameObject;
		progressBar.SetActiveRecursively(false);

		cashObject = transform.FindChild("Amount").gameObject;
		cashAmount = cashObject.transform.FindChild("Amount").GetComponent<UILabel>();
		cashTween = cashObject.GetComponent<TweenPosition>();
		temp = cashObject.transform.localPosition;
		cashTween.from = temp;

		Transform descriptionTransform = transform.FindChild("Description");
		descriptionTween = descriptionTransform.GetComponent<TweenScale>();
		descriptionTween.eventReceiver = gameObject;
		// The designed scale is kept as the grow target, then the description is collapsed to zero
		// so it stays invisible until ScaleDescriptionUp.
		descriptionScale = descriptionTransform.localScale;
		temp.Set(0,0,0);
		descriptionTransform.localScale = temp;


		backgroundPositionTween = backgroundObject.GetComponent<TweenPosition>();
		backgroundScaleTween = backgroundObject.GetComponent<TweenScale>();
		backgroundScaleTween.eventReceiver = gameObject;
		titleLabel = gameObject.transform.Find("Title").GetComponent<UILabel>();
		descriptionLabel = gameObject.transform.Find("Description").GetComponent<UILabel>();
		gridPositionTween = gameObject.GetComponent<TweenPosition>();

		main = Camera.mainCamera.GetComponent<tfMain>();

		animating = false;
		selected = false;
		hasShifted = false;
		open = false;

		// The click area copies the background's position and scale; the finish callbacks repeat
		// this after each resize.
		boxCollider.center = backgroundObject.transform.localPosition;
		boxCollider.size = backgroundObject.transform.localScale;
	}

	void OnEnable () {

		if (progressBar == null) {
			progressBar = transform.FindChild("ProgressBar").gameObject;
			progressFull = progressBar.transform.FindChild("ProgressFull").gameObject;
			progressBar.SetActiveRecursively(false);
		}

		if (progressBar != null) {
			if (!hasProgressBar) {
				progressBar.SetActiveRecursively(false);
			} else {
				// Progress is read again by id, so a row enabled later shows the current value.
				UpdateProgress(AchievementManager.GetProgress(achievementId));
			}
		}

		// Activating the row recursively reactivates the cash object too, so an earned row hides
		// it again here.
		if (cashObject != null && earned) {
			cashObject.SetActiveRecursively(false);
		}

		if (!open) {descriptionLabel.enabled = false;}
	}

	public void Setup(AchievementGrid grid, string title, string description, int cashAmount, string spriteName, bool earned, int id) {
		achievementId = id;
		parentGrid = grid;
		descriptionLabel.text = description;
		titleLabel.text = title;
		iconSprite.spriteName = spriteName;
		this.cashAmount.text = "" + cashAmount;
		this.earned = earned;
		// Unearned icons get the half-transparent black tint; EarnItem later turns this row's
		// color field to opaque white.
		if (!earned) {
			iconSprite.color = color;
		} else {
			cashObject.SetActiveRecursively(false);
		}

		descriptionLabel.enabled = false;
	}

	public void disableProgress() {
		hasProgressBar = false;
		progressBar.SetActiveRecursively(false);
	}

	public void UpdateProgress(double progress) {
		temp = descriptionLabel.transform.localPosition;
		temp.y = -22.34f;
		descriptionLabel.transform.localPosition = temp;
		hasProgressBar = true;
		progressBar.SetActiveRecursively(true);
		temp = progressFull.transform.localScale;
		// Progress is a percentage mapped onto an x scale from 0 to 720; for example, 50 gives
		// 50/100*720 = 360.
		temp.x = (float)(progress/100d * 720d);
		progressFull.transform.localScale = temp;
	}

	public void EarnItem() {
		color.r = 1.0f;
		color.g = 1.0f;
		color.b = 1.0f;
		color.a = 1.0f;
		iconSprite.color = color;
		earned = true;

		cashObject.SetActiveRecursively(false);
	}

	private void OnClick () {
		main.touchedUI = true;
		// Clicks are ignored while this row animates or while the grid's selected row is still
		// animating, but touchedUI is set either way.
		if (!animating && parentGrid.CanSelect()) {
			if (!selected) {
				Open();
			} else {
				Close();
				parentGrid.ItemManuallyDeselected(this);
			}
		}
	}

	public void Open() {
		selected = true;
		// Open only records the choice. The grid closes any previously selected row, then calls
		// ScaleUp at once only if no row is open; otherwise it waits for that row's
		// FinishedScaleDown.
		parentGrid.ItemSelected(this);
	}

	public void Close() {
		selected = false;
		ScaleDown();
		parentGrid.ItemClosed();
	}

	/// Genie tween this thing open
	public void ScaleUp() {
		// If selected is not set, the grid's callback does nothing, so a row deselected in the
		// meantime stays closed.
		if (selected) {
			open = true;
			animating = true;

			temp = backgroundObject.transform.localScale;
			backgroundScaleTween.from = temp;
			temp.y += 103.0f;
			backgroundScaleTween.to = temp;
			backgroundScaleTween.Play(true);
			backgroundScaleTween.callWhenFinished = "FinishedScaleUp";

			temp = backgroundObject.transform.localPosition;
			backgroundPositionTween.from = temp;
			// The centre moves down 51, about half of the 103 added to the scale. The reversed
			// tweens in ScaleDown return both values to those read here.
			temp.y -= 51f;
			backgroundPositionTween.to = temp;
			backgroundPositionTween.Play(true);

			parentGrid.ItemOpened(gameObject.transform.position);
			TweenCashDown();
			ScaleDescriptionUp();
		}

	}

	/// Close this thing down
	public void ScaleDown() {
		animating = true;
		backgroundScaleTween.callWhenFinished = "FinishedScaleDown";
		backgroundScaleTween.Play(false);
		backgroundPositionTween.Play(false);
		TweenCashUp();
		ScaleDescriptionDown();
	}

	/// Tween this item down to make room under it for an item above shifting down
	public void ShiftDown() {
		// hasShifted stops a row from moving another 103 down when a later row opens; ShiftBack
		// reverses the tween to its stored from position.
		if (!hasShifted) {

			hasShifted = true;
			
			temp = gameObject.transform.localPosition;
			gridPositionTween.from = temp;
			temp.y -= 103;
			gridPositionTween.to = temp;
			gridPositionTween.Play(true);
		}
	}

	/// Tween this item back to its place in the grid
	public void ShiftBack() {
		if (hasShifted) {
			gridPositionTween.Play(false);
			hasShifted = false;
		}
	}

	/// Sets variables to show we're done being animated
	public void FinishedScaleUp() {
		animating = false;
		boxCollider.center = backgroundObject.transform.localPosition;
		boxCollider.size = backgroundObject.transform.localScale;
	}

	/// Sets variables to show we're done being animated and that we aren't open anymore
	public void FinishedScaleDown() {
		open = false;
		animating = false;
		boxCollider.center = backgroundObject.transform.localPosition;
		boxCollider.size = backgroundObject.transform.localScale;
		// Lets the grid expand the row that is now selected, if there is one.
		parentGrid.FinishedScaleDown();
	}

	/// Tweens the cash of this achievement into view and into a better position when it's open
	public void TweenCashDown() {
		temp = cashObject.transform.localPosition;
		cashTween.from = temp;
		temp.y -= 103f;
		cashTween.to = temp;
		cashTween.Play(true);
	}

	private void TweenCashUp() {
		cashTween.Play(false);
	}

	// scales up the description text to make it visible.
	private void ScaleDescriptionUp() {
		descriptionLabel.enabled = true;
		// The label starts at a near-zero scale and grows to the scale saved in Awake;
		// MarkAsChanged has NGUI rebuild it now that it is enabled.
		descriptionLabel.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
		descriptionLabel.MarkAsChanged();
		descriptionTween.from = descriptionLabel.transform.localScale;
		descriptionTween.to = descriptionScale;
		descriptionTween.Play(true);
		// The shrink's finish call would hide the label again once it has grown.
		descriptionTween.callWhenFinished = "";
	}

	private void ScaleDescriptionDown() {
		// Set before playing, so the label is disabled once the shrink ends.
		descriptionTween.callWhenFinished = "FinishedScaleDescriptionDown";
		descriptionTween.Play(false);
	}

	private void FinishedScaleDescriptionDown() {
		descriptionLabel.enabled = false;
	}



}
