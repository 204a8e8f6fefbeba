/*
 * Runs a non-interactive background scene for the menu. Open resets the clock and spawn timers,
 * fills or trims the school to twenty fish, idles it, pops leftover bubbles and parks the target.
 * Each Update idles the school once its centre reaches the target, refills missing fish, spawns
 * boats, sharks and bubbles on random timers, and removes objects that have left bounds. Close
 * sends boats and sharks away and pops bubbles. The tap and drag handlers move the school and
 * switch it to flocking.
 */
using UnityEngine;

public class BackgroundMode : Mode {
	const float SPAWN_PADDING = 300f;
	const int RANDOM_RANGE = 100;
	const int INITIAL_FISH_COUNT = 20;
	const int SPAWN_DIRECTIONS = 3;
	const int SPAWN_BOTTOM = 0;
	const int SPAWN_RIGHT = 1;
	const int SPAWN_LEFT = 2;
	const int BASE_SPEED = 50;
	const int BUBBLE_SPEED = 25;
	const int SPEED_RANGE = 100;
	const float MINIMUM_SPAWN_TIME = 4f;
	const float SPAWN_TIME_VARIATION = 8f;
	const float TARGET_PADDING = 400f;
	
	/// <summary>
	/// World time after which the next boat or shark spawns.
	/// </summary>
	float nextSpawnTime;
	float nextBubbleTime;
	/// <summary>
	/// Percent chance that the next timed spawn is a boat. It starts at 50 because BASE_SPEED is
	/// reused. Each boat lowers it by 10 and each shark raises it by 10, so the two tend to
	/// alternate. For example, 50 gives a boat and drops to 40, and a later shark brings it back to
	/// 50.
	/// </summary>
	int chanceToSpawnBoat;
	/// <summary>
	/// Radius 100 around the target. Update moves it onto the target each frame and idles the
	/// school when the school's centre collides with it.
	/// </summary>
	Circle targetCircle = new Circle(0,0,RANDOM_RANGE);
	
	public BackgroundMode(World refWorld) : base(refWorld) { 
		nextSpawnTime = MINIMUM_SPAWN_TIME;
		chanceToSpawnBoat = BASE_SPEED;
		takesInput = false;
		nextBubbleTime = 0f;
	}
		
	public override void Open() {
		world.time = 0;
		nextSpawnTime = MINIMUM_SPAWN_TIME;
		nextBubbleTime = 0f;
				
		if( world.activeSchool.fishies.Count < INITIAL_FISH_COUNT ) {
			PopulateWorld();
		}
		else { 
			// trim the school back down if we have extra fish for some reason (i.e. progression was reset)
			tfMain.soundManager.StopSuckerFishLoop();
			// Calls RemoveFish once for each fish above twenty, so 23 fish give three calls.
			for( int i = world.activeSchool.fishies.Count; i > INITIAL_FISH_COUNT; i-- ) {
				world.RemoveFish();
			}
		}
		
		world.activeSchool.ChangeState(Fish.IDLE);
		
		for( int i = 0; i < world.enabledBubbles.Count; i ++ ) {
			world.enabledBubbles[i].Pop(false);
		}
		
		// Parks the target at (400, 195).
		world.target.Set(TARGET_PADDING,195f);
		started = true;
	}
		
	public override void TouchDragged(Vector2 touchDraggedTapPos) {
		// move the entire school to the target towards which we traveled
		world.TouchDragged(touchDraggedTapPos);
		if( world.activeSchool.state != Fish.FLOCK ) {
			world.activeSchool.ChangeState(Fish.FLOCK);
		}
	}
	
	public override void SingleTap(Vector2 singleTapPos) {
		world.SingleTap(singleTapPos);
		world.activeSchool.ChangeState(Fish.FLOCK);
	}	
	
	public override void Close() {
		foreach(Boat boat in world.enabledBoats) {
			boat.Gtfo();
		}
		
		for( int i = world.enabledSharks.Count - 1; i >= 0; i -- ) {
			world.enabledSharks[i].Gtfo();
		}
		
		for( int i = 0; i < world.enabledBubbles.Count; i ++ ) {
			world.enabledBubbles[i].Pop(false);
		}
	}
	
	//*******************************************************************************************************
	//
	// Private Helper Methods
	//
	//*******************************************************************************************************
	
	private float GetNextSpawnTime() { return world.time + MINIMUM_SPAWN_TIME + Random.Range(0f, SPAWN_TIME_VARIATION ); }
	
