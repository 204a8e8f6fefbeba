using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game mode that runs the timed survival round: spawns predator waves and bubbles, ticks the score
/// and ends the game when the school is empty.
/// </summary>
public class SpecialMode : Mode
{
	private const int TARGET_PADDING = 30;
	private const int SPAWN_DIRECTIONS = 3;
	private const int SPAWN_BOTTOM = 1;
	private const int SPAWN_RIGHT = 2;
	private const int SPAWN_LEFT = 3;
	private const int ATTACK_RANDOM = 0;
	private const int ATTACK_A = 1;
	private const int ATTACK_B = 2;
	private const int ATTACK_C = 3;
	private const int ATTACK_D = 4;
	private const int ATTACK_E = 5;
	private const int MAX_PATTERNS = 2;
	private const int ATTACK_QUEUE_SIZE = 5;
	private const int BUBBLE_TIME = 2;
	private const int TUTORIAL_X_MIN = 200;
	private const int TUTORIAL_X_MAX = 600;
	private const int TUTORIAL_Y_MIN = 100;
	private const int TUTORIAL_Y_MAX = 300;
	private const int TOUCH_PADDING = 20;
	private const int NEXT_TOUCH_TIME = 4;

	/// <summary>
	/// Off-screen spawns land between 0 and this many units past the screen edge.
	/// </summary>
	private readonly float SPAWN_PADDING = 300.0f;		// Any object that spawns outside of the screen is spawned off screen by this value minimum.

	private readonly int INITIAL_FISH_COUNT = 20;		// Number of fish to start with.
	private readonly int EQUATION_SWAP_TIME = 120;		// Swap to long equation after 2 minutes on the clock.

	private readonly int BUBBLE_FISH_LIMIT = 5;			// Max number of fish that can spawn from a single bubble.
	private readonly int BUBBLE_SPAWN_DEPTH = 200;		// How far off the top of the screen do bubbles spawn.

	private readonly int BASE_MULTIPLIER = 100;			// 1 point for every fish in school per second
	private readonly int BUBBLE_MULTIPLIER = 5;			// Points per chain level

	private float nextSpawnTime;						// Used to control deployment.
	private float nextBubbleTime;						// Spawn rate of bubbles.
	private int bubbleCount;							// Number of times a bubble has spawned in a row.
	// Used for score.
	float nextScoreTime;
	float scoreFractions;		// We want to tick our way up slowly, this works with nextScoreTime to achieve that.
	float scoreUpdatesPerSecond;						// How many times per second a score tick happens.
	// Touch tutorial.
	Vector2 lastFingerPos;
	float touchTipTimer;
	// Grid spawning.
	Square[] sections;
	List<int> attackQueue;

	// Double tap lucky.
	Vector2 lastTapPos = new Vector2();
	Vector2 secondLastTapPos = new Vector2();

	tfMain main;

	int fishCoinScale;
	int specialBubbleChance;
	int singleCoinCount;
	
	List<Fish> perkFish; 

	public bool isGameOver;

	public SpecialMode( World worldRef, tfMain mainRef ) : base( worldRef )
	{
		scoreUpdatesPerSecond = 10.0f;
		scoreFractions = 0.0f;
		bubbleCount = 0;
		touchTipTimer = 4;
		takesInput = true;
		nextScoreTime = 0.0f;
		nextBubbleTime = 5;
		tutorialFinished = false;
		lastFingerPos = new Vector2( );

		// Six cells laid out in two rows of three; SetupSections fills every index and the attack
		// patterns index into them directly.
		sections = new Square[ 6];
		perkFish = new List<Fish>();
			
		SetupSections();

		// Holds at most ATTACK_QUEUE_SIZE entries; UpdateSpawns stops adding once five are
		// waiting.
		attackQueue = new List<int>( ATTACK_QUEUE_SIZE);

		fishCoinScale = 50;
		specialBubbleChance = 30;
		singleCoinCount = 0;

		main = mainRef;
	}
		
