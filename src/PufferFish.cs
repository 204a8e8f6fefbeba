/*
 * Defines a puffer fish that can inflate to shield its school. Inflate puts it into PUFFED_UP at
 * low speed, PuffedUp counts five seconds while fading its tint and then starts the deflate clip,
 * and FinishedDeflate restores swimming and applies any state queued in the meantime. The shared
 * school.inflateReady flag is cleared on inflate and set again by UpdateDefence once the
 * seven-second cooldown and colour refill finish, or at once by Gtfo or InstaCooldown. Update
 * picks a steering behaviour per state and UpdatePosition turns it into motion, while the static
 * methods read and raise the saved upgrade level.
 */
using UnityEngine;
using tk2dRuntime.TileMap;

public class PufferFish : Fish
{
	public const int PUFFED_UP = 200;

	/// <summary>
	/// Tint channels, out of 255, reached at the end of inflation; red and green fade toward these
	/// and refill from them during cooldown.
	/// </summary>
	private const int PUFFED_OUT_R = 173;

	private const int PUFFED_OUT_G = 160;

	public const string LEVEL_KEY = "PufferLevel";

	private const float INFLATE_TIME = 5f;

	private const float INFLATE_COOLDOWN = 7f;

	private const int PUFFED_MAX_ACCELERATION = 10;

	private const int PUFFED_MAX_SPEED = 10;

	private const float DECEL_RATE = 1.1f;

	public bool inflated;

	public bool sharkDefending;

	private bool upsidedown;

	private bool deflating;

	private float timeInflated;

	private float timeSinceInflated;

	/// <summary>
	/// Only red and green are ever changed, so the tint fades toward a bluish colour.
	/// </summary>
	private Color puffedColor = new Color(1, 1, 1, 1);

	/// <summary>
	/// State requested while inflated, applied by FinishedDeflate.
	/// </summary>
	private int nextState;

	private float angleAdjust;

	/// <summary>
	/// Speed cap used instead of maxSpeed while inflated, set by Arrive.
	/// </summary>
	private float arrivalSpeed;

	private float cooldown;

    public PufferFish(World refWorld, int layer) : base(refWorld, layer)
    {
        gameObject = (GameObject)Object.Instantiate(Resources.Load("Asset-Fish-Puffer"));
		transform = gameObject.transform;

		gameObject.SetActiveRecursively(false);
		
		maxSpeed = DEFAULT_MAX_SPEED;
		maxAccel = DEFAULT_MAX_ACCELERATION;
		school = null;
		timeAdjust = 0f;
		wanderAngle = 0f;
		position.Set(OFF_SCREEN, OFF_SCREEN);
		state = IDLE;
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		scatterTime = 0f;
		numCohesionFish = 0;
		type = PUFFER_FISH;
		level = GetLevel();

		sharkDefending = false;
		inflated = false;
		upsidedown = false;
		deflating = false;
		timeInflated = 0f;
		nextState = FLOCK;
		angleAdjust = 0f;
		arrivalSpeed = 0f;
		timeSinceInflated = 0f;
		cooldown = INFLATE_COOLDOWN;
		
		pearl = gameObject.transform.Find("Asset-Item-Pearl").GetComponent<tk2dAnimatedSprite>();
		pearl.color = Color.clear;
	}

	protected static string BARREL_AWAY = "barrelAway";

	protected static string BARREL_TOWARDS = "barrelTowards";

	protected static string EATEN_ANIM = "eaten";

	protected static string SWIM_ANIM = "swim";

	/// <summary>
	/// Sets arrivalSpeed to distance / 1.1 capped at maxSpeed: 5.5 units away gives 5, and 50 units
	/// away gives the cap of 10 while puffed. The slowdown happens in UpdatePosition, which caps
	/// velocity with arrivalSpeed while inflated.
	/// </summary>
	private Vector2 Arrive(Vector2 arrivalTarget)
	{
		float dist = Vector2.Distance(arrivalTarget, position);

		arrivalSpeed = dist /DECEL_RATE;
		if (arrivalSpeed > maxSpeed)
		{
			arrivalSpeed = maxSpeed;
		}

		return Seek(arrivalTarget);
	}

