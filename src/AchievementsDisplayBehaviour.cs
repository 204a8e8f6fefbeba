/*
 * Builds the label text each time it is enabled, adding a line for every index from 0 to 4 whose
 * achievement flag is false. If all five flags are set, the label is empty.
 */
using UnityEngine;

public class AchievementsDisplayBehaviour : MonoBehaviour {
	public UILabel achievementsLabel;

	void Awake () {
		achievementsLabel = this.GetComponent<UILabel>();
	}

	void OnEnable () {
		string displayMyAchievements = "";
		if (!AchievementManager.achievements[0]) displayMyAchievements+="\n Stayed alive for 2 minutes!";
		if (!AchievementManager.achievements[1]) displayMyAchievements+="\n Stayed alive for 5 minutes!";

		if (!AchievementManager.achievements[2]) displayMyAchievements+="\n Jumped out of the water!";
		if (!AchievementManager.achievements[3]) displayMyAchievements+="\n Lost all fish in a single net!";
		if (!AchievementManager.achievements[4]) displayMyAchievements+="\n Survivor!";

		achievementsLabel.text = displayMyAchievements;
	}
}
