/*
 * A special fish that pulls nearby bubbles toward itself. Each update while it is active, it marks
 * bubbles within a radius of 150 with its position as their suction target. It opens or closes its
 * mouth animation depending on whether any are caught, and starts or stops a looping sound with
 * it. mouthInAction blocks new mouth or roll animations until a completion callback clears it.
 * upsidedown stores a barrel roll requested mid-animation, which FinishedClosing then performs.
 * Its level is stored in GamePrefs under LEVEL_KEY, which the static Unlock, Upgrade and GetCost
 * read.
 */
using UnityEngine;

public class SuctionFish : Fish
{
	protected const int IDLE_MAX_ACCELERATION = 200;
	protected const int IDLE_MAX_SPEED = 80;
	public const string LEVEL_KEY = "SuckerLevel";
	protected static string BARREL_AWAY = "barrelAway";
	protected static string BARREL_TOWARDS = "barrelTowards";
	protected static string EATEN_ANIM = "eaten";
	protected static string SWIM_ANIM = "swim";

	/// <summary>
	/// Re-centred on the fish at every DetectBubble. The radius is 150.
	/// </summary>
	private Circle suctionCircle;
	private bool sucking;
	private bool mouthOpen;
	private bool mouthInAction;
	/// <summary>
	/// Toggled when a barrel roll is requested during suction or a mouth animation. FinishedClosing
	/// performs the roll later.
	/// </summary>
	private bool upsidedown;

	public SuctionFish(World refWorld, int layer) : base(refWorld, layer)
	{
		suctionCircle = new Circle(OFF_SCREEN, OFF_SCREEN, 150);

		gameObject = Object.Instantiate(Resources.Load("Asset-Fish-Sucker")) as GameObject;
		transform = gameObject.transform;
		gameObject.SetActiveRecursively(false);

		maxSpeed = DEFAULT_MAX_SPEED;
		maxAccel = DEFAULT_MAX_ACCELERATION;
		school = null;
		timeAdjust = 0;
		wanderAngle = 0f;
		position.Set(OFF_SCREEN, OFF_SCREEN);
		state = IDLE;
		
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		scatterTime = 0;
		numCohesionFish = 0;
		type = Fish.SUCTION_FISH;
		sucking = false;
		mouthOpen = false;
		mouthInAction = false;
		upsidedown = false;
		level = GetLevel();
	}

	public static void Upgrade()
	{
		// Adds one to the stored level with no cap. Past level 2, GetCost returns 0.
		int currentLevel = GamePrefs.GetBestInt(LEVEL_KEY);
		GamePrefs.SetInt(LEVEL_KEY, currentLevel + 1);
	}

	/// <summary>
	/// Writes level 1 only when the stored level is 0, so calling it again never lowers an upgraded
	/// level.
	/// </summary>
	public static void Unlock()
	{
		int currentLevel = GamePrefs.GetBestInt(LEVEL_KEY);
		if(currentLevel == 0)
		{
			GamePrefs.SetInt(LEVEL_KEY, 1);
		}
	}

	public override int GetLevel()
	{
		return GamePrefs.GetBestInt(LEVEL_KEY);
	}

	public static int GetLevelForStore()
	{
		return GamePrefs.GetBestInt(LEVEL_KEY);
	}

	public override void ChangeState(int newState)
	{
		base.ChangeState(newState);
		// Checks the state after base.ChangeState. In leaving, eaten or caught states, the bubbles
		// it is holding are let go.
		if(state == Fish.GTFO || state == Fish.EATEN || state == CAUGHT)
		{
			ReleaseBubbles();
		}
		if(newState == CAUGHT)
		{
			mouthInAction = true;
			animSprite.Play("closing");
			animSprite.animationCompleteDelegate = FinishedClosing;
			tfMain.soundManager.StopSuckerFishLoop();
		}
	}

	public override void Deploy(float startPositionX, float startPositionY, int newState)
	{
		base.Deploy(startPositionX, startPositionY, newState);
		mouthOpen = false;
		mouthInAction = false;
		sucking = false;
		tfMain.soundManager.StopSuckerFishLoop();
	}

