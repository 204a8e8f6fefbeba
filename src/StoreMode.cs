/*
 * Runs the store's preview demos. Each public Launch method clears the scene with ClearStore,
 * deploys the fish, enemies or props for one item, primes the timers and sets `state` to a fish
 * type or an ItemManager constant. While the mode is not paused, Update switches on `state` each
 * frame and calls the matching tutorial routine. That routine scripts the demo with finger tap
 * hints, timed enemy waves and retargeting of `world.target`, and then the collision manager culls
 * out-of-bounds objects. Open and Close reset and tear down the scene around this loop.
 */
using UnityEngine;

public class StoreMode : Mode
{
	private const int SPAWN_PADDING = 100;
	private const int LEFT_BOUNDRY = 400;
	private const int RIGHT_BOUNDRY = 600;
	private const int PUFFER_START_TIME = 2;
	private const int BUBBLE_TIME = 2;
	private const int TUTORIAL_X_MIN = 400;
	private const int TUTORIAL_X_MAX = 700;
	private const int TUTORIAL_Y_MIN = 150;
	private const int TUTORIAL_Y_MAX = 300;
	private const int TOUCH_PADDING = 20;
	private const int NEXT_TOUCH_TIME = 7;
	private readonly int BUBBLE_FISH_LIMIT = 5;
	private readonly int BUBBLE_SPAWN_DEPTH = 200;
	/// <summary>
	/// Holds the unjittered corner of the last speed hint, so that SpeedTutorial can avoid picking
	/// the same corner twice in a row.
	/// </summary>
	private Vector2 lastFingerPos;                 //Finger cursor

	private float touchTipTimer;

	/// <summary>
	/// A circle of radius 50 around the current hint point. A preview fish that reaches it is
	/// switched to IDLE.
	/// </summary>
	private Circle targetBounds;

	private int netCount;
	private int specialCount;

	private Fish rainbowTarget;

	private float timeSinceLastTarget;
	private bool specialsUsed;
	private float timeSinceLaunch;

	public bool isGameOver;
	public bool paused;

	private Fish previewFish;
	/// <summary>
	/// Selects the per-frame tutorial routine in Update. RemoveFish resets it to 0.
	/// </summary>
	private int state;
	private float nextBubbleTime;

	private float timeSincePearl;
	private float timeSinceEnemyDeploy;
	private float timeSincePhaleWhale;
	private float timeSinceProtesterBoat;
	private float timeSinceFishDrop;
	private float timeSinceCrab;
	private float timeSinceBeam;
	private float timeSinceMove;
	private Crab targetCrab;

	//----------------------------------------------------------------------
	// Initialization
	//----------------------------------------------------------------------
	public StoreMode(World worldRef) : base(worldRef)
	{
		touchTipTimer = 4;
		takesInput = false;
		tutorialFinished = true;
		lastFingerPos = new Vector2();
		targetBounds = new Circle(0f, 0f, 50);
		state = 0;
		netCount = 0;
		specialCount = 0;
		timeSinceLastTarget = 0;
	}

	public override void Open()
	{
		paused = false;
		tutorialFinished = true;
		touchTipTimer = 1;
		world.time = 0;
		score = 0;
		netCount = 0;
		timeSinceLaunch = 0;

		// Open clears leftover bubbles and fish and zeroes score and time, so that each store
		// visit starts from an empty tank.
		for(int i = 0; i < world.enabledBubbles.Count; i++)
		{
			world.enabledBubbles[i].Pop(false);
		}

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			world.enabledFish[i].Gtfo();
		}

		world.activeSchool.speedEnabled = true;