	/// <summary>
	/// Resets all per-round state, then trims or refills the school to exactly INITIAL_FISH_COUNT
	/// before adding the perk fish on top.
	/// </summary>
	public override void Open()
	{
		bubbleCount = 0;
		tutorialFinished = false;
		touchTipTimer = 1.0f;
		world.time = 0;
		Mode.score = 0;
		specialBubbleChance = 30;

		isGameOver = false;

		nextSpawnTime = 5;					// Spawn stuff after 5 seconds
		nextScoreTime = 0.0f;
		fishCoinScale = 50;
		singleCoinCount = 0;

		if( this.world.activeSchool.fishies.Count < INITIAL_FISH_COUNT )
		{
			PopulateWorld();
		}
		else
		{
			// Counts down from the current size, so RemoveFish runs once for each fish over 20.
			for( int i = world.activeSchool.fishies.Count; i > INITIAL_FISH_COUNT; i-- )
			{
				world.RemoveFish();
			}
		}
		
		// Runs after the school is resized, so perk fish stay on top of the 20 regular fish.
		SetupSpecialFish();
		
		world.activeSchool.ChangeState( Fish.FLOCK );
		
		SetFishBounds();

		AchievementManager.Reset();
		StatisticsTracker.GameStart( );

		started = true;

		for( int i = 0; i < world.enabledBubbles.Count; i++ )
		{
			world.enabledBubbles[i].Pop( false );
		}

		world.target.Set( 400, 195 );
	}
	
	private void SetFishBounds( )
	{
		for( int i = 0; i < world.enabledFish.Count; i++ )
		{
			world.enabledFish[i].SetBoundries(0, World.WIDTH);
		}
	}

	/// <summary>
	/// Sends every predator away and removes coins and bubbles so nothing from the round stays on
	/// screen.
	/// </summary>
	public override void Close()
	{
		for( int i = 0; i < world.enabledBoats.Count; i++)
		{
			world.enabledBoats[i].Gtfo();
		}
		
		for( int i = world.enabledSharks.Count - 1; i >= 0; i--)
		{
			world.enabledSharks[i].Gtfo();
		}
		
		for( int i = 0; i < world.enabledCrabs.Count; i++ )
		{
			world.enabledCrabs[i].Gtfo();
		}

		for( int i = 0; i < world.enabledCoins.Count; i++ )
		{
			world.enabledCoins[i].Kill();
		}

		for( int i = world.enabledBubbles.Count - 1; i >= 0; i-- )
		{
			if( world.enabledBubbles[i].hasCoin && world.enabledBubbles[i].popped )
			{
				// When we close make sure any special bubbles are ignored.
				world.Remove( world.enabledBubbles[i] );
			}
			else
			{
				world.enabledBubbles[i].Pop( false );
			}
		}

		if( world.protesterBoat.active)
		{
			world.protesterBoat.Gtfo();
		}
		
		if( world.starfishShield.active )
		{
			world.starfishShield.Gtfo();
		}
		
		if( world.squid.active )
		{
			world.squid.Gtfo();
		}
	}

	public override void DoubleTap( Vector2 currentTapPos )
	{
		world.activeSchool.PufferCanInflate( currentTapPos );

		// The second attack is tried only when the first returns false, so one double tap triggers
		// at most one of piranha, rainbow or dash.
		if( !world.activeSchool.PiranhaAttack( world.collisionManager.TouchInNet( currentTapPos ) ) && !world.activeSchool.RainbowAttack( world.collisionManager.TouchInCrab( currentTapPos ) ) )
		{
			world.activeSchool.SpeedFishCanDash( currentTapPos );
		}
		else
		{
			// Perform a single tap style touchdrag affect using the world.
			world.SingleTap( secondLastTapPos );
		}
		StoreTapPos( currentTapPos );
	}

	void SetupSpecialFish()
	{
		perkFish.Clear();

		AddPreference( GamePrefs.GetInt("Perk1"));
		AddPreference( GamePrefs.GetInt("Perk2"));
		AddPreference( GamePrefs.GetInt("Perk3"));

		// Spawns off screen at (-200, 200) so the perk fish swim in from the left.
		SpawnPerkFish( -200, 200);
	}

	/// <summary>
	/// Returns how many perk fish were deployed; SpawnFishAtBubble subtracts that number from its
	/// fish budget.
	/// </summary>
	int SpawnPerkFish( float x, float y )
	{
		// x, y is the position we want to spawn the fish, we spawn them bubbleless and ontop of each other.
		int spawnCount = 0;

		foreach( Fish fish in perkFish )
		{
			// Perk fish already in play are skipped, so each perk fish is on screen at most once.
			if( !world.enabledFish.Contains( fish))
			{
				world.DeploySpecialFish( x, y, Fish.FLOCK, fish.type);
				spawnCount++;
			}
		}

		return spawnCount;
	}

