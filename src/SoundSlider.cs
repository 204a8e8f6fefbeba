/*
 * Binds a UISlider to sound volume. Awake registers it as the camera SoundManager's soundSlider,
 * moving the slider sends the value to SetSoundVolume, and SetValue sets it from code and forces a
 * redraw.
 */
using UnityEngine;

public class SoundSlider : MonoBehaviour {

    UISlider slider;
    private SoundManager soundManager;

    void Awake()
    {
        soundManager = Camera.mainCamera.GetComponent<SoundManager>();
        soundManager.soundSlider = this;
        slider = gameObject.GetComponent<UISlider>();
    }

    void OnSliderChange(float volume)
    {
		tfMain.soundManager.SetSoundVolume(volume);
    }

    public void SetValue(float sliderValue)
    {
			slider.sliderValue = sliderValue;
			slider.ForceUpdate();
    }

	/// <summary>
	/// Redraws the slider only when confirm is true; false does nothing.
	/// </summary>
	public void UpdateSlider(bool confirm)
	{
		if (confirm)
		{
			slider.ForceUpdate();
		}
	}
}
