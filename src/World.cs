/*
 * Runs the play field as a set of fixed-size object pools of fish, sharks, boats, nets, crabs,
 * bubbles and coins, plus single instances such as the squid and phale whale. Awake builds every
 * pooled object once through PopulateArrays, and after that nothing is created: Deploy methods
 * move an object from its disabled list to its enabled list, and Remove methods move it back and
 * park it offscreen and inactive. Update advances every enabled object and every active single
 * instance each frame by the same delta. Tap and drag input only moves the shared target point and
 * emits ripples.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each pooled object is meant to sit in exactly one of its enabled or disabled lists, so
/// enabled.Count below the cap implies the disabled list still has an object to hand out.
/// </summary>
public class World : MonoBehaviour {

	
	//world padding values for killing/spawning
	public const int SPAWN_PADDING = 100;
	public const int KILL_PADDING = 120;
	public const int EXIT_PADDING = 400;
	
	//maximum and minimum values for how many of each object can be deployed at one time
	//allocation lists and enabled/active lists refer to sharks, boats etc
	
	public const int FISH_ALLOC_COUNT = 45;

	/// <summary>
	/// Each ALLOC_COUNT is both the number of objects PopulateArrays builds for that pool and the
	/// cap the matching Deploy method checks against enabled.Count.
	/// </summary>
	public const int SHARK_ALLOC_COUNT = 10;
	public const int BOAT_ALLOC_COUNT = 10;
	public const int NET_ALLOC_COUNT = 10;
	public const int CRAB_ALLOC_COUNT = 10;
	public const int SPECIAL_ALLOC_COUNT = 10;
	public const int WAVE_ALLOC_COUNT = 3;
	public const int BUBBLE_ALLOC_COUNT = 10;
	public const int COIN_ALLOC_COUNT = 20;
	
	/// <summary>
	/// WIDTH bounds the target's x in ConstrainPosition, and SEA_HEIGHT caps the spawn y in
	/// DeployFish.
	/// </summary>
	public const int WIDTH = 800;
	public const int HEIGHT = 480;
	public const int SEA_HEIGHT = 390;
	public const int SEA_FLOOR = 50;
	
	public const int startingFishCount = 30;
	
	//count of current enabled fish
	public int fishCount;

	/// <summary>
	/// Every school in this list is updated each frame, right after the enabled fish.
	/// </summary>
	public List<School> schools;
	/// <summary>
	/// Normal fish start in disabledFish and go back there on removal, while special fish come from
	/// and return to specialFish.
	/// </summary>
	public List<Fish> enabledFish;
	public List<Fish> disabledFish;
	
	//allocations for sharks
	public List<Shark> enabledSharks;
	public List<Shark> disabledSharks;

	//allocations for crabs
	public List<Crab> enabledCrabs;
	public List<Crab> disabledCrabs;
	
	//allocations for boats
	public List<Boat> enabledBoats;
	public List<Boat> disabledBoats;


	//allocations for Bubbles
	public List<Bubble> enabledBubbles;
	public List<Bubble> disabledBubbles;
	
	//allocations for nets
	public List<Net> enabledNets;
	public List<Net> disabledNets;
	
	
	//allocaations for coins
	public List<GameCoin> enabledCoins;
	public List<GameCoin> disabledCoins;
	
	/// <summary>
	/// Pool of special fish, one per kind, looked up by type in DeploySpecialFish.
	/// </summary>
	public List<Fish> specialFish;
	
	/// <summary>
	/// Every deployed fish joins this school; DeploySquid and DeployStarfishShield read it, and
	/// PhaleRemove(Net) merges a net's school back into it.
	/// </summary>
	public School activeSchool;

	public Finger finger;	

	public RippleEmitter rippleEmitter;	
	public PhaleWhale  phaleWhale;
	public Petunias petunias;
	public ProtesterBoat protesterBoat;
	public Squid squid;
	public StarfishShield starfishShield;
	
	/// <summary>
	/// Built in the constructor rather than Awake, so it exists as soon as the component does and
	/// can stay readonly.
	/// </summary>
	public readonly CollisionManager collisionManager;
	
	//position of centre of all fish
	public Vector2 schoolCentre;

	//position fish are trying to go to
	public Vector2 target;
	
	//total game time expired
	public float time;
	
	//if true world is able to spawn stuff
	public bool started;


	/// <summary>
	/// Passes itself to the CollisionManager, which keeps a back reference to this world.
	/// </summary>
	public World() {
		collisionManager = new CollisionManager(this);
	}

	/// <summary>
	/// LayerManager.Setup must run before PopulateArrays, which asks LayerManager for a layer for
	/// each new object, and the lists must exist before they are filled.
	/// </summary>
	private void Awake() {
		LayerManager.Setup();
		schoolCentre = new Vector2();
		// The starting target (400, 240) is the centre of the 800 by 480 play field.
		target = new Vector2(400f,240f);
	
		//create lists to store allocated enabled and disabled objects
		enabledFish = new List<Fish>(FISH_ALLOC_COUNT);
		disabledFish = new List<Fish>(FISH_ALLOC_COUNT);
		enabledSharks = new List<Shark>(SHARK_ALLOC_COUNT);
		disabledSharks = new List<Shark>(SHARK_ALLOC_COUNT);
		enabledBoats = new List<Boat>(BOAT_ALLOC_COUNT);
		disabledBoats = new List<Boat>(BOAT_ALLOC_COUNT);
		enabledBubbles = new List<Bubble>(BUBBLE_ALLOC_COUNT);
		disabledBubbles = new List<Bubble>(BUBBLE_ALLOC_COUNT);
		enabledNets = new List<Net>(NET_ALLOC_COUNT);
		disabledNets = new List<Net>(NET_ALLOC_COUNT);
		enabledCrabs= new List<Crab>(CRAB_ALLOC_COUNT);
		disabledCrabs = new List<Crab>(CRAB_ALLOC_COUNT);
		enabledCoins = new List<GameCoin>(COIN_ALLOC_COUNT);
		disabledCoins = new List<GameCoin>(COIN_ALLOC_COUNT);
		specialFish = new List<Fish>(SPECIAL_ALLOC_COUNT);
		schools = new List<School>();
	
		activeSchool = new School(this);
		rippleEmitter = new RippleEmitter();
		finger = new Finger(this, 1);
		phaleWhale = new PhaleWhale(this, 2);
		petunias = new Petunias(this, 2);
		protesterBoat = new ProtesterBoat(this, 3);
		squid = new Squid(this, 4);
		starfishShield = new StarfishShield(this, 5);
		
		// Fills every disabled list to its full ALLOC_COUNT, so later Deploy calls never have to
		// allocate.
		PopulateArrays();

		time = 0;
		
		// Set last; tfMain.Update waits for this flag before opening the first mode, so no mode
		// runs against half-built pools.
		started = true;
	}


	/// <summary>
	/// Deploys a boat in the Boat.IDLE state.
	/// </summary>
	public void DeployBoat(bool startFromRight, float worldTargetX, float initialSpeed) {
		DeployBoat(startFromRight, worldTargetX, initialSpeed, Boat.IDLE);
	}
	
	public void DeployBoat(bool startFromRight, float worldTargetX, float initialSpeed, int newState) {
		if(enabledBoats.Count < BOAT_ALLOC_COUNT) {
			// Takes from the end of the list so RemoveAt does not shift the remaining entries.
			Boat boat = disabledBoats[disabledBoats.Count-1];
			disabledBoats.RemoveAt(disabledBoats.Count-1);
			enabledBoats.Add(boat);
			boat.Deploy(startFromRight, worldTargetX, initialSpeed);
			// The state is applied after Deploy so that it is not undone by Deploy's own setup.
			boat.ChangeState(newState);
			StatisticsTracker.totalBoats++;
		}
	}
	
	/// <summary>
	/// Returns null when all COIN_ALLOC_COUNT coins are already out, so callers must check the
	/// result.
	/// </summary>
	public GameCoin DeployCoin(float x, float y, int layer, int number, int total) {
		
		if(enabledCoins.Count < COIN_ALLOC_COUNT) {
			GameCoin coin = disabledCoins[disabledCoins.Count-1];
			disabledCoins.RemoveAt(disabledCoins.Count-1);
			enabledCoins.Add(coin);
			coin.Deploy(x,y,layer,number,total);
			return coin;
		}
		else {
			return null;
		}
	}

	public void DeployCrab(bool startFromRight, float worldTargetX, float initialSpeed, int newState) {
		if(enabledCrabs.Count < CRAB_ALLOC_COUNT) {
			Crab newCrab = disabledCrabs[disabledCrabs.Count-1];
			disabledCrabs.RemoveAt(disabledCrabs.Count-1);
			enabledCrabs.Add(newCrab);
			// Unlike boats, crabs receive their starting state through Deploy itself.
			newCrab.Deploy(startFromRight, worldTargetX, initialSpeed, newState);
			StatisticsTracker.totalCrabs ++;
		}
	}

	/// <summary>
	/// The three DeployBubble overloads share the same pool logic and differ only in the arguments
	/// passed on to Bubble.Deploy: plain, with a coin count, or with a special fish.
	/// </summary>
	public void DeployBubble(int newState, float newSpeed, int xPosition, int yPosition) {
		if(enabledBubbles.Count < BUBBLE_ALLOC_COUNT) {
			Bubble bubble = disabledBubbles[disabledBubbles.Count-1];
			disabledBubbles.RemoveAt(disabledBubbles.Count-1);
			enabledBubbles.Add(bubble);
			bubble.Deploy(newState, newSpeed, xPosition, yPosition);
		}
	}
	
	public void DeployBubble(int newState, int coinCount, float newSpeed, int xPosition, int yPosition) {
	
		if(enabledBubbles.Count < BUBBLE_ALLOC_COUNT) {
			Bubble bubble = disabledBubbles[disabledBubbles.Count-1];
			disabledBubbles.RemoveAt(disabledBubbles.Count-1);
			enabledBubbles.Add(bubble);
			bubble.Deploy(newState, coinCount, newSpeed, xPosition, yPosition);
		}
	}
	
	public void DeployBubble(int newState, float newSpeed, int xPosition, int yPosition, int specialFish) {
		if(enabledBubbles.Count < BUBBLE_ALLOC_COUNT) {
			Bubble bubble = disabledBubbles[disabledBubbles.Count-1];
			disabledBubbles.RemoveAt(disabledBubbles.Count-1);
			enabledBubbles.Add(bubble);
			bubble.Deploy(newState, newSpeed, xPosition, yPosition, specialFish);
		}
	}

	/// <summary>
	/// Deploys a fish in the Fish.IDLE state.
	/// </summary>
	public void DeployFish(float x, float y) {
		DeployFish(x,y,Fish.IDLE);
	}

	public void DeployFish(float x, float y, int state) {
		if(enabledFish.Count < FISH_ALLOC_COUNT) {

			// Clamps the spawn height, for example y = 420 becomes 390; lower values pass through
			// unchanged.
			if(y > World.SEA_HEIGHT) {
				y = World.SEA_HEIGHT + 0;
			}

			//swaps between lists to either reuse or create new fish
			Fish newFish = disabledFish[disabledFish.Count-1];
			disabledFish.RemoveAt(disabledFish.Count-1);
			enabledFish.Add(newFish);
			// Joining activeSchool is what puts the new fish under the school's steering toward
			// the target.
			activeSchool.Add(newFish);
			newFish.Deploy(x,y,state);
		
		}
	
	}
	
	/// <summary>
	/// Same as DeployFish but without the SEA_HEIGHT clamp, so the fish may spawn above the sea
	/// line.
	/// </summary>
	public void DeployFishDrop(float x, float y, int state) {
		if(enabledFish.Count < FISH_ALLOC_COUNT) {
			//swaps between lists to either reuse or create new fish
			Fish newFish = disabledFish[disabledFish.Count-1];
			disabledFish.RemoveAt(disabledFish.Count-1);
			enabledFish.Add(newFish);
			activeSchool.Add(newFish);
			newFish.Deploy(x,y,state);
		}
	
	}
	
	public void DeployFinger(int newState, float x, float y) {
		// Passes a fixed 200 as the second Deploy argument, so callers only choose the state and
		// position.
		finger.Deploy(newState, 200f, x, y);
	}

	/// <summary>
	/// Returns the net without calling Deploy on it, so the caller sets it up; returns null when
	/// the pool is exhausted.
	/// </summary>
	public Net DeployNet() {	
		if(enabledNets.Count < NET_ALLOC_COUNT) {
			Net newNet = disabledNets[disabledNets.Count-1];
			disabledNets.RemoveAt(disabledNets.Count-1);
			enabledNets.Add(newNet);
			return newNet;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// The whale and the petunias always go out together.
	/// </summary>
	public void DeployPhaleWhale() {
		phaleWhale.Deploy();
		petunias.Deploy();
	}
	
	public void DeploySquid() {
		// Spawns the squid at the current height of the active school's centre.
		squid.Deploy(activeSchool.centre.y);
	}
	
	public void DeploySquid(float y) {
		squid.Deploy(y);
	}
	
	public void DeployStarfishShield() {
		starfishShield.Deploy(activeSchool);
	}
	
	public void DeployProtesterBoat() {
		protesterBoat.Deploy();
	}
	
	/// <summary>
	/// Deploys the first special fish whose type matches; if none is left in the pool, nothing
	/// happens.
	/// </summary>
	public void DeploySpecialFish(float x, float y, int state, int type) {
		
		for(int i = 0; i < specialFish.Count; i++) {
			if(specialFish[i].type == type) {
				Fish newFish = specialFish[i];
				specialFish.RemoveAt(i);
				enabledFish.Add(newFish);
				activeSchool.Add(newFish);
				newFish.Deploy(x,y,state);		
				// Ends the loop right after the first match so only one fish is deployed.
				i = specialFish.Count;
			}
		}
	}
	

	public void DeployShark(bool startOnRight, float speed, float height) {
		DeployShark(startOnRight, speed, Shark.IDLE, height);
	}
	
	public void DeployShark(bool startOnRight, float speed, int newState, float height) {
		if(enabledSharks.Count < SHARK_ALLOC_COUNT) {
			Shark newShark = disabledSharks[disabledSharks.Count-1];
			disabledSharks.RemoveAt(disabledSharks.Count-1);
			enabledSharks.Add(newShark);
			newShark.Deploy(startOnRight, speed, newState, height);
			StatisticsTracker.totalSharks ++;			
		}
	}
	
	
	/// <summary>
	/// Frees an attached net first, which also removes the fish caught in it, and clears the
	/// reference so a recycled boat starts without a net.
	/// </summary>
	public void Remove(Boat boatToRemove) {		
		if(boatToRemove.net != null) {
			Remove(boatToRemove.net);
			boatToRemove.net = null;
		}
		boatToRemove.MoveOffscreen();
		boatToRemove.gameObject.SetActiveRecursively(false);
		disabledBoats.Add(boatToRemove);
		enabledBoats.Remove (boatToRemove);
	}
	
	/// <summary>
	/// Recycles the boat but leaves any net alone, unlike Remove(Boat).
	/// </summary>
	public void PhaleRemove(Boat boatToRemove) {	
		boatToRemove.MoveOffscreen();
		boatToRemove.gameObject.SetActiveRecursively(false);
		disabledBoats.Add(boatToRemove);
		enabledBoats.Remove (boatToRemove);
	}


	
	public void Remove(Bubble bubble) {
		// The Contains guard makes a second removal of the same bubble a no-op, so it cannot be
		// added to the disabled pool twice.
		if(enabledBubbles.Contains(bubble)) {
			bubble.MoveOffscreen();
			bubble.insideObject.SetActiveRecursively(false);
			bubble.gameObject.SetActiveRecursively(false);
			bubble.bubbleCounter.SetActiveRecursively(false);
			disabledBubbles.Add(bubble);
			// Coins held by the bubble are cleared before it goes back into the pool.
			bubble.ClearCoins();
			enabledBubbles.Remove(bubble);
		}
	}
	
	/// <summary>
	/// Only moves the coin between lists; it is not moved offscreen or deactivated here.
	/// </summary>
	public void Remove(GameCoin coin) {
		if(enabledCoins.Contains(coin)) {
			disabledCoins.Add(coin);
			enabledCoins.Remove(coin);		
		}
	}
	
	public void Remove(Crab crab) {
		if(enabledCrabs.Contains(crab)) {
			crab.MoveOffscreen();
			crab.gameObject.SetActiveRecursively(false);
			disabledCrabs.Add(crab);
			enabledCrabs.Remove(crab);
		}
	}


	
	public void Remove(Fish fishToRemove) {
		
		// A fish flagged for delayed removal is handed to DelayRemoval and stays in its lists and
		// school for now.
		if(fishToRemove.delayedRemoval == true) {		
			fishToRemove.DelayRemoval();
			return;
		}
		
		if(enabledFish.Contains(fishToRemove)) {
			// Normal fish return to the shared pool and any other type goes back to specialFish,
			// so DeploySpecialFish can find it again.
			if(fishToRemove.type == Fish.NORMAL_FISH) {
				disabledFish.Add(fishToRemove);
			} else {
				specialFish.Add(fishToRemove);
			}
			enabledFish.Remove(fishToRemove);
					
		}
		// Detaching from the school happens even when the fish was not in enabledFish.
		if(fishToRemove.school != null) {
			fishToRemove.school.Remove(fishToRemove);
			fishToRemove.school = null;
		}
		fishToRemove.MoveOffscreen();
		fishToRemove.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Every fish still in the net's school counts as lost to the net and is removed before the net
	/// is recycled.
	/// </summary>
	public void Remove(Net netToRemove) {
		netToRemove.isDestroyed = false;
		netToRemove.CloseRope();
		
		// The count is read once and index 0 is always taken, since each Remove(Fish) call
		// detaches that fish from the school; with 3 fish it removes the first one 3 times.
		int count = netToRemove.school.fishies.Count;
		for(int i=0; i < count; i++) {
			StatisticsTracker.FishLostToNet();
			Remove(netToRemove.school.fishies[0]);
		}
		netToRemove.MoveOffscreen();
		netToRemove.gameObject.SetActiveRecursively(false);
		disabledNets.Add(netToRemove);
		enabledNets.Remove(netToRemove);
	}
	
	public void PhaleRemove(Net netToRemove) {
		netToRemove.CloseRope();
		netToRemove.isDestroyed = false;
		// Instead of losing the caught fish, their school is merged back into the active school.
		activeSchool.Add(netToRemove.school);
		netToRemove.MoveOffscreen();
		netToRemove.gameObject.SetActiveRecursively(false);
		disabledNets.Add(netToRemove);
		enabledNets.Remove(netToRemove);
	}
	
	public void Remove(Shark sharkToRemove) {
		// A shark that ate no fish before leaving counts as denied.
		if(sharkToRemove.fishAteCount == 0) {
			StatisticsTracker.sharksDenied++;
		}
		sharkToRemove.MoveOffscreen();
		sharkToRemove.gameObject.SetActiveRecursively(false);
		disabledSharks.Add(sharkToRemove);
		enabledSharks.Remove(sharkToRemove);
	}
	
	/// <summary>
	/// The single-instance removals clear the active flag, which makes World.Update stop calling
	/// that object's Update.
	/// </summary>
	public void RemovePhaleWhale() {
		phaleWhale.active = false;
		phaleWhale.gameObject.SetActiveRecursively(false);
	}
	
	public void RemovePetunias() {
		petunias.active = false;
		petunias.gameObject.SetActiveRecursively(false);
	}
	
	public void RemoveProtesterBoat() {
		protesterBoat.active = false;
		protesterBoat.gameObject.SetActiveRecursively(false);
	}
	
	public void RemoveSquid() {
		squid.active = false;
		squid.gameObject.SetActiveRecursively(false);
	}
	
	
	/// <summary>
	/// Removes the most recently enabled fish; does nothing when none are enabled.
	/// </summary>
	public void RemoveFish() {
		if(enabledFish.Count > 0) {
			Remove(enabledFish[enabledFish.Count-1]);
		}
	}
	
	
	/// <summary>
	/// Single taps and drags emit a ripple and move the target, while a double tap only moves the
	/// target.
	/// </summary>
	public void SingleTap(Vector2 position) {
		rippleEmitter.Emit(position);
		target = ConstrainPosition(position);
	}
	
	public void DoubleTap(Vector2 position) {
		target = ConstrainPosition(position);
	}
	
	public void TouchDragged(Vector2 position) {
		rippleEmitter.Emit(position);
		target = ConstrainPosition(position);
	}
	
	/// <summary>
	/// Clamps only x to the range 0 to WIDTH, for example -20 becomes 0 and 850 becomes 800; y
	/// passes through unchanged.
	/// </summary>
	private Vector2 ConstrainPosition(Vector2 position) {
		if(position.x < 0) {
			position.x = 0;
		} else if (position.x > World.WIDTH) {
			position.x = World.WIDTH;
		}
		return position;
	}
	
	/// <summary>
	/// Touch release has no effect on the world.
	/// </summary>
	public void TouchUp(Vector2 position) {}
	
	/// <summary>
	/// Advances the game clock and then updates objects in a fixed order: fish, schools, sharks,
	/// boats, nets, crabs, bubbles, coins, then the single instances, with the ripple emitter last.
	/// </summary>
	public void Update() {
		float delta = Time.deltaTime;
		time += delta;
		for(int i=0; i < enabledFish.Count; i++) {
			enabledFish[i].Update(delta);
		}
	
		for(int i=0; i < schools.Count; i++) {
			schools[i].Update(delta);
		}
		
		for(int i=0; i < enabledSharks.Count; i++) {
			enabledSharks[i].Update(delta);
		}
		
		for(int i=0; i < enabledBoats.Count; i++) {
			enabledBoats[i].Update(delta);
		}
		
		for(int i=0; i < enabledNets.Count; i++) {
			enabledNets[i].Update(delta);
		}
		
		for(int i=0; i < enabledCrabs.Count; i++) {
			enabledCrabs[i].Update(delta);
		}
		
		for(int i=0; i < enabledBubbles.Count; i++) {
			enabledBubbles[i].Update(delta);
		}
		
		for(int i=0; i < enabledCoins.Count; i++) {
			enabledCoins[i].Update(delta);
		}

		// Single instances are updated only while their active flag is set, which the Deploy and
		// Remove methods control.
		if(finger.active) {
			finger.Update(delta);
		}
		
		if(phaleWhale.active) {
			phaleWhale.Update(delta);
		}
		
		if(petunias.active) {
			petunias.Update(delta);
		}
		
		if(protesterBoat.active) {
			protesterBoat.Update(delta);
		}
		
		if(squid.active) {
			squid.Update(delta);
		}
		
		if(starfishShield.active) {
			starfishShield.Update(delta);
		}
		
		// The ripple emitter runs every frame regardless of state.
		rippleEmitter.Update(delta);	
		
	}
	
	/// <summary>
	/// Builds the whole object budget once; special fish are not counted against FISH_ALLOC_COUNT.
	/// </summary>
	private void PopulateArrays() {
		//create some Objects 
		for(int i=0; i < FISH_ALLOC_COUNT; i++) {
			disabledFish.Add(new Fish(this, LayerManager.GetFishLayer()));
		}
		
		for(int i=0; i < SHARK_ALLOC_COUNT; i++) {
			disabledSharks.Add(new Shark(this, LayerManager.GetSharkLayer()));
		}
		
		for(int i=0; i < BOAT_ALLOC_COUNT; i++) {
			disabledBoats.Add(new Boat(this, LayerManager.GetBoatLayer()));
		}
		
		for(int i=0; i < NET_ALLOC_COUNT; i++) {
			disabledNets.Add(new Net(this, LayerManager.GetNetLayer()));
		}
		
		for(int i=0; i < BUBBLE_ALLOC_COUNT; i++) {
			disabledBubbles.Add(new Bubble(this, LayerManager.GetBubbleLayer()));
		}
		
		for(int i=0; i < CRAB_ALLOC_COUNT; i++) {
			disabledCrabs.Add(new Crab(this, LayerManager.GetCrabLayer()));
		}
		
		for(int i=0; i < COIN_ALLOC_COUNT; i++) {
			// Coins are created with 0 as the layer value and take their real layer from
			// DeployCoin's layer argument.
			disabledCoins.Add(new GameCoin(this, 0));
		}
		
		// One special fish of each kind goes into the pool, all created with the same value 33.
		specialFish.Add(new SpeedFish(this, 33));
		specialFish.Add(new SuctionFish(this, 33));
		specialFish.Add(new MitosisFish(this, 33));
		specialFish.Add(new PiranhaFish(this, 33));
		specialFish.Add(new RainbowFish(this, 33));
		specialFish.Add(new PufferFish(this, 33));

	}
}
