/*
 * Resolves contacts between the world's fish, predators, nets, bubbles and touches, and removes
 * objects that leave the play area. It keeps a World reference and reads its enabled lists, school
 * centre, squid and shield directly, so each method sees the current frame's state.
 * CatchFishInPredators runs the shark, net and attacking-crab passes in that order, each gated by
 * CanBeCaught. Every successful catch first lets an active starfish shield attack the catcher. The
 * Remove methods and PhaleWhaleKillAll take objects out through World, which owns the lists being
 * walked.
 */
using System.Collections.Generic;

using UnityEngine;

public class CollisionManager {

	// These are the x values used to determine the X boundaries.
	// If an object exits the boundaries, they should be removed.
	private readonly int LEFT_KILL_BOUNDARY;
	private readonly int RIGHT_KILL_BOUNDARY;

	private World world;

	public CollisionManager(World refWorld) {
		this.world = refWorld;
		this.LEFT_KILL_BOUNDARY = -120;
		this.RIGHT_KILL_BOUNDARY = 920;
	}

	public void CatchFishInNet(Net net, List<Fish> fishies) {
		// Nets only catch while raising and while their gtfo flag is clear; in any other state the
		// fish list is not scanned.
		if ((net.state == Net.RAISING) && (!net.gtfo)) {
			for (int i = 0; i < fishies.Count; i++) {
				Fish fish = fishies[i];
				if ((CanBeCaught(fish)) && (CollisionUtils.isColliding(fish.position, net.catchingArea))) {
					// The shield is attacked once per fish caught, so a net closing on three fish
					// makes three Attack calls.
					if (world.starfishShield.active) {
						world.starfishShield.Attack(net);
					}
					net.CatchFish(fish);
				} 
			}
		}
	}

	private bool CanBeCaught(Fish fish) {
		if (fish.invincible) {
			return false;
		}
		// While the squid is active, no fish can be caught if the school centre lies strictly
		// between the squid's bounds in y and to its right. For example, with the squid at x 300
		// and bounds 100 to 200, a centre at (400, 150) blocks every catch.
		if (world.squid.active) {
			float meanY = world.activeSchool.centre.y;
			float meanX = world.activeSchool.centre.x;
			float squidX = world.squid.position.x;
			if ((meanY < world.squid.upperBounds) && (meanY > world.squid.lowerBounds) && (meanX > squidX)) {
				return false;
			}
		}
		// Only fish in FLOCK, or in a state not listed here, are catchable. The Piranha and Puffer
		// states share this switch, so their values differ from Fish's.
		switch(fish.state) {
		case Fish.FLOCK:
			return true;
		case Fish.CAUGHT:
			return false;
		case Fish.SCATTER:
			return false;
		case Fish.EATEN:
			return false;
		case PiranhaFish.ATTACK:
			return false;
		case PiranhaFish.FRENZY:
			return false;
		case PiranhaFish.RETURN:
			return false;
		case PufferFish.PUFFED_UP:
			return false;
		}
		return true;
	} // end CanBeCaught ()

