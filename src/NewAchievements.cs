/*
 * When enabled, reads the "NewAchievements" pref (default 0). A positive count shows the badge
 * with that number in its "Label" child; a count of zero or less deactivates the object and all
 * its children.
 */
using UnityEngine;

public class NewAchievements : MonoBehaviour {

	public UILabel countLabel;

	void Awake () {
        countLabel = gameObject.transform.Find("Label").GetComponent<UILabel>();
	}

    void OnEnable()
    {
		int count = GamePrefs.GetInt("NewAchievements", 0);

		if (count > 0)
		{
            gameObject.SetActiveRecursively(true);
			if (countLabel == null)
			{
                countLabel = gameObject.transform.Find("Label").GetComponent<UILabel>();
			}
			
			countLabel.text = "" + count;
		}else
		{
            gameObject.SetActiveRecursively(false);
		}
    }
}
