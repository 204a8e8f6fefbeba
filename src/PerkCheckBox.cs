/*
 * Keeps a perk checkbox in step with the sibling "Checkbox" icon under a StoreItemButton. Checking
 * it applies the perk only when the button's CanSetPerk allows it; otherwise both boxes are forced
 * back off. Unchecking clears the icon and calls RemovePerk.
 */
using UnityEngine;

public class PerkCheckBox : MonoBehaviour {

    private UICheckbox perkCheckBox, iconCheckBox;
    private StoreItemButton parentButton;
    private bool firstActivate = true;

	void Awake () {
        perkCheckBox = gameObject.GetComponent<UICheckbox>();
        iconCheckBox = transform.parent.Find("Checkbox").GetComponent<UICheckbox>();
        parentButton = gameObject.transform.parent.gameObject.GetComponent<StoreItemButton>();
	}

    /// <summary>
    /// The first OnActivate on an unlocked button is ignored, and a locked button ignores every
    /// call. In both cases firstActivate is cleared after the first call.
    /// </summary>
    private void OnActivate(bool isActive)
    {
        if (firstActivate && parentButton.unlocked)
        {
            firstActivate = false;
        } else if (parentButton.unlocked)
        {
            if (isActive)
            {
                if (parentButton.CanSetPerk())
                {
                    perkCheckBox.isChecked = true;
                    iconCheckBox.isChecked = true;
                    iconCheckBox.checkSprite.spriteName = perkCheckBox.checkSprite.spriteName;
                }else
                {
                    perkCheckBox.isChecked = false;
                    iconCheckBox.isChecked = false;
                    iconCheckBox.checkSprite.spriteName = perkCheckBox.checkSprite.spriteName;
                }
            }else
            {
                iconCheckBox.isChecked = false;
                parentButton.RemovePerk();
            }
        } else
        {
        }

        if (firstActivate)
        {
            firstActivate = false;
        }
    }
}
