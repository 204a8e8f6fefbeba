/*
 * Links a checkbox to music muting. Awake registers this component as the camera SoundManager's
 * musicMute, so SetValue can set the box from code; toggling the box calls ToggleMusicMute.
 */
using UnityEngine;

public class MusicMute : MonoBehaviour {

    private UICheckbox muteCheckBox;
    private SoundManager soundManager;

	void Awake () {
        soundManager = Camera.mainCamera.GetComponent<SoundManager>();
        muteCheckBox = gameObject.GetComponent<UICheckbox>();
        soundManager.musicMute = this;
	}

    private void OnActivate(bool isActive)
    {
        tfMain.soundManager.ToggleMusicMute(isActive);
    }

    public void SetValue(bool check)
    {
        muteCheckBox.isChecked = check;
    }
	
}