	/// <summary>
	/// Price of the next level from the stored level: 0 costs 5000, 1 costs 8000, 2 costs 10000,
	/// and any other level costs 0.
	/// </summary>
	public static int GetCost()
	{
		int currentLevel = GamePrefs.GetBestInt(LEVEL_KEY);
		switch(currentLevel)
		{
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

	void ReleaseBubbles()
	{
		tfMain.soundManager.StopSuckerFishLoop();
		// Clears suction on every enabled bubble, not only those this fish pulled.
		for(int i = 0; i < world.enabledBubbles.Count; i++)
		{
			world.enabledBubbles[i].suctionApplied = false;
		}
	}

	void DetectBubble()
	{
		int bubblesSucked = 0;

		suctionCircle.x = position.x;
		suctionCircle.y = position.y;

		for(int i = 0; i < world.enabledBubbles.Count; i++)
		{
			// Bubbles in POP state are skipped. Every other bubble is re-marked on each call, so
			// one that drifts outside the circle is released the same frame.
			if(world.enabledBubbles[i].state != Bubble.POP)
			{
				if(suctionCircle.Contains(world.enabledBubbles[i].position))
				{
					bubblesSucked++;
					world.enabledBubbles[i].suctionTarget = position;
					world.enabledBubbles[i].suctionApplied = true;
				}
				else
				{
					world.enabledBubbles[i].suctionApplied = false;
				}
			}
		}

		// Any caught bubble opens the mouth. With none caught, the mouth closes only if it was
		// sucking or open, which avoids replaying the closing animation every frame.
		if(bubblesSucked > 0)
		{
			sucking = true;
			OpenMouth();
		}
		else if(sucking || mouthOpen)
		{
			sucking = false;
			CloseMouth();
		}
	}

	void OpenMouth()
	{
		// Ignored while the mouth is already open or an animation is running. The completion
		// callback sets mouthOpen.
		if(!mouthOpen && !mouthInAction)
		{
			mouthInAction = true;
			animSprite.Play("opening");
			animSprite.animationCompleteDelegate = FinishedOpening;
			tfMain.soundManager.PlaySuckerFishLoop();
		}
	}

	void CloseMouth()
	{
		if(mouthOpen && !mouthInAction)
		{
			mouthInAction = true;
			animSprite.Play("closing");
			animSprite.animationCompleteDelegate = FinishedClosing;
			tfMain.soundManager.StopSuckerFishLoop();
		}
	}

	protected override void DoABarrelRoll(float direction)
	{
		// While sucking or animating, the roll is deferred by flipping upsidedown. Two deferred
		// requests cancel each other out.
		if(!sucking && !mouthInAction)
		{
			FlipVertical();
			if(Random.Range(0, 2) == 0)
			{
				animSprite.Play(BARREL_AWAY);
			}
			else
			{
				animSprite.Play(BARREL_TOWARDS);
			}
			animSprite.animationCompleteDelegate = FinishedBarrelRoll;
		}
		else
		{
			upsidedown = !upsidedown;
		}
	}

	public void FinishedOpening(tk2dAnimatedSprite sprite, int clipId)
	{
		mouthOpen = true;
		mouthInAction = false;
		animSprite.Play("open");
		animSprite.animationCompleteDelegate = null;
	}

	public void FinishedClosing(tk2dAnimatedSprite sprite, int clipId)
	{
		mouthOpen = false;
		mouthInAction = false;
		tfMain.soundManager.StopSuckerFishLoop();
		// If a roll was deferred, it is played now instead of the swim loop, and the flag is
		// cleared.
		if(!upsidedown)
		{
			animSprite.Play(SWIM_ANIM);
			animSprite.animationCompleteDelegate = null;
		}
		else
		{
			upsidedown = false;
			FlipVertical();
			if(Random.Range(0, 2) == 0)
			{
				animSprite.Play(BARREL_AWAY);
			}
			else
			{
				animSprite.Play(BARREL_TOWARDS);
			}
			animSprite.animationCompleteDelegate = FinishedBarrelRoll;
		}
	}

	
	public override void FinishedBarrelRoll(tk2dAnimatedSprite sprite, int clipId)
	{
		tfMain.soundManager.StopSuckerFishLoop();
		mouthOpen = false;
		mouthInAction = false;
		animSprite.Play(SWIM_ANIM);
		animSprite.animationCompleteDelegate = null;	
	}

	public override void Update(float delta)
	{
		base.Update(delta);

		// Detection stops in the leaving, eaten and caught states, so bubbles released by
		// ChangeState are not recaptured.
		if(state != Fish.GTFO && state != Fish.EATEN && state != CAUGHT)
		{
			DetectBubble();
		}
	}
}
