/*
 * Passes its itemId, set by SwapFish.Launch, to the open swap prompt, which it finds by name on
 * the first click.
 */
using UnityEngine;

public class SwapFishButton : MonoBehaviour
{
	public int itemId;
	
	SwapFish swapFish;
	
	private void OnClick() {
		if (swapFish == null) {
			swapFish = GameObject.Find("GUI-Prompt-Fish-Swapout(Clone)").GetComponent<SwapFish>();
		}
		swapFish.PerkSelected(itemId);
	}
}
