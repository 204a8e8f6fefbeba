/*
 * Defines a rainbow fish whose beam attack on a crab draws a line to it and a rainbow arc over it.
 * It then keeps catching crabs inside the arc's circle each frame until the rainbow has faded.
 * Update runs the base fish motion, then UpdateBeamAttack for the beam lifetime and its six-second
 * recharge of school.beamReady, then UpdateTrails, which shortens the fin trails while firing and
 * lengthens them while ready. A removal requested during a beam is held in needsRemoval and
 * carried out when the beam ends.
 */
using UnityEngine;
using System.Collections.Generic;
using tk2dRuntime.TileMap;

public class RainbowFish : Fish
{
	public const string LEVEL_KEY = "RainbowLevel";

	protected const int IDLE_MAX_ACCELERATION = 200;

	protected const int IDLE_MAX_SPEED = 80;

	private const float MAX_DORSEL_TIME = 0.4f;

	private const float MIN_DORSEL_TIME = 0.2f;
	
	private const float MAX_TAIL_TIME = 0.6f;
	
	private const float MIN_TAIL_TIME = 0.2f;

	private const float BEAM_COOLDOWN_TIME = 6f;
	
	private const float BEAM_REACH = 100f;

	private const int MAX_BEAM_WIDTH = 50;

	/// <summary>
	/// Arc half-width and peak height by upgrade level. Deploy indexes these with the saved level,
	/// which must be 0 to 3.
	/// </summary>
	private int[] RAINBOW_RADIUS = {0, 100, 150, 200};

	private int[] RAINBOW_Y = {0, 150, 200, 250};

	public List<Fish> enabledCooldowns;
	
	public Circle rainbowArea;

	public bool beamActive;

	private TrailRenderer dorsel;
	
	private TrailRenderer tail;
	
	private Transform tailTransform;

	private ParticleSystem personalEmitter;
	
	private ParticleSystem emitter1;
	
	private ParticleSystem emitter2;
	
	private LineRenderer beam;
	
	private LineRenderer rainbow;
	
	private Vector3 rainbowTarget;

	private float beamWidth;

	private float beamCooldown;

	private bool needsRemoval;

	private Color beamColor = new Color(1f, 1f, 1f, 1f);

	private Color rainbowColor = new Color(1f, 1f, 1f, 1f);

	private int rainbowRadius;

	private int rainbowY;

	private Vector3[] rainbowPoints;

	public RainbowFish(World refWorld, int layer) : base(refWorld, layer)
	{
	    gameObject = (GameObject)Object.Instantiate(Resources.Load("Asset-Fish-Rainbow"));
		transform = gameObject.transform;

		beam = transform.FindChild("Asset-Fish-Rainbow-Beam").GetComponent<LineRenderer>();
		rainbow = transform.FindChild("Asset-Fish-Rainbow-Rainbow").GetComponent<LineRenderer>();
		beam.SetVertexCount(2);
		rainbow.SetVertexCount(11);
		rainbowPoints = new Vector3[10];
		beamWidth = 1f;
		beamCooldown = 0f;
		beamActive = false;

		rainbowRadius = 0;
		rainbowY = 0;

		gameObject.SetActiveRecursively(false);
		maxSpeed = 200f;
		maxAccel = 1200f;
		school = null;
		timeAdjust = 0f;
		wanderAngle = 0f;
		position.Set(-200f, -200f);
		state = IDLE;
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		scatterTime = 0f;
		numCohesionFish = 0;
		type = RAINBOW_FISH;
		level = GetLevel();
		temp.Set(-200f, -200f);
		dorsel = gameObject.transform.Find("Asset-Fish-Rainbow-Dorsal").GetComponent<TrailRenderer>();
		tail = gameObject.transform.Find("Asset-Fish-Rainbow-Tail").GetComponent<TrailRenderer>();
		tailTransform = tail.gameObject.transform;
		enabledCooldowns = new List<Fish>(2);
		
		pearl = gameObject.transform.Find("Asset-Item-Pearl").GetComponent<tk2dAnimatedSprite>();
		pearl.color = Color.clear;
	}

	protected static string BARREL_AWAY = "barrelAway";

	protected static string BARREL_TOWARDS = "barrelTowards";

	protected static string EATEN_ANIM = "eaten";

	protected static string SWIM_ANIM = "swim";

	/// <summary>
	/// The rainbow gets 11 vertices at t = 0, 0.1, … 1. The catch circle is 50 wider than the arc's
	/// half-width, so level 1 gives radius 150. The beam runs from the fish to the crab's x at
	/// height BEAM_REACH.
	/// </summary>
	private void SetupRainbow(Vector3 target)
	{
		rainbowTarget = target;
		for(int i = 0; i < 11; i++)
		{
			rainbow.SetPosition(i, GetQuadraticCoordinates(i / 10f));
		}
		rainbowColor.a = 4;
		rainbow.SetColors(rainbowColor, rainbowColor);
		rainbow.enabled = true;

		rainbowArea.x = target.x;
		rainbowArea.y = target.y;
		rainbowArea.radius = rainbowRadius + 50;
		target.y = BEAM_REACH;
		beam.SetPosition(0, position);
		beam.SetPosition(1, target);
	}

