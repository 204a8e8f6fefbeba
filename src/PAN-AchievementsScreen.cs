/*
 * Two label behaviours each fill their own UILabel from the achievement manager on the main
 * camera's tfMain whenever their object is enabled. AchievementCount also sets the NewAchievements
 * preference to 0 in Start and on every enable after that.
 */
using UnityEngine;

public class AchievementCostCount: MonoBehaviour {
	public UILabel countLabel;
	tfMain main;
	
	void Awake(){
		countLabel = GetComponent<UILabel>();
		main = Camera.mainCamera.GetComponent<tfMain>();
	}
	
	void OnEnable(){
		countLabel.text = main.achievementManager.GetCostCount();
	}
}

public class AchievementCount : MonoBehaviour {
	public UILabel countLabel;
	tfMain main;
	bool started;
	
	void Awake(){
		countLabel = GetComponent<UILabel>();
		main = Camera.mainCamera.GetComponent<tfMain>();
	}
	
	void OnEnable () {
		countLabel.text = main.achievementManager.GetCount();
		if (started)
			GamePrefs.SetInt("NewAchievements", 0);
	}
	
	void Start () {
		started = true;
		GamePrefs.SetInt("NewAchievements", 0);
	}
}