	/// <summary>
	/// Returns 0 when no perk fish is picked; that gives a bubble holding a plain fish.
	/// </summary>
	int GetBubbleFish()
	{
		foreach( Fish fish in perkFish)
		{
			if( !world.enabledFish.Contains( fish) && !BubblesHaveFish( fish.type))
			{
				// Each eligible perk fish has a 25% roll, tried in list order, so fish earlier in
				// the list are picked more often.
				if( UnityEngine.Random.Range( 0, 100) < 25 )
				{
					// It would be more efficient to check the fish counts first before rolling, probably.
					return fish.type;
				}
			}
		}

		return 0;
	}

	bool BubblesHaveFish( int fishType )
	{
		for( int i = 0; i < world.enabledBubbles.Count; i++)
		{
			// Only fish bubbles (state 2) are checked, so a perk fish cannot sit in two bubbles at
			// once.
			if( world.enabledBubbles[i].state == Bubble.FISH && world.enabledBubbles[i].fishType == fishType )
			{
				return true;
			}
		}
		return false;
	}

	void AddPreference( int itemId )
	{
		// A perk slot of 0 is taken as empty and adds nothing.
		if( itemId != 0 )
		{
			AddSpecialFish( itemId);
		}
	}

	void AddSpecialFish( int fishType )
	{
		// If it isn't there we are out of luck! SpeedFish will always exist and forts should always exist.
		foreach( Fish fish in world.enabledFish )
		{
			if( fish.type == fishType)
			{
				perkFish.Add( fish);

				// Setup the existing fish properties to work haha
				fish.gtfoEnabled = false;
				fish.net = null;
				world.activeSchool.Add( fish);
				fish.ChangeState( Fish.FLOCK);
			}
		}

		// Fish from world.specialFish are only recorded here; SpawnPerkFish deploys them later.
		foreach( Fish fish in world.specialFish )
		{
			if( fish.type == fishType )
			{
				perkFish.Add( fish);
			}
		}
	}

	protected override void GameOver()
	{
		// Set first so Update does not call GameOver again while the school stays empty.
		isGameOver = true;
		StatisticsTracker.aliveTime = world.time;
		StatisticsTracker.score = Mode.score;
		main.GameOver( Mode.score );
		Close();
	}

	/// <summary>
	/// Returns an absolute time. The gap before the next spawn shrinks as the round goes on and
	/// never drops below 1 second. Example: at 40 s the gap is 6 - 1 = 5; at 150 s it is 7 - 5 = 2;
	/// from 180 s on it is always 1.
	/// </summary>
	float GetNextSpawnTime()
	{
		float time = 0;
		
		if( world.time < EQUATION_SWAP_TIME )					// About 2 minutes.
		{
			time = -( world.time / 40) + 6;						// Gradually slower.
		}
		else if( world.time > 2.0f)
		{
			time = -( world.time / 30) + 7;
		}
		
		if( time < 1.0f )
		{
			time = 1.0f;
		}
					
		return time + world.time;
	}

	// x value from 50 at start to somewhere around 500 at end, but that will require lots and lots of recaption time.
	float GetSpawnSpeed()
	{
		// Example: at 60 s the speed is 140 to 180.
		return ( 1.5f * world.time) + 50f + Random.Range( 0f, 40f );
	}

	float GetBubbleSpeed()
	{
		return ( .2f * world.time) + 25f + Random.Range( 0f, 50f );
	}

	int GetMaxOnScreen()
	{
		// Allows one predator at 0 s and one more every 5 s, up to 30. A protester boat takes a
		// third off: 9 becomes 6.
		int max = Mathf.FloorToInt( .2f * world.time + 1);

		if( world.protesterBoat.active )
		{
			max -= max/3;
		}
		
		// We don't want to completely overwhelm.
		if( max > 30 )
		{
			max = 30;
		}

		return max;
	}

