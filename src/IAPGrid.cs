/*
 * Builds and lays out the store's list of purchasable items and decides which one is expanded.
 * AddItem spawns each row from a resource prefab and keeps track of it, and rows report selection,
 * opening and closing back here. Only one row is selected at a time: choosing a new one closes the
 * old one, and the new one grows only after the old one has shrunk, through FinishedScaleDown.
 * When a row opens, the rows below it shift down and the grid tweens to bring that row into view.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPGrid : MonoBehaviour {
	private UIGrid grid;
	private List<IAPListButton> buttons;
	private Vector3 temp = new Vector3(1, 1, 1);
	
	private bool itemSelected;
	private IAPListButton selectedIAP;
	
	private TweenPosition gridPositionTween;
	private Vector3 worldDiff;
	private Vector3 localDiff;
	
	private tfMain main;
	
	void Awake() {
		main = Camera.mainCamera.GetComponent<tfMain>();
		
		gridPositionTween = gameObject.GetComponent<TweenPosition>();
		
		grid = gameObject.GetComponent<UIGrid>();
		
		buttons = new List<IAPListButton>();
		
		itemSelected = false;
	}
	
	public void AddItem(StoreManager storeManager, int id, string spriteName, string name, string description, string coins, string price)  {
		// instantiate button
		GameObject listItem = Instantiate(Resources.Load("GUI-ListItem-Shop-Coins-Android 1")) as GameObject;
		
		// set transform properties
		listItem.transform.parent = gameObject.transform;
		temp.Set(1, 1, 1);
		listItem.transform.localScale = temp;
		// Keeps the prefab's z but zeroes x and y; setting repositionNow below makes the UIGrid
		// lay the rows out again.
		temp = listItem.transform.localPosition;
		temp.x = 0;
		temp.y = 0;
		
		listItem.transform.localPosition = temp;
		listItem.SetActiveRecursively(true);
		
		IAPListButton button = listItem.GetComponent<IAPListButton>();
		button.Setup(this, storeManager, id, spriteName, name, description, coins, price, true);
		button.ShowDescription(false);
		
		buttons.Add(button);
		
		// Each row gets a 90-unit slot in the grid.
		grid.cellHeight = 90;
		grid.repositionNow = true;
	}
	
	private void FocusOnItem() {
		temp.Set(0, 0, 0);
		
		worldDiff = selectedIAP.transform.position;
		localDiff = gameObject.transform.InverseTransformPoint(worldDiff);
		
		temp = gameObject.transform.localPosition;
		gridPositionTween.from = temp;
		
		// The grid's new y is minus the row's local y, less the parent's y minus 50; a row at
		// local y -180 with a parent at y 20 gives 180 - (20 - 50) = 210.
		float extra = gameObject.transform.parent.localPosition.y - 50f;
		temp.y = -localDiff.y - extra;
		gridPositionTween.to = temp;
		
		// The tween is rewound before playing so that it runs from the new from value to the new
		// to value.
		gridPositionTween.Reset();
		gridPositionTween.Play(true);
	}
	
	public void DisableItem(int iapId) {
		for (int i = 0; i < buttons.Count; i++) {
			if (buttons[i].iapId == iapId) {
				buttons[i].Disable();
			}
		}
	}
	
	public void ItemSelected(IAPListButton item) {
		// The previous row is closed first; when its scale-down finishes it calls
		// FinishedScaleDown here, and that grows the new selection.
		if (itemSelected && selectedIAP != null) {
			selectedIAP.Close();
		}
		
		itemSelected = true;
		selectedIAP = item;
		
		int count = 0;
		
		// Counts rows still expanded, which includes the old row while it shrinks, because its
		// open flag only clears when the scale-down finishes.
		for (int i = 0; i < buttons.Count; i++) {
			if (buttons[i].open) {
				count++;
			}
		}
		
		// scale up the selected button right away only if no other button is open
		if (count == 0) {
			selectedIAP.ScaleUp();
		}
	}
	
	public void ItemManuallyDeselected(IAPListButton item) {
		if (item.Equals(selectedIAP)) {
			itemSelected = false;
			selectedIAP = null;
		}
	}
	
	/// <summary>
	/// Selection is allowed when nothing is selected or when the selected row has finished
	/// animating.
	/// </summary>
	public bool CanSelect() {
		if (itemSelected == false) return true;
		if (selectedIAP != null && selectedIAP.animating == false) return true;
		return false;
	}
	
	public void ItemOpened(Vector2 position) {
		for (int i = 0; i < buttons.Count; i++) {
			// Compares world y values, so only rows lower on screen than the opened row shift
			// down.
			if (buttons[i].gameObject.transform.position.y < position.y) {
				buttons[i].ShiftDown();
			}
		}
		
		FocusOnItem();
	}
	
	public void ItemClosed() {
		// Every row is asked to shift back; rows that never shifted ignore the call.
		for (int i = 0; i < buttons.Count; i++) {
			buttons[i].ShiftBack();
		}
	}
	
	// trigger the scale up on the selected button
	public void FinishedScaleDown() {
		// This is null after a manual deselect, so closing a row with nothing new chosen grows
		// nothing.
		if (selectedIAP != null) {
			selectedIAP.ScaleUp();
		}
	}
}
