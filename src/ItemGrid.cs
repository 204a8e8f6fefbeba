/*
 * Builds and manages a vertical list of store entries (StoreItemButton children of this object)
 * and tracks which one is selected and open. AddItem instantiates a prefab per entry, registers it
 * in buttons and asks the UIGrid to lay the rows out again; the Update methods forward new data to
 * the buttons with a matching itemId. Each button is handed this grid in Setup, and the selection
 * methods (ItemSelected, ItemOpened, ItemClosed, ItemManuallyDeselected) keep selectedItem and
 * itemSelected in step. When an entry opens, the entries below it shift down and the grid tweens
 * its own position so the opened entry moves into view.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemGrid : MonoBehaviour {

    /// <summary>
    /// The currently selected entry, or null; always set and cleared together with itemSelected.
    /// </summary>
    public StoreItemButton selectedItem;
    public List<StoreItemButton> buttons;

    private UIGrid grid;
    private bool itemSelected;
    private TweenPosition gridPositionTween;

    private Vector3 worldDiff;
    private Vector3 localDiff;

    /// <summary>
    /// Scratch vector shared by AddItem and FocusOnItem; each use overwrites it before reading, so
    /// it carries nothing between calls.
    /// </summary>
    private Vector3 temp = new Vector3(1f, 1f, 1f);

	void Awake () {
        gridPositionTween = gameObject.GetComponent<TweenPosition>();
        grid = gameObject.GetComponent<UIGrid>();
        // Six is only the starting capacity; the list grows past it.
        buttons = new List<StoreItemButton>(6);
        itemSelected = false;
	}

    /// <summary>
    /// The overload with the unlocked flag loads the fish-row prefab, and the one without it loads
    /// the item-row prefab. Otherwise both do the same: parent the row under this grid, scale it
    /// 1.2 in x and y, and register it.
    /// </summary>
    public void AddItem(StoreManager storeManager, int id, string sprite, string name, string description, string unlockText, int cost, int count, bool preferenced, bool unlocked)
    {
        GameObject go = Instantiate(Resources.Load("GUI-ListItem-Shop-Fish 2")) as GameObject;
        go.transform.parent = gameObject.transform;
        temp.Set(1.2f, 1.2f, 1f);
        go.transform.localScale = temp;
        StoreItemButton button = go.GetComponent<StoreItemButton>();
        button.Setup(storeManager, this, id, sprite, name, description, unlockText, cost, count, preferenced, unlocked);
        buttons.Add(button);
        grid.cellHeight = 95f;
        // repositionNow makes UIGrid lay out its children on its next update, so adding several
        // rows in a row triggers one layout.
        grid.repositionNow = true;
    }

    public void AddItem(StoreManager storeManager, int id, string sprite, string name, string description, string unlockText, int cost, int count, bool preferenced)
    {
        GameObject go = Instantiate(Resources.Load("GUI-ListItem-Shop-Item 1")) as GameObject;
        go.transform.parent = gameObject.transform;
        temp.Set(1.2f, 1.2f, 1f);
        go.transform.localScale = temp;
        StoreItemButton button = go.GetComponent<StoreItemButton>();
        button.Setup(storeManager, this, id, sprite, name, description, unlockText, cost, count, preferenced);
        buttons.Add(button);
        grid.cellHeight = 95f;
        grid.repositionNow = true;
    }

    /// <summary>
    /// All of these forwarding methods scan the whole list: an unknown itemId does nothing, and
    /// duplicate ids all receive the update.
    /// </summary>
    public void UpdateItem(int itemId, string description, string unlockText, int cost, int count, bool preferenced)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].itemId == itemId)
            {
                buttons[i].UpdateItem(description, unlockText, cost, count, preferenced);
            }
        }
    }

    public void UpdateCost(int itemId, int cost)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].itemId == itemId)
            {
                buttons[i].UpdateCost(cost);
            }
        }
    }

    public void UpdateItem(int itemId, int count, bool preferenced)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].itemId == itemId)
            {
                buttons[i].UpdateItem(count, preferenced);
            }
        }
    }

    public void UpdateItem(int itemId, bool preferenced)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].itemId == itemId)
            {
                buttons[i].UpdateItem(preferenced);
            }
        }
    }

    public void UpdateOnEnable(int itemId, string description, string unlockText, int cost, int count, bool unlocked)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].itemId == itemId)
            {
                buttons[i].UpdateOnEnable(description, unlockText, cost, count, unlocked);
            }
        }
    }

    /// <summary>
    /// Needs selectedItem set. It converts the item's world position into this grid's local space,
    /// then targets y = -localDiff.y - parent y, keeping x and z. Example: item at local y -190
    /// with the parent at local y 40 gives a target y of 150. Reset followed by Play(true) restarts
    /// the tween forward from the current position.
    /// </summary>
    private void FocusOnItem()
    {
        temp.Set(0, 0, 0);

        worldDiff = selectedItem.transform.position;
        localDiff = gameObject.transform.InverseTransformPoint(worldDiff);


        temp = gameObject.transform.localPosition;
        gridPositionTween.from = temp;

        float topBarHeight = gameObject.transform.parent.localPosition.y;

        temp.y = -localDiff.y - topBarHeight;
        gridPositionTween.to = temp;
        gridPositionTween.Reset();
        gridPositionTween.Play(true);
    }

    /// <summary>
    /// Closes the previously selected entry, if any, before recording the new one.
    /// </summary>
    public void ItemSelected(StoreItemButton item)
    {
        if (itemSelected && selectedItem != null)
        {
            selectedItem.Close();
        }


        itemSelected = true;
        selectedItem = item;
    }

    /// <summary>
    /// Clears the selection only if item is the current selection; a deselect from any other button
    /// is ignored.
    /// </summary>
    public void ItemManuallyDeselected(StoreItemButton item)
    {
        if (item.Equals(selectedItem))
        {
            itemSelected = false;
            selectedItem = null;
        }
    }

    /// <summary>
    /// A state where itemSelected is true but selectedItem is null returns false.
    /// </summary>
    public bool CanSelect()
    {
        if (!itemSelected)
        {
            return true;
        }
        else if (selectedItem != null && !selectedItem.animating)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// position is the opened entry's world position. Only rows strictly below it shift down.
    /// Example: with the opened row at y 0.3 and rows at 0.5, 0.3 and 0.1, only the 0.1 row moves.
    /// </summary>
    public void ItemOpened(Vector2 position)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].gameObject.transform.position.y < position.y)
            {
                buttons[i].ShiftDown();
            }
        }
        FocusOnItem();
    }

    /// <summary>
    /// Calls ShiftBack on every row, not only on the rows that were shifted down.
    /// </summary>
    public void ItemClosed()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].ShiftBack();
        }
    }

    public void CloseOpenItem()
    {
        if (selectedItem != null)
        {
            selectedItem.Close();
            ItemManuallyDeselected(selectedItem);
        }
    }

    /// <summary>
    /// Returns as soon as any row is animating, even before the matching row is found. If no row is
    /// animating and ids repeat, the last matching row is the one that opens.
    /// </summary>
    public void ManuallyOpen(int itemId)
    {
        StoreItemButton item = null;
        bool canOpen = true;
        for (int i = 0; i < buttons.Count; i++)
        {
            canOpen = !buttons[i].animating;
            if (buttons[i].itemId == itemId)
            {
                item = buttons[i];
            }
            if (!canOpen)
            {
                return;
            }
        }

        if (canOpen && item != null)
        {
            item.Open();
        }
    }
    
    /// <summary>
    /// An enabled SpringPanel on the parent counts as motion, just like any row with animating set.
    /// </summary>
    public bool ButtonsAnimating()
    {
        SpringPanel sp = transform.parent.GetComponent<SpringPanel>();
        if(sp != null && sp.enabled)
        {
            return true;
        }

        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].animating)
            {
                return true;
            }
        }
        return false;
    }
}