	/// <summary>
	/// Quadratic Bezier from (x − r, −20) to (x + r, −20) with its control point at (x, rainbowY);
	/// here p2 is the control point and p1 the end. At t = 0.5 the height is 0.5·rainbowY − 10,
	/// which is 65 at level 1.
	/// </summary>
	private Vector3 GetQuadraticCoordinates(float t)
	{
		Vector3 p0 = rainbowTarget;
		Vector3 p1 = rainbowTarget;
		Vector3 p2 = rainbowTarget;
		p0.x -= rainbowRadius;
		p0.y = -20;
		p1.x += rainbowRadius;
		p1.y = -20;
		p2.y = rainbowY;
		return Mathf.Pow(1 - t, 2) * p0 + 2 * t * (1 - t) * p2 + Mathf.Pow(t, 2) * p1;
	}

	public void AttackCrab(Crab crab)
	{
		beamWidth = 1f;
		// Alphas count down by 1 per second in UpdateBeamAttack. The rainbow's 4 sets how long the
		// attack lasts, and the beam's 2.2 fades sooner.
		beamColor.a = 2.2f;
		beam.enabled = true;
		school.beamReady = false;
		beamActive = true;
		crab.MakeHappy();
		SetupRainbow(crab.position);
		// Marks the fish so that a removal request during the beam is deferred through
		// DelayRemoval.
		delayedRemoval = true;
		tfMain.soundManager.PlayRainbowBeam();
	}

	public override void Deploy(float startPositionX, float startPositionY, int newState)
	{
		base.Deploy(startPositionX, startPositionY, newState);
		rainbowRadius = RAINBOW_RADIUS[GetLevel()];
		rainbowY = RAINBOW_Y[GetLevel()];
		delayedRemoval = false;
		needsRemoval = false;
		pearl.color = Color.clear;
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

	public float GetCooldownRate()
	{
		return 0.75f;
	}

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

	/// <summary>
	/// While the beam runs, removal waits for UpdateBeamAttack to finish it; otherwise the fish is
	/// removed now.
	/// </summary>
	public override void DelayRemoval()
	{
		if (beamActive)
		{
			needsRemoval = true;
		}
		else
		{
			delayedRemoval = false;
			world.Remove(this);
		}
	}

	public override void Update(float delta)
	{
		base.Update(delta);

		UpdateBeamAttack(delta);
		UpdateTrails(delta);
    }

	private void UpdateTrails(float delta)
	{
		if (beamActive)
		{
			// While firing, trails shrink by 0.2 per second until they reach their minimum, for
			// example the tail goes from 0.6 to 0.2 in 2 seconds. While the school's beam is
			// ready, they grow back at the same rate toward their maximum.
			tail.time -= tail.time > MIN_TAIL_TIME ? MIN_TAIL_TIME * delta : 0f;
			dorsel.time -= dorsel.time > MIN_DORSEL_TIME ? MIN_DORSEL_TIME * delta : 0f;
		}
		else if (school != null && school.beamReady)
		{
			tail.time += tail.time < MAX_TAIL_TIME ? MIN_TAIL_TIME * delta : 0f;
			dorsel.time += dorsel.time < MAX_DORSEL_TIME ? MIN_DORSEL_TIME * delta : 0f;
		
		}
	}

	private void UpdateBeamAttack(float delta)
	{
		if (beamActive)
		{
			world.collisionManager.CatchCrabsInRainbow(rainbowArea);
			beam.SetPosition(0, position);
			// Width grows by 100 per second but is only applied below 50, so it widens for about
			// half a second and then holds.
			if (beamWidth < MAX_BEAM_WIDTH)
			{
				beam.SetWidth(beamWidth, beamWidth);
				rainbow.SetWidth(beamWidth, beamWidth);
			}
			beamWidth += BEAM_REACH * delta;
			if (beamColor.a > 0f)
			{
				beam.SetColors(beamColor, beamColor);
			}
			if (rainbowColor.a > 0f)
			{
				rainbow.SetColors(rainbowColor, rainbowColor);
			}
			else
			{
				// Once the rainbow alpha reaches zero the attack ends, the recharge restarts from
				// zero and any deferred removal is carried out.
				beam.enabled = false;
				beam.SetWidth(0, 0);
				beamCooldown = 0f;
				beamActive = false;
				delayedRemoval = false;
				if (needsRemoval)
				{
					needsRemoval = false;
					world.Remove(this);
				}
			}
			rainbowColor.a -= delta;
			beamColor.a -= delta;
		}
		else
		{
			beamCooldown += delta;
			// After 6 seconds without a beam, a fish that is not eaten and belongs to a school
			// makes the school's beam ready again.
			if ((beamCooldown > BEAM_COOLDOWN_TIME) && (state != EATEN) && (school != null) && !school.beamReady)
			{
				school.beamReady = true;
			}
		}
	}

	public override void MoveOffscreen()
	{
		base.MoveOffscreen();
		if (beamActive)
		{
			beamActive = false;
			beam.enabled = false;
		}
	}

	public override void InstaCooldown()
	{
		// Refills only when no beam is active, the school is not ready and the fish is not eaten.
		if (!beamActive && !school.beamReady && (state != EATEN))
		{
			StatisticsTracker.pearlEffectiveUse++;
			base.InstaCooldown();
			
			school.beamReady = true;
		}
	}
}
