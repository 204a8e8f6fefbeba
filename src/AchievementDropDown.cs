/*
 * Slides an achievement banner down 100 units, keeps it there for just over two seconds, then
 * plays the same tween backwards to lift it. Awake registers this component with the achievement
 * manager. Deploy starts a drop only when no animation is running; otherwise it queues the data.
 * FinishedPullUp then replays the oldest queued entry, so banners appear one at a time in arrival
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementDropDown : MonoBehaviour {

	// game objects
	private tfMain main;
	private UILabel rewardLabel, titleLabel;
	private UISprite iconSprite;
	private TweenPosition positionTween;

	// booleans
	private bool droppedDown, animating, setup;

	// counters and timers
	private float timeDown;

	// misc 
	private Vector3 temp = new Vector3();
	/// <summary>
	/// Three parallel queues with one entry per waiting banner, added to and removed from together
	/// so their indexes stay aligned; index 0 is the oldest.
	/// </summary>
	private List<string> titleList = new List<string>();
	private List<string> spriteList = new List<string>();
	private List<int> rewardList = new List<int>();

	void Awake () {

		// set references
		titleLabel = gameObject.transform.Find("Title").GetComponent<UILabel>();
		rewardLabel = gameObject.transform.Find("Reward").GetComponent<UILabel>();
		iconSprite = gameObject.transform.Find("Sprite (Achievements)").GetComponent<UISprite>();
		positionTween = gameObject.GetComponent<TweenPosition>();
		main = Camera.mainCamera.GetComponent<tfMain>();
		// set this script to the drop down variable in achievement manager
		main.achievementManager.dropDown = this;

		// initialise variables
		animating = false;
		droppedDown = false;
		temp = new Vector3();
		timeDown = 0f;

		setup = true;
	}

	public void Reset() {
		// Before Awake has run the cached references are unset, so Reset does nothing.
		if (setup) {
			animating = false;
			droppedDown = false;
			timeDown = 0f;
		
			temp = gameObject.transform.localPosition;
			temp.y = 300f;
			gameObject.transform.localPosition = temp;

			positionTween.Reset();
		}
	}
	
	public void Deploy (string title, int reward, string spriteName) {
		if (!animating) {
			titleLabel.text = title;
			rewardLabel.text = "" + reward;
			animating = true;
			temp = gameObject.transform.localPosition;
			positionTween.from = temp;
			temp.y -= 100;
			positionTween.eventReceiver = gameObject;
			positionTween.to = temp;
			positionTween.callWhenFinished = "FinishedDropDown";
			positionTween.Play(true);

			iconSprite.spriteName = spriteName;
			return;	} else {
			titleList.Add(title);
			rewardList.Add(reward);
			spriteList.Add(spriteName);
		}
	}

	void Update () {
		if (droppedDown) {
			timeDown += Time.deltaTime;
			// Time is counted from FinishedDropDown. Clearing droppedDown makes the pull-up start
			// only once, and the reversed tween returns the banner to its from position.
			if (timeDown > 2f) {
				droppedDown = false;

				positionTween.eventReceiver = gameObject;
				positionTween.callWhenFinished = "FinishedPullUp";
				positionTween.Play(false);

			}
		}
	}

	public void FinishedDropDown() {
		droppedDown = true;
		timeDown = 0f;
	}

	public void FinishedPullUp() {
		animating = false;
		// animating is cleared first so the Deploy call below plays the entry instead of queueing
		// it again.
		if (titleList.Count > 0) {
			string title = titleList[0];
			string sprite = spriteList[0];
			int reward = rewardList[0];
			titleList.RemoveAt(0);
			rewardList.RemoveAt(0);
			spriteList.RemoveAt(0);

			Deploy(title, reward, sprite);
		}
	}
}