	void PopulateWorld()
	{
		int maxY = World.SEA_HEIGHT;
		int maxX = World.WIDTH;

		for( int i = world.activeSchool.fishies.Count; i < INITIAL_FISH_COUNT; i++ )
		{
			// Random.Range with ints leaves out the top value, so the + 1 lets SPAWN_LEFT (3) be
			// picked.
			switch( Random.Range( SPAWN_BOTTOM, SPAWN_DIRECTIONS + 1))
			{
			case SPAWN_BOTTOM:
				world.DeployFish( Random.Range( 0, maxX), -Random.Range( 0.0f, SPAWN_PADDING) );
				break;
			case SPAWN_RIGHT:
				world.DeployFish( maxX + Random.Range( 0.0f, SPAWN_PADDING), Random.Range( 0, maxY));
				break;
			case SPAWN_LEFT:
				world.DeployFish( -Random.Range( 0.0f, SPAWN_PADDING), Random.Range( 0, maxY));
				break;
			}
		}
	}

	void SetupSections()
	{
		// Three 268-wide columns cover about 804 units and two 186-high rows cover 372; the
		// centres are half a cell in from the edges.
		int columnWidth = 268;
		int rowHeight = 186;

		// Assume it is odd numbers to get even positions for the quadrants.
		sections[0] = new Square( 134, 279, columnWidth, rowHeight);
		sections[1] = new Square( 402, 279, columnWidth, rowHeight);
		sections[2] = new Square( 670, 279, columnWidth, rowHeight);
		sections[3] = new Square( 134, 93, columnWidth, rowHeight);
		sections[4] = new Square( 402, 93, columnWidth, rowHeight);
		sections[5] = new Square( 670, 93, columnWidth, rowHeight);
	}
	
	
	#region Attack Patterns

	void HorizontalAttack( int count, int row )
	{
		float startY = sections[row].y - ( sections[row].height / 2.0f);
		// Spaces count sharks evenly inside the row. Example: height 186 and count 2 give a gap of
		// 62, so the sharks sit 62 and 124 above the row's bottom edge.
		float separation = ( sections[row].height / ( count + 1));
		startY += separation;

		for( int i = 0; i < count; i++)
		{
			float positionShift = Random.Range( -15, 15);
			bool right = 1 == Random.Range( 0, 2);
			world.DeployShark( right, GetSpawnSpeed( ), Shark.ATTACK_SECTION, startY + positionShift );
			startY += separation;
		}
	}

	void VerticalAttack( int count, int column )
	{
		// We don't want to let the boat go off top of the screen with no speed! Leaving this as is will block vertical attacks and potentially other boat attacks.
		// World decides for us if deploycrab will even happen :)
		if( !world.protesterBoat.active )
		{
			float startX = sections[column].x - (sections[column].width / 2.0f);
			float separation = ( sections[column].width / ( count + 1));
			startX += separation;
			
			tfMain.soundManager.PlayFogHorn();
			for( int i = 0; i < count; i++)
			{
				float positionShift = Random.Range( -15, 15);
				bool right = 1 == Random.Range( 0, 2);
				world.DeployBoat( right, startX + positionShift, GetSpawnSpeed( ), Boat.TO_WAYPOINT);
				startX += separation;
			}
		}
	}

	void AttackBottomSection( int index, int count )
	{
		// The first crab x is moved off existing crabs by GetSeabedPosition. The following crabs
		// are placed by spacing only and are not checked.
		float startX = sections[index].x - sections[index].width/2;
		float separation = ( sections[index].width / ( count + 1));
		startX += separation;

		// DeployCrab will update above this is 0.
		startX = GetSeabedPosition( startX );

		for( int i = 0; i < count; i++)
		{
			float positionShift = Random.Range( -15, 15);
			bool right = 1 == Random.Range( 0, 2);

			world.DeployCrab( right, startX + positionShift, GetSpawnSpeed(), Crab.WALK );

			startX += separation;
		}
	}

	void PatternA()
	{
		// Cover the bottom 3rd in crabs
		AttackBottomSection( 0, 1 ) ;
		AttackBottomSection( 1, 1 );
		AttackBottomSection( 2, 1 );

		// Cover top with 2 sharks
		HorizontalAttack( 2, 0 );
	}

	void PatternB()
	{
		// All the way across 3 boats.
		VerticalAttack( 1, 0 );
		VerticalAttack( 1, 1 );
		VerticalAttack( 1, 2 );

		SpawnShark();

	}