	/// <summary>
	/// Returns the first net in enabledNets order whose collision area holds the touch, skipping
	/// closing nets; null when none match.
	/// </summary>
	public Net TouchInNet(Vector2 touchPosition) {
		for (int i = 0; i < world.enabledNets.Count; i++) {
			Net net = world.enabledNets[i];
			if (net.state != Net.CLOSING) {
				if (net.collisionArea.Contains(touchPosition)) {
					return net;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same first-match rule over crab touch circles, with no state filter.
	/// </summary>
	public Crab TouchInCrab(Vector2 touchPosition) {
		for (int i = 0; i < world.enabledCrabs.Count; i++) {
			Crab crab = world.enabledCrabs[i];
			if (crab.touchArea.Contains(touchPosition)) {
				return crab;
			}
		}
		return null;
	}

	public void CatchCrabsInRainbow(Circle rainbowArea) {
		foreach (Crab crab in world.enabledCrabs) {
			// HAPPY crabs are skipped, so MakeHappy, which plays sparkles and counts a psyched
			// crab, runs once per crab.
			if (crab.state != Crab.HAPPY) {
				if (CollisionUtils.isColliding(crab.position, rainbowArea)) {
					crab.MakeHappy();
				}
			}
		}
	}

	/// <summary>
	/// Crabs only join the pass while in ATTACK. A fish a crab marks EATEN then fails CanBeCaught
	/// for the remaining crabs in this call.
	/// </summary>
	public void CatchFishInPredators() {
		foreach(Shark shark in world.enabledSharks) {
			CatchFishInShark(shark, world.enabledFish);	
		}
		foreach (Net net in world.enabledNets) {
			CatchFishInNet(net, world.enabledFish);
		}
		foreach (Crab crab in world.enabledCrabs) {
			if (crab.state == Crab.ATTACK) {
				CatchFishInCrab(crab, world.enabledFish);
			}
		} 
	}

	public void CatchFishInCrab(Crab crab, List<Fish> fishies) {
		for (int i = 0; i < fishies.Count; i++) {
			Fish fish = fishies[i];
			if ((CanBeCaught(fish)) && (CollisionUtils.isColliding(fish.position, crab.catchingArea))) {
				if (world.starfishShield.active) {
					world.starfishShield.Attack(crab);
				}
				crab.CatchFish(fish);
			} 
		}
	}

	/// <summary>
	/// True when x lies strictly within 50 of any crab's target x: for a target at 300, x = 349 is
	/// inside and x = 350 is not.
	/// </summary>
	public bool PointInsideCrabX(float x) {
		for (int i = 0; i < world.enabledCrabs.Count; i++) {
			Crab crab = world.enabledCrabs[i];
			if ((x < (crab.target.x + 50)) && (x > (crab.target.x - 50))) {
				return true;
			}
		}
		return false;
	}

	public void CatchFishInShark(Shark shark, List<Fish> fishies) {
		for (int i = 0; i < fishies.Count; i++) {
			Fish fish = fishies[i];
			if ((CanBeCaught(fish)) && (CollisionUtils.isColliding(fish.position, shark.catchingArea))) {
				if (world.starfishShield.active) {
					world.starfishShield.Attack(shark);
				}
				shark.CatchFish(fish);
			} 
		}
	}

	/** Important NOTE
	 * Collision Bound ArrayLists that only have few entries might be more efficient
	 * with using nested for loops rather than iterators. It scales poorly.
	 */
	public bool CollidingWithBubble(Bubble bubble) {
		// The static Bubble.area, shared by every bubble, is moved onto this bubble before the
		// test, so its position only holds for this call. Popped bubbles always return false.
		if (!bubble.popped) {
			Bubble.area.x = bubble.position.x;
			Bubble.area.y = bubble.position.y;
			foreach (Fish fish in world.enabledFish) {
				if ((CollisionUtils.isColliding(fish.position, Bubble.area)) && (fish.state != Fish.EATEN)) {
					return true;
				}
			}
		}
		return false;
	}

	private bool isObjectOutOfBounds(MovingObject movingObject) {
		if (movingObject.position.x > RIGHT_KILL_BOUNDARY) {
			return true;
		}
		if (movingObject.position.x < LEFT_KILL_BOUNDARY) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Padding widens both boundaries: with padding 50, an object is out only when x &gt; 970 or x
	/// &lt; -170.
	/// </summary>
	private bool isObjectOutOfBounds(MovingObject movingObject, float padding) {
		if (movingObject.position.x > RIGHT_KILL_BOUNDARY + padding) {
			return true;
		}
		if (movingObject.position.x < LEFT_KILL_BOUNDARY - padding) {
			return true;
		}
		return false;
	}

	public void RemoveBoatsOutOfBounds() {
		for (int i = 0; i < world.enabledBoats.Count; i++) {
			Boat boat = world.enabledBoats[i];
			// Sinking boats stay even beyond the padded boundaries.
			if (boat.state != Boat.SINKING) {
				if (isObjectOutOfBounds(boat, tfMain.cameraXOffset)) {
					world.Remove(boat);
				}
			}
		}
	}

	public void RemoveBubblesOutOfWater() {
		for (int i = 0; i < world.enabledBubbles.Count; i++) {
			Bubble bubble = world.enabledBubbles[i];
			// The popped check keeps a bubble from being counted lost again on later frames while
			// it is still enabled.
			if ((bubble.position.y > World.SEA_HEIGHT) && (!bubble.popped)) {
				StatisticsTracker.BubbleLost(); 
				bubble.Pop(false);
			}
		}
	}

	public void RemoveCrabsOutOfBounds() {
		for (int i = 0; i < world.enabledCrabs.Count; i++) {
			Crab crab = world.enabledCrabs[i];
			if (isObjectOutOfBounds(crab)) {
				world.Remove(crab);
			}
		}
	}

	public void RemoveFishOutOfBoundsLeft() {
		for (int i = 0; i < world.enabledFish.Count; i++) {
			Fish fish = world.enabledFish[i];
			// Only the left edge is checked, and the cutoff moves with the camera offset: an
			// offset of 30 removes fish below x = -80.
			if (fish.position.x < (-50 - tfMain.cameraXOffset)) {
				world.Remove(fish);
			}
		}
	}

	public void RemoveSharksOutOfBounds() {
		for (int i = 0; i < world.enabledSharks.Count; i++) {
			Shark shark = world.enabledSharks[i];
			// Sharks in KILLALL stay regardless of position.
			if (shark.state != Shark.KILLALL) {
				if (isObjectOutOfBounds(shark, tfMain.cameraXOffset)) {
					world.Remove(shark);
				}
			}
		}
	}

	public void PhaleWhaleKillAll() {
		if (world.phaleWhale.active) {
			PhaleWhale phale = world.phaleWhale;
			for (int i = 0; i < world.enabledSharks.Count; i++) {
				Shark shark = world.enabledSharks[i];
				// Anything whose y is above the whale's y minus KILL_PADDING is removed. Sharks,
				// crabs and boats add to phaleWhaleKills; nets do not.
				if (shark.position.y > (phale.position.y - phale.KILL_PADDING)) {
					StatisticsTracker.phaleWhaleKills++;
					world.Remove(shark);
				}
			}
			for (int i = 0; i < world.enabledCrabs.Count; i++) {
				Crab crab = world.enabledCrabs[i];
				if (crab.position.y > (phale.position.y - phale.KILL_PADDING)) {
					StatisticsTracker.phaleWhaleKills++;
					world.Remove(crab);
				}
			}
			for (int i = 0; i < world.enabledBoats.Count; i++) {
				Boat boat = world.enabledBoats[i];
				if (boat.position.y > (phale.position.y - phale.KILL_PADDING)) {
					StatisticsTracker.phaleWhaleKills++;
					world.PhaleRemove(boat);
				}
			}
			for (int i = 0; i < world.enabledNets.Count; i++) {
				Net net = world.enabledNets[i];
				if (net.position.y > (phale.position.y - phale.KILL_PADDING)) {
					world.PhaleRemove(net);
				}
			}
			// The whale is removed once the petunias sink below REMOVE_DEPTH, after this frame's
			// sweeps have run.
			if (world.petunias.position.y < Petunias.REMOVE_DEPTH) {
				world.RemovePhaleWhale();
			}
		}
	}

} // end CollisionManager
