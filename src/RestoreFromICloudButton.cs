/*
 * Shows a loading indicator, starts a cloud restore of the saved prefs, and reports Success or
 * Failed when the matching notification arrives.
 */
using UnityEngine;

public class RestoreFromICloudButton : MonoBehaviour {

	public RestoreFromICloudButton () {
	}
	
	void OnClick() {
		tfMain.uiManager.ShowLoading();
		NotificationDispatcher<int>.AddReceiver(CloudDataLoaded);
		GamePrefs.RestoreAllFromGPGCloud();
	}

    public void CloudDataLoaded(int data, string context)
    {
        // Only the "cloudRestore" context ends the wait; other int notifications are ignored and
        // leave the receiver registered. A data value of -1 means failure.
        if (context.Equals("cloudRestore"))
        {
            NotificationDispatcher<int>.RemoveReceiver(CloudDataLoaded);
            tfMain.uiManager.RemoveLoading();
            if (data != -1)
            {
                tfMain.uiManager.ShowIAPTransactionOutcome("Success", "");
            } else
            {
                tfMain.uiManager.ShowIAPTransactionOutcome("Failed", "");
            }
        }
    }
	
}