	/// <summary>
	/// While inflated, every request is only remembered in nextState, so the fish cannot leave
	/// PUFFED_UP mid-inflation. PUFFED_UP itself is set directly, with limits of 10, instead of
	/// going through the base class.
	/// </summary>
	public override void ChangeState(int newState)
	{
		if (!inflated)
		{
			if (newState == PUFFED_UP)
			{
				state = newState;
				maxAccel = PUFFED_MAX_ACCELERATION;
				maxSpeed = PUFFED_MAX_SPEED;
			}
			else
			{
				base.ChangeState(newState);
			}
		}
		else
		{
			nextState = newState;	
		}
	}

	public override void Deploy(float startPositionX, float startPositionY, int newState)
	{
		base.Deploy(startPositionX, startPositionY, newState);
		sharkDefending = false;
		pearl.color = Color.clear;
	}
	
	public override void Drain()
	{
		// If the fish is still inflated, this IDLE is only queued and takes effect when the
		// deflate clip finishes.
		ChangeState(IDLE);

		puffedColor.r = PUFFED_OUT_R / 255f;
		puffedColor.g = PUFFED_OUT_G / 255f;
		animSprite.color = puffedColor;
		timeSinceInflated = 0f;
		cooldown = INFLATE_COOLDOWN;
		inflated = false;
		// Clearing the school flag starts the recharge in UpdateDefence.
		school.inflateReady = false;

		deflating = true;
		animSprite.Play("deflate");
		animSprite.animationCompleteDelegate = FinishedDeflate;
	}

	public override void Gtfo()
	{
		puffedColor.r = 1f;
		puffedColor.g = 1f;
		animSprite.color = puffedColor;
		timeSinceInflated = 0f;
		school.inflateReady = true;
		sharkDefending = false;

		if (inflated)
		{
			cooldown = INFLATE_COOLDOWN;
			inflated = false;

			deflating = true;
			animSprite.Play("deflate");
			animSprite.animationCompleteDelegate = FinishedDeflate;
		}

		// Set directly rather than through ChangeState, so an inflated fish leaves at once instead
		// of queueing GTFO. FinishedDeflate also skips the queued state once GTFO is set.
		state = GTFO;
		base.Gtfo();
	}

	public void Inflate()
	{			
		if (!inflated && state != GTFO)
		{			
			acceleration.Set(0f, 0f);
			velocity.Set(0f, 0f);

			timeSinceInflated = 0f;
			puffedColor.r = 1f;
			puffedColor.g = 1f;
			animSprite.color = puffedColor;	
			school.inflateReady = false;
			sharkDefending = true;
			
			// Turns the wobble angle by 180 degrees for fish on the left side.
			angleAdjust = (side == LEFT) ? 180 : 0;
			deflating = false;
			// Must run before inflated becomes true, or ChangeState would only queue PUFFED_UP.
			ChangeState(PUFFED_UP);
			timeInflated = 0f;
			inflated = true;
			animSprite.Play("inflate");
			animSprite.animationCompleteDelegate = FinishedInflate;
			tfMain.soundManager.PlayPufferInflate();
		}
	}

	public void FinishedInflate(tk2dAnimatedSprite sprite, int clipId)
	{
		// SWIM_ANIM is static, so this name is seen by every PufferFish until a deflate sets it
		// back.
		SWIM_ANIM = "puffed";
		animSprite.Play(SWIM_ANIM);
		animSprite.animationCompleteDelegate = null; 
	}