	void PatternC()
	{
		// Spiral sides
		VerticalAttack( 1, 0 );		
		AttackBottomSection( 1, 1);
		VerticalAttack( 1, 2 );

		SpawnShark();

	}

	void PatternD()
	{
		// Spiral snake.
		HorizontalAttack( 2, 0 );
		HorizontalAttack( 1, 3 );

	}

	void PatternE()
	{
		// Pocket attack
		VerticalAttack( 1, 0 );
		VerticalAttack( 1, 2 );
		HorizontalAttack( 1, 1 );
		AttackBottomSection( 1, 1);
	}

	/// <summary>
	/// Spawns the predator kind that has strictly the fewest on screen. When counts tie, the kind
	/// is chosen at random.
	/// </summary>
	void RandomAttack( )
	{
		int crabCount = world.enabledCrabs.Count;
		int sharkCount =  world.enabledSharks.Count;
		int boatCount = world.enabledBoats.Count;

		// The attack type we spawn will go to the segment with the least amount of active things. This should balance the slow moving crabs and the 
		// tiny fish capture potential.
		int attack = Random.Range( 0, 3);

		if( crabCount < sharkCount && crabCount < boatCount)
		{
			attack = 0;
		}
		else if( sharkCount < crabCount && sharkCount < boatCount)
		{
			attack = 1;
		}
		else if (boatCount < crabCount && boatCount < sharkCount)
		{
			attack = 2;
		}

		switch( attack)
		{
		case 0:
			SpawnCrab();
			break;
		case 1:
			SpawnShark();
			break;
		case 2:
			SpawnBoat();
			break;
		}
	}

	#endregion

	public override void TouchDragged( Vector2 touchDraggedTapPos )
	{
		world.TouchDragged( touchDraggedTapPos );
	}

	public override void SingleTap( Vector2 singleTapPos )
	{
		world.SingleTap( singleTapPos );
		
		// The first tap ends the tutorial and restarts the clock, so difficulty and score time
		// start from that tap.
		if( !tutorialFinished )
		{
			// This should remove the finger off screen, and set tutorialFinished to true.
			if( world.finger.active )
			{
				world.finger.Cancel();
			}
			tutorialFinished = true;
			world.time = 0;
		}

		// State 5 is left unchanged by a tap; any other state is set back to 1.
		if( world.activeSchool.state != Fish.DASH )
		{
			world.activeSchool.ChangeState( Fish.FLOCK);
		}
		
		StoreTapPos( singleTapPos );
	}

	void SpawnBoat( )
	{
		// Prevent stacking protesters.
		if( !world.protesterBoat.active )
		{
			// Final boat will spawn with a random position and a random direction.
			tfMain.soundManager.PlayFogHorn();

			float xPos = Random.Range( TARGET_PADDING, World.WIDTH - TARGET_PADDING );
			// Even split of direction: Random.Range(0, 2) returns 0 or 1.
			bool right = 0 == Random.Range( 0, 2);

			world.DeployBoat( right, xPos, GetSpawnSpeed(), Boat.TO_WAYPOINT );

		}
	}

	void SpawnCrab( )
	{
		// Crab will spawn with a random position and a random direction.
		float xPos = GetSeabedPosition( Random.Range( TARGET_PADDING, World.WIDTH - TARGET_PADDING ) );
		bool right = 0 == Random.Range( 0, 2);

		// this isn't right but we will check if xPos is going to be valid.
		if( xPos != 0 )
		{
			world.DeployCrab( right, xPos, GetSpawnSpeed(), Crab.WALK );
		}
	}

	/// <summary>
	/// Up to BUBBLE_FISH_LIMIT fish in total: perk fish that are not on screen are deployed first,
	/// and the rest of the 5 are regular fish.
	/// </summary>
	void SpawnFishAtBubble( Bubble bubble )
	{
		int maxFish = BUBBLE_FISH_LIMIT;

		maxFish -= SpawnPerkFish( bubble.position.x, bubble.position.y );

		for( int i = 0; i < maxFish; i++ )
		{
			world.DeployFish( bubble.position.x, bubble.position.y, Fish.SCATTER);
		}
	}

