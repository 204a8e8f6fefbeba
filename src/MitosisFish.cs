/*
 * A fish that periodically produces another fish. Every SPLIT_INTERVAL seconds it plays a spawn
 * animation on a child sprite, and the animation event callback deploys a new fish into the world
 * at that sprite's position. Its level, unlock state and next upgrade cost come from GamePrefs
 * under LEVEL_KEY. InstaCooldown lets a pearl start a split at once, and the splitting flag keeps
 * that from overlapping a split already playing.
 */
using UnityEngine;

public class MitosisFish : Fish {
	protected const int IDLE_MAX_ACCELERATION = 200; // UPGRADE
	protected const int IDLE_MAX_SPEED = 80; // UPGRADE
	
	public const string LEVEL_KEY = "MitosisLevel";
	
	protected static string BARREL_AWAY = "barrelAway";
	protected static string BARREL_TOWARDS = "barrelTowards";
	protected static string EATEN_ANIM = "eaten";
	
	protected static string SWIM_ANIM = "swim";
	
	private const int SPLIT_INTERVAL = 7;
	
	private float timeSinceSplit;
	
	private GameObject spawnFish;
	private tk2dAnimatedSprite animSpriteSpawn;
	private bool splitting;
	
	public override int GetLevel() {
		return GamePrefs.GetBestInt(LEVEL_KEY);
	}
	
	public static int GetLevelForStore() {
		return GamePrefs.GetBestInt(LEVEL_KEY);
	}
	
	public static void Upgrade() {
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		GamePrefs.SetInt(LEVEL_KEY, level + 1);
	}
	
	/// <summary>
	/// Only moves level 0 to 1, so calling it on an upgraded fish leaves the level unchanged.
	/// </summary>
	public static void Unlock() {
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		if (level == 0) {
			GamePrefs.SetInt(LEVEL_KEY, 1);
		}
	}
	
	/// <summary>
	/// Cost of the next level: 5000 to unlock from level 0, 8000 at level 1, 10000 at level 2, and
	/// 0 from level 3 on.
	/// </summary>
	public static int GetCost() {
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		switch (level) {
			case 0:
				return 5000;
			case 1:
				return 8000;
			case 2:
				return 10000;
				
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// The instance is created inactive and parked off screen at (-200, -200) until Deploy places
	/// it.
	/// </summary>
	public MitosisFish(World refWorld, int layer) : base (refWorld, layer) {
		gameObject = (GameObject.Instantiate(Resources.Load("Asset-Fish-Mitosis")) as GameObject);
		
		transform = gameObject.transform;
		gameObject.SetActiveRecursively(false);
		
		maxSpeed 		= 200f;
		maxAccel 		= 1200f;
		school 			= null;
		
		timeAdjust 		= 0f;
		wanderAngle 	= 0f;
		position 		= new Vector2(-200f, -200f);
		
		state 			= IDLE;
		
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		splitting = false;
				
		spawnFish = gameObject.transform.FindChild("Asset-Fish-Mitosis-Spawn").gameObject;
		animSpriteSpawn = spawnFish.GetComponent<tk2dAnimatedSprite>();
		
		scatterTime = 0f;
		numCohesionFish = 0;
		
		type = MITOSIS_FISH;
		
		timeSinceSplit = 0f;
		
		level = GetLevel();
		
		pearl = gameObject.transform.Find("Asset-Item-Pearl").GetComponent<tk2dAnimatedSprite>();
		pearl.color = Color.clear;
	}
	
	/// <summary>
	/// Resets the split timer, hides the spawn child and clears splitting, so a redeployed fish
	/// starts a fresh cycle.
	/// </summary>
	public override void Deploy(float startPositionX, float startPositionY, int newState) {
		base.Deploy(startPositionX, startPositionY, newState);
		timeSinceSplit = 0f;
		
		animSpriteSpawn.SetFrame(0);
		spawnFish.SetActiveRecursively(false);
		
		splitting = false;
		
		pearl.color = Color.clear;
	}
	
	/// <summary>
	/// The test is a strict greater-than against 7, so with 0.5-second steps the split fires on the
	/// step that reaches 7.5. The timer restarts when the animation starts, not when it ends.
	/// </summary>
	private void Split(float delta) {
		timeSinceSplit += delta;
		 
		if (timeSinceSplit > SPLIT_INTERVAL) { // Timer to split is SPLIT_INTERVAL seconds, consider upgrade
			timeSinceSplit = 0f;
			spawnFish.SetActiveRecursively(true);
			animSpriteSpawn.Play("Spawn");
			splitting = true;
			
			animSpriteSpawn.animationEventDelegate = FinishedSplit;
		}
	}
	
	/// <summary>
	/// Animation event callback; the new fish is deployed in this fish's current state.
	/// </summary>
	private void FinishedSplit(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum) {
		world.DeployFish(animSpriteSpawn.transform.position.x, animSpriteSpawn.transform.position.y, state);
		
		// last achievement check
		StatisticsTracker.mitosisSpawns++;
		StatisticsTracker.DarwinSpawn();
		
		splitting = false;
	}
	
	/// <summary>
	/// A caught fish, or play before the tutorial is finished, does not advance the split timer.
	/// </summary>
	public override void Update(float delta) {
		base.Update(delta);
		
		if (state != CAUGHT &&
			tfMain.currentMode.tutorialFinished) {
			Split(delta);
		}
	}
	
	// pearl upgraded instant cooldown
	public override void InstaCooldown() {
		// Skipped while a split is already playing or the fish is eaten, so a pearl cannot start a
		// second, overlapping spawn.
		if (splitting == false &&
			state != EATEN) {
			base.InstaCooldown();
			
			timeSinceSplit = 0f;
			
			// last achievement check
			StatisticsTracker.pearlEffectiveUse++;
			
			spawnFish.SetActiveRecursively(true);
			animSpriteSpawn.Play("Spawn");
			splitting = true;
			
			animSpriteSpawn.animationEventDelegate = FinishedSplit;
		}
	}
}
