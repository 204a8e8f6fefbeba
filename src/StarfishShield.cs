/*
 * Owns a pool of nine starfish and moves them between a disabled list and an active list. Deploy
 * needs fish in the target school or in some enabled net, and then sends every disabled starfish
 * out around the school. Each Attack overload sends up to three idle starfish at a shark, crab or
 * net, and after three uses ready turns false. Update, run each frame, retargets the circle,
 * attacks the fullest net, updates the active starfish and respaces the survivors. Each starfish
 * calls Remove on itself when it leaves the screen, and active is cleared once none remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarfishShield
{
	private const int STARFISH_ALLOC_COUNT = 9;
	private const int SPAWN_DIRECTIONS = 3;
	private const int SPAWN_BOTTOM = 0;
	private const int SPAWN_RIGHT = 1;
	private const int SPAWN_LEFT = 2;
	private const int SPAWN_PADDING = 50;
	
	public Vector2 target;
	public bool active;
	public bool ready;

	private World world;	
	public List<Starfish> activeStarfishies;
	private List<Starfish> disabledStarfishies;
	private School targetSchool;
	private School saviourSchool;

	private int lastDisabledSize = 0;
	private Net targetNet;
	
	Vector2 temp;
	public StarfishShield (World refWorld, int layer)
	{
		world = refWorld;
		// Nine starfish are built once here and reused; Deploy and Remove only move them between
		// the two lists.
		disabledStarfishies = new List<Starfish> (STARFISH_ALLOC_COUNT);
		activeStarfishies = new List<Starfish> (STARFISH_ALLOC_COUNT);
		active = false;
		ready = false;
		useCount = 0;

		for (int i = 0; i < STARFISH_ALLOC_COUNT; i++)
		{
			disabledStarfishies.Add (new Starfish (world, layer, this));
		}
	}
	
	public void Deploy (School targetSchool)
	{
		bool netsFished = false;
		foreach (Net n in world.enabledNets) {
			if (n.school.fishies.Count > 0) {
				netsFished = true;
			}
		}
		// Deployment needs fish in the target school or in at least one enabled net; otherwise
		// nothing changes.
		if (targetSchool.fishies.Count > 0 ||netsFished) {
			this.targetSchool = targetSchool;
			active = true;
			ready = true;
			useCount = 0;
			
			// Zeroing this makes the first removal after a deploy trigger a respace.
			lastDisabledSize = 0;
			
			targetNet = null;
			// 360 / 9 is integer division giving 40, so the nine start 40 degrees apart around the
			// circle.
			float offsetDegrees = 360 / STARFISH_ALLOC_COUNT;
			float offset = 0;
			foreach (Starfish starfish in disabledStarfishies)
			{
				activeStarfishies.Add (starfish);
				starfish.Deploy (GetSpawnPoint (), offset);
				offset += offsetDegrees;
			}
			disabledStarfishies.Clear ();
			tfMain.soundManager.PlayStarfishDeploy ();
		}
	}
	
	// attack methods
	private int useCount  = 0;
	
	public void Attack (Shark shark)
	{
		if (!shark.starfished && ready)
		{
			// Only a shark that is attacking a section or a fish gets countered, and each counter
			// uses up one of the three uses.
			if (shark.state == Shark.ATTACK_SECTION || shark.state == Shark.ATTACK_FISH) 
			{
				useCount++;
				int attackables = 0;
				tfMain.soundManager.PlayStarfishAttack ();
				for (int i = 0; i < activeStarfishies.Count; i++)
				{
					if (activeStarfishies[i].state == Starfish.IDLE) {
						activeStarfishies[i].Attack (shark);
						attackables++;
					}
					// Setting i to Count ends the loop once three idle starfish have been sent. If
					// fewer are idle, the shark is still marked and sent away.
					if (attackables == 3) {
						i = activeStarfishies.Count;
					}
				}
				shark.starfished = true;
				shark.Gtfo ();
				// After the third attack of any kind, ready is false, and no more attacks happen
				// until the next Deploy.
				ready = useCount < 3 ;
			}
		}
	}
	
	public void Attack (Crab crab)
	{
		if (!crab.starfished && ready) 
		{
			useCount++;
			int attackables = 0;
			
			tfMain.soundManager.PlayStarfishAttack ();
			for (int i = 0; i < activeStarfishies.Count; i++)
			{
				if (activeStarfishies[i].state == Starfish.IDLE) {
					activeStarfishies[i].Attack (crab);
					attackables++;
				}
				if (attackables == 3) {
					i = activeStarfishies.Count;
				}
			}
			crab.starfished = true;
			crab.Gtfo ();
			ready = useCount < 3 ;
		}
	}
	
	//nets
	public void Attack (Net net)
	{
		if (!net.starfished && ready) {
			useCount++;
			int attackables = 0;
			
			tfMain.soundManager.PlayStarfishAttack ();
			for (int i = 0; i < activeStarfishies.Count; i++)
			{
				if (activeStarfishies[i].state == Starfish.IDLE) {
					activeStarfishies[i].Attack (net);
					attackables++;
				}
				if (attackables == 3) {
					i = activeStarfishies.Count;
				}
			}
			// hack this net now has to be starfished
			net.starfished = true;
			net.Destroy ();
			ready = useCount < 3 ;
		}
	}
	
	public void CalculateStarfishSpacing ()
	{
		// Respacing runs only when more starfish have been disabled since the last spacing; e.g.
		// six survivors get phases 60 degrees apart.
		if (lastDisabledSize < disabledStarfishies.Count)
		{
			lastDisabledSize = disabledStarfishies.Count;
			float offset = 360.0f / activeStarfishies.Count;
			float currentDegrees = 0;
			for (int i = 0; i < activeStarfishies.Count; i++)
			{
				activeStarfishies[i].CalculateN (currentDegrees);
				currentDegrees += offset;
			}
		}
	}
	
	public void CheckFishInNets ()
	{
		if (targetNet == null) {
			// Because mostFish starts at zero, only a net holding at least one fish can be chosen,
			// and ties keep the earlier net.
			int mostFish = 0;
			for (int i = 0; i < world.enabledNets.Count; i++) {
				if (world.enabledNets[i].school.fishies.Count > mostFish) {
					mostFish = world.enabledNets[i].school.fishies.Count;
					targetNet = world.enabledNets[i];
				}
			}
			if (targetNet != null) {
				if (targetNet.school.fishies.Count > 0) {
					Attack (targetNet);
					// targetNet is cleared even when Attack declined because the shield was not
					// ready, so the search repeats next frame.
					targetNet = null;
				}
			}
		}
	}
	
	// update
	public void Update (float delta)
	{
		CheckFishInNets ();
		// The circle centre follows the school each frame, so targetSchool must be set by Deploy
		// before the first Update.
		target = targetSchool.centre;
		
		for (int i = 0; i < activeStarfishies.Count; i++)
		{
			activeStarfishies[i].Update (delta);
		}

		CalculateStarfishSpacing ();

		// disable starfishshield if no starfishies left active
		if (activeStarfishies.Count <= 0)
		{
			active = false;
		}
	}
	
	// to be used by starfish to remove itself
	public void Remove (Starfish starfish)
	{
		starfish.gameObject.SetActiveRecursively (false);
		disabledStarfishies.Add (starfish);
		activeStarfishies.Remove (starfish);
	}
	
	// saviour upgrade support
	public void Gtfo ()
	{
		foreach (Starfish starfish in activeStarfishies) {
			starfish.Gtfo ();
		}
	}
	
	private Vector2 GetSpawnPoint ()
	{
		// With an int upper bound Random.Range excludes it, so spawnSide is 0, 1 or 2.
		int spawnSide = Random.Range (0, SPAWN_DIRECTIONS);
		
		// set the spawn pos for the starfish
		switch (spawnSide)
		{
		case SPAWN_BOTTOM:
			temp.Set (Random.Range (0, World.WIDTH), -Random.Range (0, SPAWN_PADDING));
			break;
		case SPAWN_RIGHT:
			temp.Set (World.WIDTH + Random.Range (tfMain.cameraXOffset, SPAWN_PADDING + tfMain.cameraXOffset), Random.Range (0, World.SEA_HEIGHT));
			break;
		case SPAWN_LEFT:
			temp.Set (-Random.Range (tfMain.cameraXOffset, SPAWN_PADDING + tfMain.cameraXOffset), Random.Range (0, World.SEA_HEIGHT));
			break;		
		}
		// temp is a struct, so each caller gets a copy that later calls cannot change.
		return temp;
	}
}