	public void SpawnFishBubble( )
	{
		int xPos = UnityEngine.Random.Range( Bubble.DIAMETER, World.WIDTH - Bubble.DIAMETER);
		
		int depth = -Random.Range( Bubble.DIAMETER, BUBBLE_SPAWN_DEPTH);
		world.DeployBubble( Bubble.FISH, GetBubbleSpeed(), xPos, depth);
	}

	void StoreTapPos( Vector2 tapPos )
	{
		secondLastTapPos = lastTapPos;
		lastTapPos = tapPos;
	}

	void SpawnShark()
	{
		// Random roll 0-10, 5/11 are moving right, the others are moving left.
		int direction = Random.Range( 0, 11);
		// Values 6 to 10 go right and 0 to 5 go left. A roll of 5 also gives the fixed slow speed.
		bool right = direction > 5;
		float speed;

		if( direction == 5 )
		{
			// Slow down every 1/11 sharks.
			speed = 100;
		}
		else
		{
			speed = GetSpawnSpeed();
		}

		// Aimed at the school's current height.
		world.DeployShark( right, speed, Shark.ATTACK_FISH, world.activeSchool.centre.y);
	}

	void SpawnShark( float speed )
	{
		// Random roll 0-10, 5/11 are moving right, the others are moving left.
		int direction = Random.Range( 0, 11);
		bool right = direction > 5;
		world.DeployShark( right, speed, Shark.ATTACK_FISH, world.activeSchool.centre.y);
	}

	void TouchTutorial( float delta)
	{
		// Moves the tutorial finger every NEXT_TOUCH_TIME seconds. Open sets the timer to 1, so
		// the first finger shows after about 3 seconds.
		if( touchTipTimer > NEXT_TOUCH_TIME)
		{
			int count = 0;

			// Each axis picks its larger value 2 times in 3.
			float xValue = Random.Range( 0, 3) > 0 ? TUTORIAL_X_MAX : TUTORIAL_X_MIN;
			float yValue = Random.Range( 0, 3) > 0 ? TUTORIAL_Y_MAX : TUTORIAL_Y_MIN;
			// Rerolls up to 5 times to avoid the previous corner; after that a repeat is allowed.
			while( xValue == lastFingerPos.x && yValue == lastFingerPos.y && count < 5)
			{
				xValue = Random.Range( 0, 3) > 0 ? TUTORIAL_X_MAX : TUTORIAL_X_MIN;
				yValue = Random.Range( 0, 3) > 0 ? TUTORIAL_Y_MAX : TUTORIAL_Y_MIN;
				count++;
			}

			lastFingerPos.Set( xValue, yValue);
			xValue += Random.Range( -TOUCH_PADDING, TOUCH_PADDING);
			yValue += Random.Range( -TOUCH_PADDING, TOUCH_PADDING);

			world.DeployFinger( Finger.TAPPING, xValue, yValue);
			touchTipTimer = 0;
		}
		touchTipTimer += delta;
	}

	public override void TouchUp( Vector2 touchUpPos )
	{
		// No longer needed.
	}

	public override void Update( float delta)
	{
		if( !tutorialFinished )
		{
			TouchTutorial( delta );
		}
		else
		{
			if( world.enabledFish.Count > 0 )
			{
				nextScoreTime += delta;
				// Each second adds 100 plus one point per fish. Example: 20 fish for 1 s give 120
				// points, added in ticks of about 12.
				scoreFractions += (float)(BASE_MULTIPLIER + world.enabledFish.Count) * delta;
				// With 10 updates per second a tick happens roughly every 0.1 s.
				if( nextScoreTime > 1/scoreUpdatesPerSecond)
				{
					Mode.score += (int)scoreFractions;
					scoreFractions = 0;
					nextScoreTime = 0;
				}

				// Predator catches and spawning stop once the school is empty.
				world.collisionManager.CatchFishInPredators();
				UpdateBubbles( delta );
				UpdateSpawns( );
			}
			else if( !isGameOver )
			{
				GameOver();
			}

			world.collisionManager.RemoveBoatsOutOfBounds();
			world.collisionManager.RemoveSharksOutOfBounds();
			world.collisionManager.RemoveCrabsOutOfBounds();
		}

		// Runs during the tutorial too, so bubbles rising out of the water are always removed.
		world.collisionManager.RemoveBubblesOutOfWater();
	}

