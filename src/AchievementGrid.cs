using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the achievement list items, keeps at most one item selected, and slides the grid so the
/// opened item stays in view.
/// </summary>
public class AchievementGrid : MonoBehaviour {

	// game objects
	private UIGrid grid;
	private List<AchievementListButton> buttons;
	private TweenPosition gridPositionTween;
	private tfMain main;

	// booleans
	private bool itemSelected;
	
	// references
	private AchievementListButton selectedAchievement;

	//misc
	private Vector3 worldDiff, localDiff, temp = new Vector3(1.0f, 1.0f, 1.0f);

	void Awake () {
		main = Camera.mainCamera.GetComponent<tfMain>();

		gridPositionTween = gameObject.GetComponent<TweenPosition>();

		grid = gameObject.GetComponent<UIGrid>();
		buttons = new List<AchievementListButton>();
		itemSelected = false;

		main.achievementManager.grid = this;
	}

	/// <summary>
	/// Start registers the grid as well, so calling this only registers it earlier.
	/// </summary>
	public void setup(AchievementManager achievementManager) {
		achievementManager.SetGrid(this);
	}

	void Start() {
		main.achievementManager.SetGrid(this);
	}
	// adds the achievements into the list when they are known.
	public void AddItem(string name, string description, int cashAmount, string spriteName, bool unlocked, int id, bool display) {
		// The prefab must sit in a Resources folder under this exact name.
		GameObject item = Instantiate(Resources.Load("GUI-ListItem-Achievement")) as GameObject;
		item.transform.parent = gameObject.transform;
		// The unit scale stops parenting from changing the item's size.
		item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		item.SetActiveRecursively(display);

		AchievementListButton itemScript = item.GetComponent<AchievementListButton>();
		itemScript.Setup(this, name, description, cashAmount, spriteName, unlocked, id);

		itemScript.disableProgress();
		buttons.Add(itemScript);

		// Each item takes a cell 80 units tall.
		grid.cellHeight = 80f;
		grid.repositionNow = true;
	}

	public void AddItem(string name, string description, int cashAmount, string spriteName, bool unlocked, int id, double progress) {
		GameObject item = Instantiate(Resources.Load("GUI-ListItem-Achievement")) as GameObject;
		item.transform.parent = gameObject.transform;
		item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		item.SetActiveRecursively(true);
		
		AchievementListButton itemScript = item.GetComponent<AchievementListButton>();
		itemScript.Setup(this, name, description, cashAmount, spriteName, unlocked, id);

		itemScript.UpdateProgress(progress);
		buttons.Add(itemScript);
		
		grid.cellHeight = 80f;
		grid.repositionNow = true;
	}

	// earns an achievement on it's behalf if AchievementManager says so
	public void EarnItem(int id) {
		for (int i=0; i<buttons.Count; i++) {
			if (buttons[i].achievementId == id) {
				buttons[i].EarnItem();
			}
		}
	}

	/// Gets the position of an achievement down the grid and shifts the grid to match
	private void FocusOnItem() {
		// temp is scratch here; new items are given the unit scale, not temp.
		temp.Set(0,0,0);

		worldDiff = selectedAchievement.transform.position;
		localDiff = gameObject.transform.InverseTransformPoint(worldDiff);

		temp = gameObject.transform.localPosition;
		gridPositionTween.from = temp;

		// offset accounting for the spacing in this grid.
		float offset = gameObject.transform.parent.localPosition.y;

		// Moves the grid up by the item's local depth, less the parent's y, so the item lines up
		// with the top.
		temp.y = -localDiff.y - offset;
		gridPositionTween.to = temp;

		gridPositionTween.Reset();
		gridPositionTween.Play(true);
	}

	/// Keeps track of when something becomes selected on the field
	public void ItemSelected(AchievementListButton item) {
		// Closes the old item first; its scale-down finishing calls FinishedScaleDown, which then
		// opens the new one.
		if (itemSelected && selectedAchievement != null) {
			selectedAchievement.Close();
		}

		itemSelected = true;
		selectedAchievement = item;

		int openCount = 0;

		for (int i=0; i<buttons.Count; i++) {
			if (buttons[i].open) {
				openCount++;
			}
		}

		// The new item is scaled up here only if nothing is open, otherwise it waits for the old
		// item to finish closing.
		if (openCount == 0) {
			selectedAchievement.ScaleUp();
		}
	}

	/// The only way this can be used is if the item is manually deselected by the user tapping it again
	public void ItemManuallyDeselected(AchievementListButton item) {
		if (item.Equals(selectedAchievement)) {
			itemSelected = false;
			selectedAchievement = null;
		}
	}

	// can I click on the scroll panel?
	public bool CanSelect() {
		if (!itemSelected) {
			return true;
		}
		// Taps are refused while the selected item is still animating.
		if (selectedAchievement != null && !selectedAchievement.animating) {
			return true;
		}
		return false;
	}
	
	/// Shifts grid down and grab focus on the selected item
	public void ItemOpened(Vector2 position) {
		for (int i=0; i<buttons.Count; i++) {
			// In world space a lower y is further down the list, so only items below the opened
			// one shift.
			if (buttons[i].gameObject.transform.position.y < position.y) {
				buttons[i].ShiftDown();
			}
		}
		FocusOnItem();
	}

	/// Shifts grid back up
	public void ItemClosed() {
		for (int i=0; i<buttons.Count; i++) {
			buttons[i].ShiftBack();
		}
	}

	public void FinishedScaleDown() {
		if (selectedAchievement != null) {
			selectedAchievement.ScaleUp();
		}
	}

}
