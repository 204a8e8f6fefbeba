/*
 * Groups fish into a flock whose state, centre and movement limits are driven by Add, Remove,
 * ChangeState and Update. Adding or removing a fish of a special type sets the matching enabled
 * and ready flags and stores a reference to that fish, which the ability calls check before
 * acting. Each Update recomputes the centre and the touch circle that follows it. While a dash
 * runs, it also scales maxAccel and maxSpeed down from boosted values toward the base 1200 and
 * 200.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class School
{
	/// <summary>
	/// Over the dash, Dash and DemoDash scale the base limits. Acceleration falls as the square of
	/// the time left, from 4x to 0.5x, and speed falls linearly, from 2x to 1.2x.
	/// </summary>
	private static readonly float DASH_DURATION = 1.5f;
	private static readonly float DASH_MAX_ACCEL_FACTOR = 4f;
	private static readonly float DASH_MIN_ACCEL_FACTOR = 0.5f;
	private static readonly float DASH_MAX_SPEED_FACTOR = 2f;
	private static readonly float DASH_MIN_SPEED_FACTOR = 1.2f;
	
	/// <summary>
	/// Seconds left in the current dash. The school dash and the demo dash share this one timer.
	/// </summary>
	private float dashTimeLeft;
	
	public int state;
	
	private World world;
	
	public PiranhaFish piranha;
	
	public PufferFish puffer;
	
	public RainbowFish rainbow;
	
	public SpeedFish speedFish;
	
	public List<Fish> fishies;
	
	public Vector2 centre;
	
	public float maxAccel;
	
	public float maxSpeed;
	
	public bool speedEnabled;
	
	public bool suctionEnabled;
	
	public bool mitosisEnabled;
	
	public bool piranhaEnabled;
	
	public bool pufferEnabled;
	
	public bool rainbowEnabled;
	
	public bool attackReady;
	
	public bool inflateReady;
	
	public bool beamReady;

	/// <summary>
	/// Set by SpeedFishCanDashDemo so that Update keeps calling DemoDash until the timer runs out.
	/// </summary>
	private bool demoDash;
	
	public School(World refWorld) : this(refWorld, Fish.FLOCK)
	{
	}

	/// <summary>
	/// Radius-70 circle that CalculateCentre keeps on the centre. A touch inside it can inflate the
	/// puffer, and a touch outside it can start a dash.
	/// </summary>
	public Circle touchCircle = new Circle(0.0f, 0.0f, 70);

	public School(World refWorld, int initialState)
	{
		this.world = refWorld;
		this.maxAccel = 1200f;
		this.maxSpeed = 200f;
		this.state = initialState;
		this.fishies = new List<Fish>(45);
		this.centre = default(Vector2);
		this.world.schools.Add(this);
		this.speedEnabled = false;
		this.suctionEnabled = false;
		this.piranhaEnabled = false;
		this.inflateReady = false;
	}
	
	/// <summary>
	/// The fish is first removed from its previous school, so that school drops the flags for its
	/// type before this school sets them.
	/// </summary>
	public void Add(Fish fish)
	{
		if (fish.school != null)
		{
			fish.school.Remove(fish);
		}
		this.AddType(fish);
		this.fishies.Add(fish);
		fish.school = this;
	}
	
	/// <summary>
	/// Each fish is detached from its net and reset to FLOCK. The source list is read by index and
	/// only emptied at the end by ClearSchool, rather than shrunk fish by fish as Add(Fish) would
	/// do.
	/// </summary>
	public void Add(School school)
	{
		int i = 0;
		Fish fish;
		while (i < school.fishies.Count)
		{
			fish = school.fishies[i];
			if (fish.type != Fish.NORMAL_FISH)
			{
				this.AddType(fish);
			}
			this.fishies.Add(fish);
			fish.school = this;
			fish.net = null;
			fish.ChangeState(Fish.FLOCK);
			i++;
		}
		school.ClearSchool();
	}
	
	public void ClearSchool()
	{
		this.fishies.Clear();
		this.speedEnabled = false;
		this.suctionEnabled = false;
		this.piranhaEnabled = false;
		this.maxAccel = 1200f;
		this.maxSpeed = 200f;
	}
	
	/// <summary>
	/// Puffed-up and frenzied fish are left out of the average. Fish at (0,0) and (10,20) give
	/// (5,10). With no counted fish, the centre stays at (0,0).
	/// </summary>
	private void CalculateCentre()
	{
		int count = 0;
		this.centre.Set(0f, 0f);
		for (int i = 0; i < this.fishies.Count; i++)
		{
			if (!(this.fishies[i].state == PufferFish.PUFFED_UP || this.fishies[i].state == PiranhaFish.FRENZY))
			{
				this.centre += this.fishies[i].position;
				count++;
			}
		}
		if (count > 0)
		{
			this.centre *= 1f / count;
		}
		touchCircle.x = this.centre.x;
		touchCircle.y = this.centre.y;
	}
	
	/// <summary>
	/// Every call first restores the base limits. A DASH request without a speed fish changes
	/// nothing else. Otherwise each fish takes the new state, and DASH also restarts the timer.
	/// </summary>
	public void ChangeState(int newState)
	{
		this.maxAccel = 1200f;
		this.maxSpeed = 200f;
		switch(newState)
		{
		case Fish.DASH:
			if (speedEnabled)
			{
				foreach (Fish fish in fishies)
				{
					fish.ChangeState(newState);
				}
				state = newState;
				switch (newState)
				{
				case Fish.DASH:
					dashTimeLeft = DASH_DURATION;
					break;
				}
			}
			break;
		default:

			foreach (Fish fish in fishies)
			{
				fish.ChangeState(newState);
			}
			state = newState;
			switch (newState)
			{
			case Fish.DASH:
				dashTimeLeft = DASH_DURATION;
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// t falls from 1 to 0 over 1.5 s. At t = 0.5 the factors are 0.5 + 3.5·0.25 = 1.375 for
	/// acceleration (limit 1650) and 1.2 + 0.8·0.5 = 1.6 for speed (limit 320). Once the timer goes
	/// negative, ChangeState(FLOCK) restores the limits.
	/// </summary>
	private void Dash(float delta)
	{
		dashTimeLeft -= delta;
		if (dashTimeLeft < 0f)
		{
			ChangeState(Fish.FLOCK);
			return;
		}
		float t = dashTimeLeft / DASH_DURATION;
		float accelFactor = DASH_MIN_ACCEL_FACTOR + (DASH_MAX_ACCEL_FACTOR - DASH_MIN_ACCEL_FACTOR) * t * t;
		float speedFactor = DASH_MIN_SPEED_FACTOR + (DASH_MAX_SPEED_FACTOR - DASH_MIN_SPEED_FACTOR) * t;
		this.maxAccel = 1200f * accelFactor;
		this.maxSpeed = 200f * speedFactor;
	}

	/// <summary>
	/// Uses the same easing as Dash. When it ends, only the speed fish returns to FLOCK, and the
	/// limits keep their last scaled values because ChangeState is not called.
	/// </summary>
	private void DemoDash(float delta)
	{
		dashTimeLeft -= delta;
		if (dashTimeLeft < 0f)
		{
			demoDash = false;
			if (speedFish != null)
			{
				speedFish.ChangeState(Fish.FLOCK);
			}
			return;
		}
		float t = dashTimeLeft / DASH_DURATION;
		float accelFactor = DASH_MIN_ACCEL_FACTOR + (DASH_MAX_ACCEL_FACTOR - DASH_MIN_ACCEL_FACTOR) * t * t;
		float speedFactor = DASH_MIN_SPEED_FACTOR + (DASH_MAX_SPEED_FACTOR - DASH_MIN_SPEED_FACTOR) * t;
		this.maxAccel = 1200f * accelFactor;
		this.maxSpeed = 200f * speedFactor;
	}
	
	private void AddType(Fish fish)
	{
		switch (fish.type)
		{
		case Fish.SPEED_FISH:
			this.speedEnabled = true;
			this.speedFish = (SpeedFish)fish;
			return;
		case Fish.SUCTION_FISH:
			this.suctionEnabled = true;
			return;
		case Fish.MITOSIS_FISH:
			this.mitosisEnabled = true;
			return;
		case Fish.PIRANHA_FISH:
			this.piranha = (PiranhaFish)fish;
			this.attackReady = true;
			this.piranhaEnabled = true;
			return;
		case Fish.RAINBOW_FISH:
			this.rainbow = (RainbowFish)fish;
            this.beamReady = true;
            this.rainbowEnabled = true;
			return;
		case Fish.PUFFER_FISH:
			this.puffer = (PufferFish)fish;
			this.pufferEnabled = true;
			this.inflateReady = true;
			return;
		}
	}
	
	private void RemoveType(Fish fish)
	{
		switch (fish.type)
		{
		case Fish.SPEED_FISH:
			this.speedEnabled = false;
			this.speedFish = null;
			return;
		case Fish.SUCTION_FISH:
			this.suctionEnabled = false;
			return;
		case Fish.MITOSIS_FISH:
			this.mitosisEnabled = false;
			return;
		case Fish.PIRANHA_FISH:
			this.piranha = null;
			this.attackReady = false;
			this.piranhaEnabled = false;
			return;
		case Fish.RAINBOW_FISH:
			this.rainbow = null;
			this.beamReady = false;
			this.rainbowEnabled = false;
			return;
		case Fish.PUFFER_FISH:
			this.puffer = null;
			this.pufferEnabled = false;
			this.inflateReady = false;
			return;
		}
	}
	
	/// <summary>
	/// Returns true whenever the net exists and is below World.SEA_HEIGHT, whether or not a ready
	/// piranha attacked.
	/// </summary>
	public bool PiranhaAttack(Net net)
	{
		if (net != null && net.position.y < World.SEA_HEIGHT)
		{
			if (this.piranhaEnabled && this.attackReady && this.piranha != null)
			{
				this.piranha.AttackNet(net);
				return true;
            }
            return true;
		}
		return false;
	}
	
	public bool RainbowAttack(Crab crab)
	{
		if (crab != null)
		{
			if (this.rainbowEnabled && this.beamReady && this.rainbow != null)
			{
				this.rainbow.AttackCrab(crab);
				return true;
            }
            return true;
		}
		return false;
	}
	
	public bool PufferCanInflate(Vector2 position)
	{
		if (this.pufferEnabled && this.inflateReady)
		{
			if (this.touchCircle.Contains(position))
			{
				this.puffer.Inflate();
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A touch outside the touch circle sends the whole school into DASH, but only while the speed
	/// fish reports dashReady.
	/// </summary>
	public bool SpeedFishCanDash(Vector2 position)
	{
		if (this.speedEnabled && this.speedFish != null && this.speedFish.dashReady && !this.touchCircle.Contains(position))
		{
			this.ChangeState(Fish.DASH);
			return true;
		}
		return false;
	}

	public bool SpeedFishCanDashDemo(Vector2 position)
	{
		if (this.speedEnabled && this.speedFish != null && this.speedFish.dashReady && !this.touchCircle.Contains(position))
		{
			this.speedFish.ChangeState(Fish.DASH);
			dashTimeLeft = DASH_DURATION;
			demoDash = true;
			return true;
		}
		return false;
	}
	
	public void Remove(Fish fish)
	{
		if (this.fishies.Contains(fish))
		{
			this.fishies.Remove(fish);
			this.RemoveType(fish);
		}
	}
	
	/// <summary>
	/// If the school is in DASH while a demo dash is also running, both steps subtract delta from
	/// the shared timer in the same frame.
	/// </summary>
	public void Update(float delta)
	{
		this.CalculateCentre();
		switch (this.state)
		{
		case Fish.DASH:
			Dash(delta);
			break;
		}
		if (demoDash)
		{
			DemoDash(delta);
		}
	}
}