	/// <summary>
	/// Called only right after UpdateSpawns adds an entry, so attackQueue is not empty here.
	/// </summary>
	void UpdateAttacks()
	{
		int total = world.enabledBoats.Count + world.enabledSharks.Count + world.enabledCrabs.Count;
		if( total < GetMaxOnScreen() )
		{
			if( attackQueue[0] == ATTACK_RANDOM )
			{
				RandomAttack();
				attackQueue.RemoveAt( 0);
			}
			else if( total <= 2 + Mathf.Floor(GetMaxOnScreen()/3))
			{
				switch( attackQueue[0] )
				{
				case ATTACK_A:
					PatternA();
					break;
				case ATTACK_B:
					PatternB();
					break;
				case ATTACK_C:
					PatternC();
					break;
				case ATTACK_D:
					PatternD();
					break;
				case ATTACK_E:
					PatternE();
					break;
				}
				attackQueue.RemoveAt( 0);
			}
		}
	}

	void UpdateBubbles( float delta )
	{
		nextBubbleTime += delta;
		int xPos = UnityEngine.Random.Range( Bubble.DIAMETER, World.WIDTH - Bubble.DIAMETER);
		
		int depth = -Random.Range( Bubble.DIAMETER, BUBBLE_SPAWN_DEPTH);
		
		// One bubble every BUBBLE_TIME seconds. x and depth are rolled every frame but used only
		// when a bubble spawns.
		if( nextBubbleTime > BUBBLE_TIME )
		{
			nextBubbleTime = 0;
			bubbleCount++;
			int type = Bubble.NORMAL;
			// Each miss raises the special chance by 10 and each hit lowers it by 10. Hits
			// therefore keep the rate near 30% but still happen in runs.
			if( Random.Range( 0, 100) < specialBubbleChance )
			{
				if( Random.Range( 0, 100) < GetFishChance() )
				{
					// fishCoinScale moves against the last outcome, so fish and coin bubbles tend
					// to alternate.
					fishCoinScale--;
					type = Bubble.FISH;
				}
				else
				{
					fishCoinScale++;
					type = Bubble.COIN;
				}
				bubbleCount = 0;
				specialBubbleChance -= 10;
			}
			else
			{
				specialBubbleChance += 10;
			}

			if( type == Bubble.FISH )
			{
				world.DeployBubble( type, GetBubbleSpeed(), xPos, depth, GetBubbleFish() );
			}
			else if( type == Bubble.COIN )
			{
				world.DeployBubble( type, GetCoinCount(), GetBubbleSpeed(), xPos, depth );
			}
			else
			{
				world.DeployBubble( type, GetBubbleSpeed(), xPos, depth);
			}
		}

		UpdateBubbleCollisions();
	}

	/// <summary>
	/// Returns 0 from 45 fish up. Below 20 fish the chance rises by 2 for each missing fish, and
	/// never goes below 0. Example: 10 fish with a scale of 50 gives 70.
	/// </summary>
	int GetFishChance()
	{
		if( world.enabledFish.Count >= 45)
		{
			return 0;
		}

		int missingFishBonus = (INITIAL_FISH_COUNT - world.enabledFish.Count) * 2;
		int fishChance = fishCoinScale;
		fishChance += missingFishBonus;
		if( fishChance < 0)
		{
			return 0;
		}
		return fishChance;

	}

	/// <summary>
	/// Returns 2 coins on a 1-in-10 roll, and always returns 2 on the 10th bubble in a row that
	/// would otherwise give 1.
	/// </summary>
	int GetCoinCount( )
	{
		int rand = Random.Range( 0, 10);
		if( rand < 1 )
		{
			singleCoinCount = 0;
			return 2;
		}

		singleCoinCount++;
		if( singleCoinCount == 10)
		{
			singleCoinCount = 0;
			return 2;
		}

		return 1;
	}

	void UpdateBubbleCollisions()
	{
		for( int i = 0; i < world.enabledBubbles.Count; i++)
		{
			Bubble bubble = world.enabledBubbles[i];
			if( world.collisionManager.CollidingWithBubble(bubble))
			{
				// Spawn a fish in.
				if( bubble.state == Bubble.FISH)
				{
					if( bubble.fishType != 0 )
					{
						world.DeploySpecialFish( bubble.position.x, bubble.position.y, Fish.SCATTER, bubble.fishType);
					}
					else
					{
						world.DeployFish(bubble.position.x, bubble.position.y, Fish.SCATTER);
					}
				}

				StatisticsTracker.BubbleCaught();
				// The bonus grows with the chain. Example: a chain of 4 gives 20 points.
				Mode.score += StatisticsTracker.bubbleChain * BUBBLE_MULTIPLIER;
				bubble.Pop( true );
			}
		}
	}