	private void PopulateWorld() {
		int height = World.SEA_HEIGHT;
		int width = World.WIDTH;
		
		// The integer Random.Range excludes its upper bound, so each missing fish picks one of the
		// three sides with equal odds. It is placed up to 300 units outside that edge, at a random
		// spot along it.
		for( int i = world.activeSchool.fishies.Count; i < INITIAL_FISH_COUNT; i ++ ) {
			switch( Random.Range(0, SPAWN_DIRECTIONS) ) {
			case SPAWN_BOTTOM:
				float pad = -Random.Range(0f, SPAWN_PADDING);
				world.DeployFish(Random.Range(0, width), pad, Fish.IDLE);	
				break;
			case SPAWN_RIGHT:
				world.DeployFish(width + Random.Range(0f, SPAWN_PADDING), Random.Range(0, height), Fish.IDLE);	
				break;
			case SPAWN_LEFT:
				world.DeployFish(0 - Random.Range(0f, SPAWN_PADDING), Random.Range(0, height), Fish.IDLE);
				break;
			}
		}
	}
	
	private void SpawnBoat() {
		float boatTargetX;
		// Random values 0 to 10, where 6 to 10 (five of eleven) count as left.
		int spawnDirection = Random.Range(0, 11);
		bool spawnedLeft = spawnDirection > 5;
		// Speeds from 50 to 149, because the integer upper bound is exclusive.
		int newSpeed = BASE_SPEED + Random.Range(0,SPEED_RANGE);
		
		if( spawnedLeft ) {
			boatTargetX = 1200f;
		}
		else { 
			boatTargetX = -400f; 
		}
		world.DeployBoat(true, boatTargetX, (float)newSpeed, Boat.TO_WAYPOINT);
		
	}
	
	private void SpawnBubble() {
		// Starts one diameter below the bottom so the bubble rises into view.
		int xVal = Random.Range(Bubble.DIAMETER, World.WIDTH - Bubble.DIAMETER); // keep it from sticking off the sides of the world
		int yVal = -Bubble.DIAMETER;
		// Rising speed from 25 to 74.
		world.DeployBubble( Bubble.NORMAL, (float)(BUBBLE_SPEED + Random.Range(0,BASE_SPEED)), xVal, yVal);
	}
	
	
	private void SpawnShark() {
		int newSpeed = BASE_SPEED + Random.Range(0,SPEED_RANGE);
		
		// Keeps the shark's full height below the sea surface and at least 50 above the bottom.
		float initialY = Random.Range(50f, World.SEA_HEIGHT - Shark.HEIGHT);
		int spawnDirection = Random.Range(0, 11);
		bool spawnedLeft = spawnDirection > 5;
		world.DeployShark(spawnedLeft, (float)newSpeed, Shark.IDLE, initialY);
		
	}
	
	public override void Update (float delta)
	{
		targetCircle.x = world.target.x;
		targetCircle.y = world.target.y;
		if (CollisionUtils.isColliding(world.activeSchool.centre, targetCircle))
		{
			world.activeSchool.ChangeState(Fish.IDLE);
		}
		
		// Counts enabledFish here, while Open counts the active school.
		if( world.enabledFish.Count < INITIAL_FISH_COUNT) {
			PopulateWorld();
		}
		
		UpdateSpawns();
		world.collisionManager.RemoveBoatsOutOfBounds();
		world.collisionManager.RemoveSharksOutOfBounds();
		world.collisionManager.RemoveBubblesOutOfWater();
		world.collisionManager.RemoveCrabsOutOfBounds();
	}
	
	void UpdateSpawns() {
		// Boats and sharks share one timer, with 4 to 12 seconds between spawns.
		if(world.time > nextSpawnTime) {
			nextSpawnTime = GetNextSpawnTime();
			if( Random.Range(0, 100) < chanceToSpawnBoat ) {
				SpawnBoat();
				chanceToSpawnBoat -= 10;
			}
			else {
				SpawnShark();
				chanceToSpawnBoat += 10;
			}
		}
		
		// Bubbles use their own timer over the same 4 to 12 second range.
		if( world.time > nextBubbleTime ) {
			SpawnBubble();
			nextBubbleTime = world.time + MINIMUM_SPAWN_TIME + Random.Range(0f, SPAWN_TIME_VARIATION );
		}
	}
}