	public void FinishedDeflate(tk2dAnimatedSprite sprite, int clipId)
	{
		SWIM_ANIM = "swim";	
		deflating = false;
		sharkDefending = false;
		
		// A barrel roll requested while inflated or deflating was stored by toggling upsidedown,
		// and it is played now in a random direction.
		if (!upsidedown)
		{
			animSprite.Play(SWIM_ANIM);
			animSprite.animationCompleteDelegate = null;
		}
		else
		{
			upsidedown = false;
			FlipVertical();
			if (Random.Range(0, 2) == 0)
			{
				animSprite.Play(BARREL_AWAY);
			}
			else
			{
				animSprite.Play(BARREL_TOWARDS);
			}
			animSprite.animationCompleteDelegate = FinishedBarrelRoll;
		}

		// A fish that has started leaving keeps GTFO rather than taking the queued state.
		if (state != GTFO)
		{
			ChangeState(nextState);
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

	public static void Upgrade()
	{
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		GamePrefs.SetInt(LEVEL_KEY, level + 1);
	}

	public static void Unlock()
	{
		int level = GamePrefs.GetBestInt(LEVEL_KEY);	
		if (level == 0)
		{
			GamePrefs.SetInt(LEVEL_KEY, 1);
		}
	}

	/// <summary>
	/// Price of the next upgrade: level 0 costs 5000, level 1 costs 8000, level 2 costs 10000, and
	/// any other level returns 0.
	/// </summary>
	public static int GetCost()
	{
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		switch(level)
		{
		case 0:
			return 5000;
		case 1:
			return 8000;
		case 2:
			return 10000;
		}
		return 0;
	}

	private float PuffedAngle()
	{
		// A 5-degree wobble with a 3-second period (angular frequency 2π/3), added to the side
		// offset.
		float angle = 5f * Mathf.Sin((2*Mathf.PI/3)*world.time);

		return(angle + angleAdjust);
	}

	private Vector2 PuffedUp(float delta)
	{
		timeInflated += delta;
		
		// Over the last 3 of the 5 seconds, red falls by 82/256 in total, from 1 to about 0.68,
		// which matches PUFFED_OUT_R; green falls by 95/256.
		if (timeInflated > 2f)
		{
			puffedColor.r -= ((delta / (INFLATE_TIME - 2f)) * ((255f - PUFFED_OUT_R) / 256f));
			puffedColor.g -= ((delta / (INFLATE_TIME - 2f)) * ((255f - PUFFED_OUT_G) / 256f));
		}
		
		animSprite.color = puffedColor; 

		// After 5 seconds the deflate clip starts. inflated is cleared here, but the state stays
		// PUFFED_UP until FinishedDeflate applies nextState.
		if (inflated && (timeInflated > INFLATE_TIME))
		{
			timeSinceInflated = 0f;
			cooldown = INFLATE_COOLDOWN;
			inflated = false;

			deflating = true;
			animSprite.Play("deflate");
			tfMain.soundManager.PlayPufferInflate();
			animSprite.animationCompleteDelegate = FinishedDeflate;
		}

		return Arrive(school.centre);
	}

	private void UpdateDefence(float delta)
	{
		// Recharge runs only while the school is not ready and this fish is not inflated. After
		// the 7-second cooldown, red climbs by 82/256 per second, so from about 0.68 it passes 1
		// in roughly one second and the school is ready again.
		if ((school != null) && !school.inflateReady && !inflated)
		{
			timeSinceInflated += delta;

			if (timeSinceInflated > cooldown)
			{
				puffedColor.r += delta * ((255f - PUFFED_OUT_R) / 256f);
				puffedColor.g += delta * ((255f - PUFFED_OUT_G) / 256f);
				animSprite.color = puffedColor;
				if (puffedColor.r > 1f)
				{
					school.inflateReady = true;
					sharkDefending = false;
				}
			}
		}
	}

	public override void Update(float delta)
	{
		UpdateDefence(delta);

		// A fish above the sea surface starts falling unless it is puffed, caught, eaten or
		// already falling.
		if ((state != PUFFED_UP) && (state != CAUGHT) && (state != FALL) && (state != EATEN))
		{
			if (position.y > World.SEA_HEIGHT)
			{
				ChangeState(FALL);
			}
		}
		
		switch(state)
		{
		case PUFFED_UP:
			acceleration = PuffedUp(delta);
			break;
		case FALL:
			acceleration = Fall();
			break;
		case FLOCK:
			acceleration = Flock();
			break;
		case CAUGHT:
			acceleration = Caught(delta);
			break;
		case IDLE:
			acceleration = Idle(delta);
			break;
		case DASH:
			acceleration = Dash();
			break;
		case SCATTER:
			acceleration = Scatter(delta) * SCATTER_WEIGHT;
			break;
		case EATEN:
			acceleration = Eaten(delta);
			break;
		case GTFO:
			acceleration = Seek(gtfoTarget);
			if (position.x < -50f)
			{
				world.Remove(this);
			}
			break;
		}

		if ((state != CAUGHT) && (state != FALL) && (state != EATEN) && (state != GTFO))
		{
			acceleration += BoundaryRepulsion() * BOUNDARY_REPULSION_WEIGHT;
		}

		if (invincible)
		{
			invincibleTimer += delta;
			if (invincibleTimer > INVINCIBLE_LIMIT)
			{
				invincible = false;
			}
		}

		UpdatePosition(delta);
	}

	protected override void UpdatePosition(float delta)
	{
		// Behaviours return a direction, and anything longer than 1 is cut to unit length before
		// being scaled by maxAccel, so one step never accelerates by more than maxAccel.
		if (acceleration.sqrMagnitude > 1)
		{
			acceleration.Normalize();
		}
		
		acceleration *= maxAccel;
		velocity += acceleration * delta;
		
		// While inflated, the cap is the distance-based arrivalSpeed, which slows the fish as it
		// nears the school centre.
		float effectiveMaxSpeed = inflated ? arrivalSpeed : maxSpeed;

		effectiveMaxSpeed += AdjustSpeed(delta);
		
		if (velocity.magnitude > effectiveMaxSpeed)
		{
			velocity.Normalize();
			velocity *= effectiveMaxSpeed;       
		}
		
		if (state != EATEN)
		{
			position += velocity * delta;      
			if (inflated)
			{
				angle = PuffedAngle();
			}
			else
			{
				angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
			}			
			temp3 = position;
			temp3.z = layer;
			transform.position = temp3;      
			
			RotateTo(angle);
			UpdateFacing();
		}
		else
		{
			// Eaten fish drift with a sideways sine sway driven by their height, and the angle
			// follows the matching cosine, turned 180 degrees for left-side fish.
			float mod = 2f;
			float adjustedSineTime = eatenPositionX + (position.y * 0.1f);
			position.x += mod * Mathf.Sin(adjustedSineTime) * FLOCK_SEEK_MIN_PERCENT;
			angle = Mathf.Cos (adjustedSineTime) * Mathf.Rad2Deg;
			position += velocity * delta;	
			
			temp3 = position;
			temp3.z = layer;
			transform.position = temp3;
			
			if (side == LEFT)
			{
				angle -= 180f;
			}
			RotateTo(angle);
		}
	}

	protected override void DoABarrelRoll(float direction)
	{
		// While inflated or deflating, a roll only toggles upsidedown, so two requests cancel out
		// and an odd number is played by FinishedDeflate.
		if (!inflated && !deflating)
		{
			FlipVertical();
			if (Random.Range(0, 2) == 0)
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

	public override void InstaCooldown()
	{
		// Only a fish that is recharging and not eaten gets the instant refill. It counts as an
		// effective pearl use and restores the full tint and school readiness at once.
		if (!inflated && !school.inflateReady && (state != EATEN))
		{
			base.InstaCooldown();

			StatisticsTracker.pearlEffectiveUse++;
			puffedColor.r = 1f;
			puffedColor.g = 1f;
			animSprite.color = puffedColor;
			timeSinceInflated = 0f;
			school.inflateReady = true;
			sharkDefending = false;
		}
	}
}