	void SpawnBoats()
	{
		if( world.time > nextSpawnTime)
		{
			SpawnBoat();
			nextSpawnTime = GetNextSpawnTime();
		}
	}

	void SpawnCrabs()
	{
		if( world.time > nextSpawnTime)
		{
			SpawnCrab();
			nextSpawnTime = world.time + 2;
		}
	}

	void SpawnSharks()
	{
		if( world.time > nextSpawnTime )
		{
			SpawnShark( 500 );
			nextSpawnTime = world.time + 2;
		}
	}

	void UpdateSpawns()
	{
		// nextSpawnTime is moved forward first, so this runs at most once per spawn interval.
		if( world.time > nextSpawnTime)
		{
			nextSpawnTime = GetNextSpawnTime();

			// One in five attacks may become a pattern.
			int attackIndex = Random.Range( 0, 5);

			int attackType = 0;

			if( attackIndex == 0 )
			{
				int complexCount = 0;
				for( int i = 0; i < attackQueue.Count; i++ )
				{
					if( attackQueue[i] != ATTACK_RANDOM )
					{
						complexCount++;
					}
				}

				if( complexCount < MAX_PATTERNS && world.time > 20)
				{
					attackType = Random.Range( ATTACK_A, ATTACK_E + 1);
				}
				else
				{
					attackType = ATTACK_RANDOM;
				}
			}

			if( attackQueue.Count < ATTACK_QUEUE_SIZE )
			{
				attackQueue.Add( attackType );
			}

			UpdateAttacks();
		}
	}

	public void FishDrop()
	{
		// Five drops go up diagonally from (200, 800) in steps of 100, starting above the screen.
		int x = 200;
		int y = 800;
		
		for( int i = 0; i < 5; i++ )
		{
			world.DeployFishDrop( x, y, Fish.FALL);
			y += 100;
			x += 100;
		}
	}

	/// <summary>
	/// Returns x when no crab occupies it. Otherwise it scans from one side in random steps of 40
	/// to 79 and returns the first free x. Returns 0 when none is found.
	/// </summary>
	float GetSeabedPosition( float x )
	{
		if( !world.collisionManager.PointInsideCrabX( x))
		{
			return x;
		}
		
		if( Random.Range( 0, 100) > 50)
		{
			x = 0;
			while( x < World.WIDTH )
			{
				x += Random.Range( 40, 80);
				if( !world.collisionManager.PointInsideCrabX( x))
				{
					return x;
				}
			}
		}
		else
		{
			x = World.WIDTH;
			while( x > 0 )
			{
				x -= Random.Range( 40, 80);
				if( !world.collisionManager.PointInsideCrabX( x))
				{
					return x;
				}
			}
		}
		
		// Failure point.
		return 0;
	}

	public override void UseItem( int itemId )
	{
		switch( itemId)
		{
		case 1000:
			world.DeployPhaleWhale();
			break;
		case 1001:
			world.DeployProtesterBoat( );
			// Any boats already on screen leave when the protester boat arrives.
			for( int i = 0; i < world.enabledBoats.Count; i++ )
			{
				world.enabledBoats[i].Gtfo();
			}
			break;
		case 1002:
			FishDrop();
			break;
		case 1003:
			world.DeploySquid();
			break;
		case 1004:
			world.DeployStarfishShield();
			break;
		case 1005:
			InstaCooldown();
			break;
		}
		// Called for every id, including ids that match no case.
		StatisticsTracker.ReportConsumableUsed( itemId );
	}

	void InstaCooldown( )
	{
		tfMain.soundManager.PlayPearl();
		StatisticsTracker.pearlUsed = true;
		foreach( Fish fish in perkFish )
		{
			// State 7 fish are skipped.
			if( fish.state != Fish.EATEN )
			{
				fish.InstaCooldown();
			}
		}
	}
}
