using UnityEngine;

// Script used by the 'Close' button on transaction outcome dialogs.
// This simply removes the dialog elements from the main canvas to which it belongs and lets the player
// get back to playing.

public class CloseDialog : MonoBehaviour {
	
	public static bool iap = false;
	public static bool social;

	/// <summary>
	/// The iap flag is checked first, so when both flags are set only the purchase dialog is
	/// closed.
	/// </summary>
	void OnClick () {
		if(iap){
			IAPManager.CloseTransactionOutcome();
		} else if (social){
			tfMain.uiManager.RemovetransactionOutcome();
		}
	}
}