		started = true;
	}

	public override void Close()
	{
		for(int i = 0; i < world.enabledBoats.Count; i++)
		{
			world.enabledBoats[i].Gtfo();
		}

		// Sharks are walked from the end of the list. The other lists here are walked from the
		// front.
		for(int i = world.enabledSharks.Count - 1; i >= 0; i--)
		{
			world.enabledSharks[i].Gtfo();
		}

		for(int i = 0; i < world.enabledCrabs.Count; i++)
		{
			world.enabledCrabs[i].Gtfo();
		}

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			world.enabledFish[i].Gtfo();
		}

		for(int i = 0; i < world.enabledBubbles.Count; i++)
		{
			world.enabledBubbles[i].Pop(false);
		}

		world.activeSchool.speedEnabled = false;

		if(world.starfishShield.active)
			world.starfishShield.Gtfo();

		if(world.squid.active)
			world.squid.Gtfo();

		if(world.protesterBoat.active)
			world.protesterBoat.Gtfo();

		// The whale is told to leave through its gtfo flag rather than a Gtfo call.
		if(world.phaleWhale.active)
			world.phaleWhale.gtfo = true;
	}



	//----------------------------------------------------------------------
	// Launching
	//----------------------------------------------------------------------
	void LaunchSpecialFish(int fishType)
	{
		foreach(Fish fish in world.enabledFish)
		{
			if(fish.type == fishType)
			{
				fish.gtfoEnabled = false;
				world.activeSchool.Add(fish);
				fish.ChangeState(Fish.IDLE);
				return;
			}
		}

		timeSinceLaunch = 0;
		world.DeploySpecialFish(900f, 195f, Fish.IDLE, fishType);
	}

	public void RemoveFish()
	{
		// Also resets `state` to 0, so Update runs no tutorial until the next Launch.
		ClearStore();
		state = 0;
	}

	public void ClearStore()
	{
		// Tears down everything a demo may have spawned: the finger hint, fish, bubbles, boats,
		// sharks, crabs and the single protester boat, starfish shield and squid. Every Launch
		// method calls it first.
		if(world.finger.active)
			world.finger.Cancel();

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			world.enabledFish[i].Gtfo();
		}

		for(int i = 0; i < world.enabledBubbles.Count; i++)
		{
			world.enabledBubbles[i].Pop(false);
		}

		for(int i = 0; i < world.enabledBoats.Count; i++)
		{
			world.enabledBoats[i].Gtfo();
		}

		for(int i = world.enabledSharks.Count - 1; i >= 0; i--)
		{
			world.enabledSharks[i].Gtfo();
		}

		for(int i = 0; i < world.enabledCrabs.Count; i++)
		{
			world.enabledCrabs[i].Gtfo();
		}

		if(world.protesterBoat.active)
			world.protesterBoat.Gtfo();

		if(world.starfishShield.active)
			world.starfishShield.Gtfo();

		if(world.squid.active)
			world.squid.Gtfo();
	}

	public void LaunchSpeedFish()
	{
		ClearStore();
		LaunchSpecialFish(Fish.SPEED_FISH);

		// Finds the first enabled speed fish as the preview; setting i to Count ends the loop at
		// the first match.
		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			if(world.enabledFish[i].type == Fish.SPEED_FISH)
			{
				previewFish = world.enabledFish[i];
				i = world.enabledFish.Count;
			}
		}

		previewFish.SetBoundries(LEFT_BOUNDRY, World.WIDTH);
		world.activeSchool.ChangeState(Fish.FLOCK);
		state = Fish.SPEED_FISH;

		// With NEXT_TOUCH_TIME at 7, starting the timer at 5 makes the first double-tap hint
		// appear about 2 seconds after launch.
		touchTipTimer = 5;
	}

	public void LaunchSuckerFish()
	{
		ClearStore();
		LaunchSpecialFish(Fish.SUCTION_FISH);

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			if(world.enabledFish[i].type == Fish.SUCTION_FISH)
			{
				previewFish = world.enabledFish[i];
				i = world.enabledFish.Count;
			}
		}

		previewFish.SetBoundries(LEFT_BOUNDRY, World.WIDTH);
		world.activeSchool.ChangeState(Fish.FLOCK);
		state = Fish.SUCTION_FISH;

		// Two normal bubbles, at x 700 with speed 50 and at x 400 with speed 30, give the sucker
		// fish something to pull at once.
		world.DeployBubble(Bubble.NORMAL, 50f, TUTORIAL_X_MAX, -Bubble.DIAMETER);
		world.DeployBubble(Bubble.NORMAL, 30f, LEFT_BOUNDRY, -Bubble.DIAMETER);
	}

	public void LaunchMitosisFish()
	{
		ClearStore();
		LaunchSpecialFish(Fish.MITOSIS_FISH);

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			if(world.enabledFish[i].type == Fish.MITOSIS_FISH)
			{
				previewFish = world.enabledFish[i];
				i = world.enabledFish.Count;
			}
		}

		previewFish.SetBoundries(LEFT_BOUNDRY + 50, World.WIDTH);
		world.activeSchool.ChangeState(Fish.FLOCK);
		state = Fish.MITOSIS_FISH;
	}

	public void LaunchPiranhaFish()
	{
		// Set before the launch so the count is odd, which makes PiranhaTutorial watch a dropping
		// net first.
		netCount = 1;
		ClearStore();
		LaunchSpecialFish(Fish.PIRANHA_FISH);

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			if(world.enabledFish[i].type == Fish.PIRANHA_FISH)
			{
				previewFish = world.enabledFish[i];
				i = world.enabledFish.Count;
			}
		}

		previewFish.SetBoundries(LEFT_BOUNDRY, RIGHT_BOUNDRY);
		world.activeSchool.ChangeState(Fish.FLOCK);
		state = Fish.PIRANHA_FISH;
	}

	public void LaunchPufferFish()
	{
		ClearStore();
		LaunchSpecialFish(Fish.PUFFER_FISH);

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			if(world.enabledFish[i].type == Fish.PUFFER_FISH)
			{
				previewFish = world.enabledFish[i];
				i = world.enabledFish.Count;
			}
		}

		previewFish.SetBoundries(LEFT_BOUNDRY, RIGHT_BOUNDRY);
		world.activeSchool.ChangeState(Fish.FLOCK);
		state = Fish.PUFFER_FISH;

		// Five ordinary fish join in flocking. PufferTutorial keeps them in FLOCK.
		for(int i = 0; i < 5; i++)
		{
			world.DeployFish(500f, -100f, Fish.FLOCK);
		}
	}

	public void LaunchRainbowFish()
	{
		ClearStore();
		LaunchSpecialFish(Fish.RAINBOW_FISH);

		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			if(world.enabledFish[i].type == Fish.RAINBOW_FISH)
			{
				previewFish = world.enabledFish[i];
				i = world.enabledFish.Count;
			}
		}

		previewFish.SetBoundries(LEFT_BOUNDRY, World.WIDTH);
		world.activeSchool.ChangeState(Fish.FLOCK);
		state = Fish.RAINBOW_FISH;
		specialCount = 0;
		timeSinceLastTarget = 0;
		// Starting at 4 against the threshold of 7 delays the first beam hint by about 3 seconds.
		timeSinceBeam = 4;
	}

	public void LaunchPhaleWhale()
	{
		ClearStore();
		// An enemy wave arrives immediately and the next one comes 5 seconds later. Starting
		// timeSincePhaleWhale at 6 against 10 brings the whale in after about 4 seconds.
		DeployEnemyWave();
		timeSinceEnemyDeploy = 0;
		for(int i = 0; i < 5; i++)
		{
			world.DeployFish(850f, 200f, Fish.FLOCK);
		}
		world.target.Set(LEFT_BOUNDRY - 150, 195f);
		state = ItemManager.PHALE_WHALE;
		timeSincePhaleWhale = 6;
	}

	public void LaunchProtesterBoat()
	{
		ClearStore();
		DeployBoatWave(200);
		state = ItemManager.PROTESTERS;
		// Starting at 15 against the threshold of 20 deploys the protester boat about 5 seconds
		// after launch.
		timeSinceProtesterBoat = 15;
	}

	public void LaunchFishDrop()
	{
		ClearStore();
		for(int i = 0; i < 5; i++)
		{
			world.DeployFish(850f, 200f, Fish.FLOCK);
		}
		world.target.Set(LEFT_BOUNDRY - 150, 195f);
		state = ItemManager.FISH_DROP;
		// Starting at 3 against 5 makes the first drop come about 2 seconds after launch.
		timeSinceFishDrop = 3;

		world.activeSchool.ChangeState(Fish.SCATTER);
	}

	public void LaunchSquid()
	{
		ClearStore();
		// Starting at 5 against the squid threshold of 10 sends the first enemy wave after about 5
		// seconds.
		timeSinceEnemyDeploy = 5;
		for(int i = 0; i < 5; i++)
		{
			world.DeployFish(850f, 200f, Fish.FLOCK);
		}
		world.target.Set(LEFT_BOUNDRY - 150, 195f);
		state = ItemManager.SQUID;
		world.DeploySquid(195f);
	}

	public void LaunchStarfish()
	{
		ClearStore();
		// Starting at 11 against the threshold of 15 sends the first wave after about 4 seconds.
		timeSinceEnemyDeploy = 11;
		for(int i = 0; i < 10; i++)
		{
			world.DeployFish(850f, 200f, Fish.FLOCK);
		}
		world.target.Set(LEFT_BOUNDRY - 150, 195f);
		state = ItemManager.STARFISH_SHIELD;
		world.DeployStarfishShield();
		timeSinceMove = 0;
	}

	public void LaunchPearl()
	{
		ClearStore();
		// Starting at -3 delays the specials demo, which fires once the timer passes 1, to about 4
		// seconds after launch. The 9-second cycle reset comes 12 seconds after launch.
		timeSincePearl = -3;
		LaunchSpecialFish(Fish.SPEED_FISH);
		LaunchSpecialFish(Fish.PUFFER_FISH);
		LaunchSpecialFish(Fish.MITOSIS_FISH);
		state = ItemManager.PEARL;
		// The speed fish is the one PearlTutorial measures against `world.target`. All fish are
		// then kept between x 50 and 500.
		previewFish = GetFish(Fish.SPEED_FISH);
		world.target.Set(200f, 195f);
		foreach(Fish fish in world.enabledFish)
		{
			fish.SetBoundries(50, 500);
		}
		specialsUsed = false;
	}

	/// <summary>
	/// Returns the first enabled fish of the given type, or null if there is none.
	/// </summary>
	Fish GetFish(int type)
	{
		for(int i = 0; i < world.enabledFish.Count; i++)
		{
			if(world.enabledFish[i].type == type)
				return world.enabledFish[i];
		}
		return null;
	}

	/// <summary>
	/// One wave is two attacking sharks, three boats at speed 150 and three walking crabs. It also
	/// resets the enemy timer.
	/// </summary>
	void DeployEnemyWave()
	{
		world.DeployShark(true, 240f, Shark.ATTACK_FISH, 100);
		world.DeployShark(true, 240f, Shark.ATTACK_FISH, 300);
		DeployBoatWave(150);
		world.DeployCrab(false, 100, 200f, Crab.WALK);
		world.DeployCrab(true, RIGHT_BOUNDRY - 100, 200f, Crab.WALK);
		world.DeployCrab(false, 700, 200f, Crab.WALK);
		timeSinceEnemyDeploy = 0;
	}

	/// <summary>
	/// Three boats at x 200, 400 and 600, with the direction flag alternating true, false, true.
	/// </summary>
	void DeployBoatWave(float speed)
	{
		world.DeployBoat(true, 200, speed, Boat.TO_WAYPOINT);
		world.DeployBoat(false, 400, speed, Boat.TO_WAYPOINT);
		world.DeployBoat(true, 600, speed, Boat.TO_WAYPOINT);
	}


	/// <summary>
	/// Releases BUBBLE_FISH_LIMIT fish, 5, at the bubble's position, already in GTFO.
	/// </summary>
	void SpawnFishAtBubble(Bubble bubble)
	{
		int count = BUBBLE_FISH_LIMIT;
		
		for(int i = 0; i < count; i++)
		{
			world.DeployFish(bubble.position.x, bubble.position.y, Fish.GTFO);
		}
	}
	
	public void SpawnFishBubble()
	{
		// Integer Random.Range excludes the upper bound, so x lies in [DIAMETER, WIDTH - DIAMETER)
		// and y is a negative depth from -DIAMETER to -(BUBBLE_SPAWN_DEPTH - 1).
		int x = Random.Range(Bubble.DIAMETER, World.WIDTH - Bubble.DIAMETER);
		int y = -Random.Range(Bubble.DIAMETER, BUBBLE_SPAWN_DEPTH);
		world.DeployBubble(Bubble.FISH, 50f, x, y);
	}

	void SpeedTutorial(float delta)
	{
		if(previewFish.state != Fish.IDLE && targetBounds.Contains(previewFish.position))
		{
			previewFish.ChangeState(Fish.IDLE);
		}

		// If the speed fish is not in the school yet, it is added. The next branch can only hint
		// once the school has one.
		if(world.activeSchool.speedFish == null)
		{
			for(int i = 0; i < world.enabledFish.Count; i++)
			{
				if(world.enabledFish[i].type == Fish.SPEED_FISH)
				{
					world.activeSchool.Add(world.enabledFish[i]);
				}
			}	
		}
		else
		{
			// A hint is given only when more than 7 seconds have passed since the last one and the
			// dash is ready.
			if(touchTipTimer > NEXT_TOUCH_TIME && world.activeSchool.speedFish.dashReady)
			{
				int rerolls = 0;

				// Random.Range(0, 3) > 0 holds for 2 of the 3 values, so x is 700 two thirds of
				// the time and 400 otherwise. y is likewise 300 or 150.
				float x = (Random.Range(0, 3) > 0) ? TUTORIAL_X_MAX : LEFT_BOUNDRY;
				float y = (Random.Range(0, 3) > 0) ? TUTORIAL_Y_MAX : TUTORIAL_Y_MIN;

				// Up to 5 rerolls try to avoid repeating the previous corner. After that, a repeat
				// is accepted.
				while(x == lastFingerPos.x && y == lastFingerPos.y && rerolls < 5)
				{
					x = (Random.Range(0, 3) > 0) ? TUTORIAL_X_MAX : LEFT_BOUNDRY;
					y = (Random.Range(0, 3) > 0) ? TUTORIAL_Y_MAX : TUTORIAL_Y_MIN;
					rerolls++;
				}

				lastFingerPos.Set(x, y);

				// Integer jitter of -20 to 19 is applied after storing the corner. targetBounds
				// then follows the jittered point where the finger appears.
				x += Random.Range(-TOUCH_PADDING, TOUCH_PADDING);
				y += Random.Range(-TOUCH_PADDING, TOUCH_PADDING);

				world.DeployFinger(Finger.DOUBLE_TAP, x,y);
				targetBounds.x = x;
				targetBounds.y = y;
				touchTipTimer = 0;
			}
		}

		// The timer advances every frame, including frames where a hint was just placed.
		touchTipTimer += delta;
	}

	void SuckerTutorial()
	{
		// Aims at the first bubble in COIN or FISH state. If none is found, targetBounds keeps its
		// previous position.
		for(int i = 0; i < world.enabledBubbles.Count; i++)
		{
			Bubble b = world.enabledBubbles[i];
			if(b.state == Bubble.COIN || b.state == Bubble.FISH)
			{
				targetBounds.x = b.position.x;
				targetBounds.y = b.position.y;
				world.target.Set(b.position.x, b.position.y);
				i = world.enabledBubbles.Count;
			}
		}

		if(previewFish.state != Fish.IDLE && targetBounds.Contains(previewFish.position))
		{
			previewFish.ChangeState(Fish.IDLE);
		}
		else if(previewFish.state != Fish.FLOCK)
		{
			// The fish is sent back to flocking only when bubbles exist and the target is below y
			// 200.
			if(world.enabledBubbles.Count > 0 && targetBounds.y > 200)
				previewFish.ChangeState(Fish.FLOCK);
		}
	}

	void PiranhaTutorial()
	{
		// Keeps exactly one boat in play for the piranha. Each redeploy also narrows the fish back
		// to 400–600.
		if(world.enabledBoats.Count == 0)
		{
			previewFish.SetBoundries(LEFT_BOUNDRY, RIGHT_BOUNDRY);
			world.DeployBoat(false, RIGHT_BOUNDRY + 100, Boat.SPEED, Boat.TO_WAYPOINT);
		}

		if(world.activeSchool.piranha == null)
		{
			for(int i = 0; i < world.enabledFish.Count; i++)
			{
				if(world.enabledFish[i].type == Fish.PIRANHA_FISH)
				{
					world.activeSchool.Add(world.enabledFish[i]);
				}
			}	
		}

		if(world.enabledNets.Count > 0)
		{
			Net net = world.enabledNets[0];


			// Odd netCount: the hint waits for a dropping net below y 360. Even: it waits for a
			// raising net above y 50. Each tap increments the count, so the demo alternates
			// between catching the net on the way down and on the way up.
			int netToWatch = (netCount % 2 != 0) ? Net.DROPPING : Net.RAISING;
			bool netAtRightSpot = (netCount % 2 != 0) ? net.position.y < 360 : net.position.y > 50;

			if(net.state == netToWatch && world.activeSchool.attackReady)
			{
				if(world.finger.active == false && netAtRightSpot)
				{
					world.DeployFinger(Finger.DOUBLE_TAP, net.position.x, net.position.y);
				}
				else
				{
					// In all other cases the finger is kept at an offset of (+5, -7) from the net,
					// so it tracks the moving net.
					world.finger.position.x = net.position.x + 5;
					world.finger.position.y = net.position.y - 7;
				}

				if(world.finger.hasTapped)
				{
					// On a tap the piranha attacks the net and its bounds widen to the full width
					// so it can reach it.
					previewFish.SetBoundries(LEFT_BOUNDRY, World.WIDTH);
					world.activeSchool.piranha.AttackNet(net);
					world.activeSchool.piranha.ChangeState(Fish.IDLE);
					netCount++;
				}
			}
		}

		// Outside ATTACK and FRENZY, the piranha is held idle.
		if(previewFish.state != Fish.IDLE && previewFish.state != PiranhaFish.ATTACK && previewFish.state != PiranhaFish.FRENZY)
		{
			previewFish.ChangeState(Fish.IDLE);
		}
	}

	void PufferTutorial()
	{
		// `world.target` is reassigned to the puffer's current position every frame.
		world.target = previewFish.position;

		if(world.activeSchool.puffer == null)
		{
			for(int i = 0; i < world.enabledFish.Count; i++)
			{
				if(world.enabledFish[i].type == Fish.PUFFER_FISH)
				{
					world.activeSchool.Add(world.enabledFish[i]);
				}
			}	
		}

		for(int i = 0; i < world.activeSchool.fishies.Count; i++)
		{
			if(world.activeSchool.fishies[i].type == Fish.NORMAL_FISH && world.activeSchool.fishies[i].state != Fish.FLOCK)
			{
				world.activeSchool.fishies[i].ChangeState(Fish.FLOCK);
			}
		}

		if(world.activeSchool.puffer != null && !world.activeSchool.puffer.inflated)
		{
			if(previewFish.state != Fish.IDLE)
			{
				previewFish.ChangeState(Fish.IDLE);
			}

			// With no shark present and inflation ready, a shark is deployed. Once a shark exists,
			// the finger hint and the tap on the puffer take over.
			if(world.enabledSharks.Count < 1)
			{
				if(world.activeSchool.inflateReady)
				{
					world.DeployShark(true, 200f, Shark.ATTACK_FISH, 250);
				}
			}
			else
			{
				if(world.activeSchool.inflateReady)
				{
					if(world.finger.active == false)
					{
						world.DeployFinger(Finger.DOUBLE_TAP, previewFish.position.x, previewFish.position.y);
					}
					else if(world.finger.active == true)
					{
						world.finger.position.x = previewFish.position.x + 5;
						world.finger.position.y = previewFish.position.y - 7;
					}

					if(world.finger.hasTapped)
					{
						// A tap inflates the puffer. From then on the inflated check skips this
						// block until the puffer deflates.
						world.activeSchool.puffer.Inflate();
						world.activeSchool.puffer.ChangeState(Fish.IDLE);
					}
				}
			}
		}
	}

	void RainbowTutorial(float delta)
	{
		if(previewFish.state != Fish.IDLE)
			previewFish.ChangeState(Fish.IDLE);

		// Near the top, below y 170, the fish is sent to flock toward (x, 200). Otherwise it is
		// forced back to IDLE each frame.
		if(previewFish.position.y < 170f)
		{
			world.target.Set(previewFish.position.x, 200f);	
			previewFish.ChangeState(Fish.FLOCK);
		}


		timeSinceCrab += delta;
		timeSinceBeam += delta;
		// A crab spawns every 2 seconds, and a beam hint is allowed once more than 7 seconds have
		// passed since the last beam.
		if(timeSinceCrab > 2)
		{
			SpawnCrab();
			timeSinceCrab = 0;
		}

		if(timeSinceBeam > 7)
		{
			if(world.activeSchool.beamReady)
			{
				if(world.finger.active == false)
				{
					foreach(Crab enC in world.enabledCrabs)
					{
						// Only a crab between x 400 and 600 is chosen, the first one found in list
						// order.
						if(enC.position.x > LEFT_BOUNDRY && enC.position.x < RIGHT_BOUNDRY)
						{
							targetCrab = enC;
							world.DeployFinger(Finger.DOUBLE_TAP, targetCrab.position.x, targetCrab.position.y);
							break;
						}
					}
				}
				else if(world.finger.active == true)
				{
					world.finger.position.x = targetCrab.position.x + 5;
					world.finger.position.y = targetCrab.position.y - 7;
				}

				if(world.finger.hasTapped)
				{
					previewFish.ChangeState(Fish.IDLE);
					world.activeSchool.RainbowAttack(targetCrab);
					timeSinceBeam = 0;
				}
			}
		}
	}

	void SpawnCrab()
	{
		// Picks a random x in 400–599. A result of 0 from GetSeabedPosition means no free spot was
		// found, and the crab is skipped.
		float x = GetSeabedPosition(Random.Range(LEFT_BOUNDRY, RIGHT_BOUNDRY));
		bool dir = (0 == Random.Range(0, 2)) ? true : false;
		if(x != 0)
		{
			world.DeployCrab(dir, x, 100, Crab.WALK);
		}
	}

	void PhaleWhaleTutorial(float delta)
	{
		timeSinceEnemyDeploy += delta;
		timeSincePhaleWhale += delta;

		// The whale is redeployed only when more than 10 seconds have passed and it is not already
		// active.
		if(timeSincePhaleWhale > 10 && !world.phaleWhale.active)
		{
			world.DeployPhaleWhale();
			timeSincePhaleWhale = 0;
		}

		if(timeSinceEnemyDeploy > 5)
		{
			DeployEnemyWave();
			timeSinceEnemyDeploy = 0;
		}
	}

	/// <summary>
	/// Returns x unchanged if no crab covers it. Otherwise Random.Range(0, 100) &gt; 50, true for
	/// 51–99, which is 49 of 100 values, scans up from 0. Other values scan down from WIDTH. Both
	/// scans step 40–79 units and return the first uncovered x. For example, 0 → 55 → 120 stops at
	/// 120 if it is free. If the scan leaves the range, 0 is returned.
	/// </summary>
	float GetSeabedPosition(float x)
	{
		if(world.collisionManager.PointInsideCrabX(x))
		{
			if(Random.Range(0, SPAWN_PADDING) > 50)
			{
				x = 0;

				while(x < World.WIDTH)
				{	
					x += Random.Range(40, 80);
					if(!world.collisionManager.PointInsideCrabX(x))
					{
						return x;
					}
				}
			}
			else
			{
				x = World.WIDTH;
				while(x > 0)
				{	
					x -= Random.Range(40, 80);
					if(!world.collisionManager.PointInsideCrabX(x))
					{
						return x;
					}

				}
			}
		}
		else
		{
			return x;
		}
		return 0;
	}

	void ProtesterTutorial(float delta)
	{
		timeSinceProtesterBoat += delta;
		// Boat waves keep coming while there is no protester boat and fewer than 2 boats.
		if(!world.protesterBoat.active && world.enabledBoats.Count < 2)
		{
			DeployBoatWave(200);
		}
		// Every 20 seconds the protester boat arrives and every enabled boat is told to leave.
		if(timeSinceProtesterBoat > 20)
		{
			timeSinceProtesterBoat = 0;
			world.DeployProtesterBoat();
			for(int i = 0; i < world.enabledBoats.Count; i++)
			{
				world.enabledBoats[i].Gtfo();
			}
		}
	}

	void SquidTutorial(float delta)
	{
		timeSinceEnemyDeploy += delta;
		// The squid is redeployed whenever it is inactive. An enemy wave comes every 10 seconds.
		if(!world.squid.active)
		{
			world.DeploySquid();
		}

		if(timeSinceEnemyDeploy > 10)
		{
			DeployEnemyWave();
			timeSinceEnemyDeploy = 0;
		}
	}

	void StarfishShieldTutorial(float delta)
	{
		timeSinceEnemyDeploy += delta;
		timeSinceMove += delta;
		if(!world.starfishShield.active)
		{
			world.DeployStarfishShield();
		}

		if(timeSinceEnemyDeploy > 15)
		{
			DeployEnemyWave();
			timeSinceEnemyDeploy = 0;
		}

		// Every 3 seconds the school target moves to a random point with x in 50–299 and y in
		// 25–339, using integer ranges with an excluded upper bound.
		if(timeSinceMove > 3)
		{
			world.target.Set(Random.Range(LEFT_BOUNDRY - 350, TUTORIAL_Y_MAX), Random.Range(25, 340));
			timeSinceMove = 0;
		}

		// Adds at most one fish per frame until the school holds 10.
		if(world.activeSchool.fishies.Count < 10)
		{
			world.DeployFish(850f, 200f, Fish.FLOCK);
		}

		world.collisionManager.CatchFishInPredators();
	}

	void PearlTutorial(float delta)
	{
		timeSincePearl += delta;
		// When the speed fish comes within 40 units of the target, the target is swapped. The
		// launch point x 200 and corner x 50 lead to (300, 390); any other position leads to (50,
		// 50).
		if(Vector2.Distance(previewFish.position, world.target) < 40)
		{
			if(world.target.x == 50 || world.target.x == 200)
			{
				world.target.Set(300, 390);
			}
			else
			{
				world.target.Set(50, 50);
			}
		}

		// The specials demo runs once per cycle: the puffer inflates at its position and idles,
		// and the speed fish dashes toward the current target.
		if(timeSincePearl > 1 && !specialsUsed)
		{
			specialsUsed = true;
			if(world != null && world.activeSchool != null)
			{
				world.activeSchool.PufferCanInflate(GetFish(Fish.PUFFER_FISH).position);
				Fish puffer = GetFish(Fish.PUFFER_FISH);
				if(puffer != null)
				{
					puffer.ChangeState(Fish.IDLE);
				}
				world.activeSchool.SpeedFishCanDashDemo(world.target);
			}
		}

		// After 9 seconds, ordinary fish leave, the specials have their cooldowns reset and the
		// cycle starts again.
		if(timeSincePearl > 9)
		{
			foreach(Fish f in world.enabledFish)
			{
				if(f.type == Fish.NORMAL_FISH)
					f.Gtfo();
				else
					f.InstaCooldown();
			}

			specialsUsed = false;
			
			timeSincePearl = 0;
		}
	}
	
	public void FishDrop()
	{
		int x = 200;
		int y = 800;
		// Five drops: x and y start at 200 and 800 and rise by 100 per drop,
		// ending at 600 and 1200.
		for(int i = 0; i < 5; i++)
		{
			world.DeployFishDrop(x, y, Fish.FALL);
			y += 100;
			x += 100;
		}
	}
	
	void FishDropTutorial(float delta)
	{
		timeSinceFishDrop += delta;
		if(timeSinceFishDrop > 5)
		{
			// Once the school exceeds 29 fish, all of them are sent away before the next drop.
			// This caps the school's growth.
			if(world.activeSchool.fishies.Count > 29)
			{
				for(int i = 0; i < world.activeSchool.fishies.Count; i++)
				{
					world.activeSchool.fishies[i].Gtfo();
				}
			}
		
			FishDrop();
			timeSinceFishDrop = 0;
		}
	}

	//----------------------------------------------------------------------
	// Updating
	//----------------------------------------------------------------------
	public override void Update(float delta)
	{
		if(!paused)
		{
			// timeSinceLaunch only advances while the mode is not paused, so PUFFER_START_TIME
			// counts unpaused time.
			timeSinceLaunch += delta;
			switch(state)
			{
				case Fish.SPEED_FISH:
					SpeedTutorial(delta);
					break;
				
				case Fish.SUCTION_FISH:
					SuckerTutorial();
					UpdateBubbles(delta);
					break;
					
				case Fish.PIRANHA_FISH:
					PiranhaTutorial();
					break;
					
				case Fish.PUFFER_FISH:
					if(timeSinceLaunch > PUFFER_START_TIME)
						PufferTutorial();
					break;
					
				case Fish.RAINBOW_FISH:
					RainbowTutorial(delta);
					break;
					
				case ItemManager.PHALE_WHALE:
					PhaleWhaleTutorial(delta);
					break;
				
				case ItemManager.PROTESTERS:
					ProtesterTutorial(delta);
					break;
					
				case ItemManager.FISH_DROP:
					FishDropTutorial(delta);
					break;
					
				case ItemManager.SQUID:
					SquidTutorial(delta);
					break;
					
				case ItemManager.STARFISH_SHIELD:
					StarfishShieldTutorial(delta);
					break;
					
				case ItemManager.PEARL:
					PearlTutorial(delta);
					break;
			}
			
			// The culling runs after whichever tutorial ran, every unpaused frame.
			world.collisionManager.RemoveFishOutOfBoundsLeft();

			world.collisionManager.RemoveBubblesOutOfWater();
			world.collisionManager.RemoveBoatsOutOfBounds();
			world.collisionManager.RemoveSharksOutOfBounds();
			world.collisionManager.RemoveCrabsOutOfBounds();
		}
	}
	
	

	void UpdateBubbles(float delta)
	{
		nextBubbleTime += delta;
		
		Bubble bubble;
		
		// The random values are drawn every frame but used only when a bubble is due. x lies from
		// 400 up to 800 - DIAMETER, with the upper bound excluded.
		int randomX = Random.Range(LEFT_BOUNDRY, 800 - Bubble.DIAMETER);
		int randomY = -Random.Range(Bubble.DIAMETER, BUBBLE_SPAWN_DEPTH);
		// The speed is a random value from 20 up to 49, since the upper bound is excluded.
		int randomSpeed = Random.Range(TOUCH_PADDING, 50);
		
		// One bubble is released each time more than 2 seconds have accumulated.
		if(nextBubbleTime > BUBBLE_TIME)
		{
			nextBubbleTime = 0;
			world.DeployBubble(Bubble.NORMAL, randomSpeed, randomX, randomY);
		}
		
		for(int i = 0; i < world.enabledBubbles.Count; i++)
		{
			bubble = world.enabledBubbles[i];
			// Any bubble the collision manager reports as colliding is popped with true.
			if(world.collisionManager.CollidingWithBubble(bubble))
			{
				bubble.Pop(true);
			}
		}
	}
}
