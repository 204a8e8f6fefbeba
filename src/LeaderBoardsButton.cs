/*
 * On click, shows either achievements or high scores through the SocialManager object found by
 * name at Start; the isAchievements flag chooses which.
 */
using UnityEngine;

public class LeaderBoardsButton : MonoBehaviour {

    private SocialManager socialManager;
    public bool isAchievements;

	void Start () {
        socialManager = GameObject.Find("SocialManager").GetComponent<SocialManager>();
	}
	
	// Update is called once per frame
	void Update () {
	}

    void OnClick()
    {
        if (isAchievements)
        {
            socialManager.ShowAchievements();
        }else
        {
            socialManager.ShowHighScores();
        }
    }
}
