/*
 * All Fish are descendents of the Fish class and this class stores all shared behaviour
 * and attributes of the fish.
 */

using UnityEngine;

public class Fish : MovingObject
{
	/* Fish constants */
	/* Fish Type Constants
	 * Used to assist utilize the correct AI pattern and look for the given Fish type
	 */
	public const int NORMAL_FISH = 0;
	public const int SPEED_FISH = 1;
	public const int SUCTION_FISH = 2;
	public const int MITOSIS_FISH = 3;
	public const int PIRANHA_FISH = 4;
	public const int RAINBOW_FISH = 5;
	public const int PUFFER_FISH = 6;
	
	protected const int INVINCIBLE_LIMIT = 4;

	// One way to calculate a reasonable estimation of the effective boundary padding is to calculate 0.5 * MAXSPEED * 10,
	// where MAXSPEED excludes additional speed and lag boost. In order to account for uncalculated human limitations,
	// the expectation is that this will be doubled.
	protected const int EFFECTIVE_BOUNDARY_PADDING = 50;

	// Animation names
	protected static string BARREL_AWAY = "barrelAway";
	protected static string BARREL_TOWARDS = "barrelTowards";
	protected static string EATEN_ANIM = "eaten";
	protected static string SWIM_ANIM = "swim";

	protected const int FALL_MAX_SPEED = 100000000;
	protected const int WANDER_ANGLE_CHANGE = 10;


	/* Physics Weight Constants:
	 * The general range for these exist between 0 to 10.
	 * For the most part this range is not hard required to fit, but overall each weight
	 * should add up to a normalized range of 1-10 at the end of each calculation.
	 * An exception exists for weights interacting with magnitudes of 1 or less, in which these
	 * weights interact as a percentage of acceleration or speed directly.
	 */
	
	// When in flock, the Fish compares the distance its from other Fish, and then creates a
	// result scale. By default, this scale is multiplied by the FLOCK_ARRIVAL_WEIGHT and then
	// used to calculate overall speed. 
	protected const int FLOCK_ARRIVAL_WEIGHT = 4;
	// Radius that effects flock slowdowns, this is by no means the max radius of effect
	protected const int FLOCK_SLOWDOWN_OUTER_RADIUS = 90;
	// Radius that determines when flock slows / speeds up the most
	protected const int FLOCK_SLOWDOWN_INNER_RADIUS = 15;
	// Radius that effects fall slowdowns, this is by no means the max radius of effect
	protected const int FALL_SLOWDOWN_OUTER_RADIUS = 45;
	// Radius that determines when Fall slows / speeds up the most
	protected const int FALL_SLOWDOWN_INNER_RADIUS = 10;
	protected const float BOUNDARY_REPULSION_WEIGHT = 10f;
	// Caught constants
	protected const float CAUGHT_COHESION_WEIGHT = 0.5f;
	protected const float CAUGHT_SEPARATION_WEIGHT = 5f;
	protected const float CAUGHT_WANDER_WEIGHT = 2f;
	// Dash constants
	protected const int DASH_ARRIVAL_RADIUS = 50;
	protected const int DASH_JUMP_RADIUS = 1;
	protected const float DASH_ALIGNMENT_WEIGHT = 0.2f;
	protected const float DASH_COHESION_WEIGHT = 0.5f;
	protected const float DASH_SEEK_WEIGHT = 20f;
	protected const float DASH_SEPARATION_WEIGHT = 0.2f;
	// Flock constants
	protected const float FLOCK_ALIGNMENT_WEIGHT = 8f;
	protected const float FLOCK_COHESION_WEIGHT = 2.5f;
	protected const float FLOCK_INNER_SEPARATION_WEIGHT = 5f;
	protected const float FLOCK_OUTER_SEPARATION_WEIGHT = 1.4f;
	protected const float FLOCK_SEEK_WEIGHT = 10f;
	protected const float FLOCK_SEEK_MULTIPLIER = 0.2f; // An arbitrary scale used determine how effect the seek weight should be on behaviour
	// Idle constants
	protected const float IDLE_ALIGNMENT_WEIGHT = 0.5f;
	protected const float IDLE_COHESION_WEIGHT = 2f;
	protected const float IDLE_SEPARATION_WEIGHT = 1.8f;
	/* 
	 * Physics Radii Constants:
	 * Legend:
	 * 			MAX RADIUS OF EFFECT
	 * 	  	|--------------------------|
	 * 	  	+----------+---------------+
	 * MIN RADIUS OF EFFECT
	 *  	+----------+---------------+
	 *  	|  IGNORE  |  INCLUDE      |
	 * If the radius of effect is less than the MIN RADIUS OF EFFECT it should be ignored,
	 * if the Fish exists between the radii of effect, then the weight is evaluated, if the
	 * radius is greater than the MAX RADIUS OF EFFECT the Fish should be ignored.
	 */
	// Caught members
	protected const float CAUGHT_SEPARATION_MAX_RADIUS = 8f;
	protected const float CAUGHT_SEPARATION_MIN_RADIUS = 0f;
	// Flocking members
	protected const float FLOCK_ALIGNMENT_MAX_RADIUS = 10f;
	protected const float FLOCK_ALIGNMENT_MIN_RADIUS = 0f;
	protected const float FLOCK_COHESION_MIN_RADIUS = 15f;
	protected const float FLOCK_INNER_SEPARATION_MAX_RADIUS = 15f;
	protected const float FLOCK_INNER_SEPARATION_MIN_RADIUS = 0f;
	protected const float FLOCK_OUTER_SEPARATION_MAX_RADIUS = 40f;
	protected const float FLOCK_OUTER_SEPARATION_MIN_RADIUS = 15f;
	// Scale constants used to create new values determined by a percentage, which are then used
	// in order to change fish behaviour.
	protected const float FLOCK_ALIGN_MIN_PERCENT = -0.5f;
	protected const float FLOCK_COHESION_MIN_PERCENT = 0.4f;
	protected const float FLOCK_INNER_SEPARATION_MIN_PERCENT = 5f + 2f;
	protected const float FLOCK_OUTER_SEPARATION_MIN_PERCENT = 3f - 1f;
	protected const float FLOCK_SEEK_MIN_PERCENT = 0.7f;
	protected const float FLOCK_ACCEL_MIN_PERCENT = 0.3f;
	protected const float FLOCK_SPEED_MIN_PERCENT = 0.45f;
	
	public const int DEFAULT_MAX_ACCELERATION = 200 * 6;
	public const int DEFAULT_MAX_SPEED = 200;
	public const int DEFAULT_MIN_SPEED = DEFAULT_MAX_SPEED - 50;
	protected const int CAUGHT_MAX_ACCELERATION = 200;
	protected const int CAUGHT_MAX_SPEED = CAUGHT_MAX_ACCELERATION / 4;
	protected const int FALL_MAX_ACCELERATION = CAUGHT_MAX_ACCELERATION * 3;
	protected const int IDLE_MAX_ACCELERATION = CAUGHT_MAX_ACCELERATION + CAUGHT_MAX_ACCELERATION / 2;
	protected const int IDLE_MAX_SPEED = 125;
	protected const int EATEN_MAX_ACCELERATION = CAUGHT_MAX_ACCELERATION;
	protected const int EATEN_MAX_SPEED = CAUGHT_MAX_ACCELERATION / 5;

// For Scatter Behaviour. This scale variable applied to some weight or component results in
	// a speed or length proportional to the inverse of that same weight (or force)
	protected const float SCATTER_WEIGHT = 0.2f;
	// for slowdown and speed ups in seek
	protected const int speedDelta = 23;
	protected const int period = 3;
	protected const float CATCHUP_WEIGHT = 0.4f;

	/* Behaviour Constants */
	public const int IDLE = 0;
	public const int FLOCK = 1;
	public const int SCATTER = 2;
	public const int CAUGHT = 3;
	public const int DODGE = 4;
	public const int DASH = 5;
	public const int FALL = 6;
	public const int EATEN = 7;
	public const int GTFO = 8; // leave the screen through the net
	protected const float OFF_SCREEN = -200f;
	/* End Fish constants */
	/* End Constants */
	
	/* Fish Variables */
	protected Vector2 gtfoTarget = new Vector2();
	
	public int leftBoundry;
	public int rightBoundry;
	
	public School school;
	public Net net;
	protected float timeAdjust;
	protected float wanderAngle;
	protected int numCohesionFish;
	protected Color color;
	public float scatterTime;
	public tk2dAnimatedSprite animSprite;

    public int type;    // This will be used to change what type of fish the runner is looking for
	
	public bool gtfoEnabled;
	public bool invincible;
	
	// This is used to prevent odd collision behaviour when unleashing a fish
	// new Fish on an old path.
	public bool delayedRemoval;
	
	protected float eatenPositionX;
	protected float invincibleTimer;
	
	protected tk2dAnimatedSprite pearl;
	/* End Fish Variables */
	
	
	/* Fish Methods */
	public Fish(World refWorld, int layer):base(refWorld, layer)
	{
		gameObject = Object.Instantiate(Resources.Load("Asset-Fish-Fish")) as GameObject;
		transform = gameObject.transform;
		gameObject.SetActiveRecursively(false);
		maxSpeed = DEFAULT_MAX_SPEED;
		maxAccel = DEFAULT_MAX_ACCELERATION;
		school = null;
		timeAdjust = 0f;
		wanderAngle = 0f;
		position.Set(-200,-200);
		color = new Color(1f, 1f, 1f, 1f);
		state = IDLE;
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		scatterTime = 0f;
		numCohesionFish = 0;
		type = NORMAL_FISH;
		gtfoEnabled = false;
		invincible = false;
	}
	
	/* Start Temporary variable block */
	protected static Vector2 lowForce = new Vector2(); // <0, 1f>
	protected static Vector2 highForce = new Vector2(); // >=1
	protected static Vector2 cohesionTarget = new Vector2();
	protected static Vector2 seekForce = new Vector2();

	// Separated Flocking
	protected static Vector2 alignmentForce = new Vector2();
	protected static Vector2 innerSeparationForce = new Vector2();
	protected static Vector2 outerSeparationForce = new Vector2();
	// Consolidated Flocking
	protected static Vector2 separationForce = new Vector2();
	protected static Vector2 cohesionForce = new Vector2();
	/* End Temporary Variable Block */
	
	/* Behaviour Methods */
    // Returns the adjusted speed of the flock causing lag boost
    protected float AdjustSpeed(float delta)
    {
	    // A fish with no school gets no bonus, so its limit in UpdatePosition is maxSpeed alone.
	    if(school != null)
	    {
		    timeAdjust += delta;
		    float spaceBuffer = school.fishies.Count * FLOCK_ARRIVAL_WEIGHT;
		    float lagBoost = 0f;
		    // Lag boost applies only when this fish is farther from the target than the school
		    // centre plus a buffer of 4 units per fish. With 10 fish it must trail the centre by
		    // more than 40.
		    if(Vector2.Distance(position, world.target) > Vector2.Distance(school.centre, world.target) + spaceBuffer)
		    {
			    lagBoost = Vector2.Distance(school.centre, position) * CATCHUP_WEIGHT;
		    }
			// Speed bonus oscillates between 0 and 2 * speedDelta (0 to 46) over a period of 3
			// seconds, plus a catch-up term. Example: a fish 50 units from the centre and lagging
			// gains 50 * 0.4 = 20 extra speed.
			return (speedDelta) * Mathf.Sin((2 * Mathf.PI) / period * timeAdjust) + speedDelta + lagBoost;
	    }
		return 0f;
    }
	
	protected Vector2 Alignment()
	{
		int count = 0;
		float distance = 0f;
		lowForce.Set(0 , 0);
		
		foreach(Fish otherFish in school.fishies)
		{
			if(this != otherFish)
			{
				distance = Vector2.Distance(position, otherFish.position);
				if(distance > 0f)
				{
					// Neighbours are weighted by inverse distance, so closer fish dominate.
					// Coincident fish (distance 0) add nothing, but they still count toward the
					// average.
					lowForce += otherFish.velocity * (1f / distance);
				}
				count++;
			}
		}
		
		// With no other fish the zero vector is returned unchanged.
		if(count > 0)
		{
			lowForce *= ( 1f / (float) count );
			lowForce.Normalize();
		}
		
		return lowForce;
	}
	
	protected Vector2 Alignment(float minRadOfEffect, float maxRadOfEffect)
	{
		float minRadiusSq = minRadOfEffect * minRadOfEffect;
		float maxRadiusSq = maxRadOfEffect * maxRadOfEffect;
		float distanceSq;
		
		lowForce.Set (0, 0);
		foreach(Fish otherFish in school.fishies)
		{
			if(this != otherFish)
			{
				distanceSq = Vector2.Distance(position, otherFish.position);
				distanceSq *= distanceSq;
				// Bounds are compared squared, which avoids a square root per test. Both bounds
				// are exclusive.
				if(distanceSq > minRadiusSq && distanceSq < maxRadiusSq)
				{
					lowForce += otherFish.velocity.normalized;
				}
			}
		}
		lowForce.Normalize();
		return lowForce;
	}
	
	/// <summary>
	/// Fills the static flock fields (alignmentForce, cohesionForce, inner and outer separation)
	/// for Flock to read. Those fields are shared by every fish, so they must be consumed before
	/// another fish calls this.
	/// </summary>
	protected void DoEverythingEver()
	{
		float distance;
		float distanceSq;
		int numTargets = 0;
		
		alignmentForce.Set(0f, 0f);
		innerSeparationForce.Set(0f, 0f);
		outerSeparationForce.Set(0f, 0f);
		cohesionForce.Set(0f, 0f);
		cohesionTarget.Set(0f, 0f);
		
		for(int i = 0; i < school.fishies.Count; i++)
		{
			Fish otherFish = school.fishies[i];
			if(this != otherFish)
			{
				distance = Vector2.Distance(position, otherFish.position);
				distanceSq = distance * distance;
				
				// Alignment calculations
				float minRadiusSq = FLOCK_ALIGNMENT_MIN_RADIUS * FLOCK_ALIGNMENT_MIN_RADIUS;
				float maxRadiusSq = FLOCK_ALIGNMENT_MAX_RADIUS * FLOCK_ALIGNMENT_MAX_RADIUS;
				if(distanceSq > minRadiusSq && distanceSq < maxRadiusSq)
				{				
					alignmentForce += otherFish.velocity.normalized;
				}
					
				// Cohesion calculations
				if(distance > FLOCK_COHESION_MIN_RADIUS)
				{
					cohesionTarget += otherFish.position;
					numTargets++;
				}
				
				// Inner Separation calculations
				minRadiusSq = (FLOCK_INNER_SEPARATION_MIN_RADIUS * FLOCK_INNER_SEPARATION_MIN_RADIUS);
				maxRadiusSq = (FLOCK_INNER_SEPARATION_MAX_RADIUS * FLOCK_INNER_SEPARATION_MAX_RADIUS);
				if(distanceSq > minRadiusSq && distanceSq < maxRadiusSq)
				{
					temp = (position - otherFish.position).normalized;
					innerSeparationForce += temp;
				}
					
				// Outer Separation calculations
				minRadiusSq = (FLOCK_OUTER_SEPARATION_MIN_RADIUS * FLOCK_OUTER_SEPARATION_MIN_RADIUS);
				maxRadiusSq = (FLOCK_OUTER_SEPARATION_MAX_RADIUS * FLOCK_OUTER_SEPARATION_MAX_RADIUS);
				if(distanceSq > minRadiusSq && distanceSq < maxRadiusSq)
				{
					temp = (position - otherFish.position).normalized;
					outerSeparationForce += temp;
				}
			}
		}
		
		alignmentForce.Normalize();
		// If no fish is far enough, cohesionTarget stays at the origin and Seek steers toward it.
		if(numTargets > 0)
		{
			cohesionTarget *= (1f / numTargets);
		}
		seekForce = Seek(cohesionTarget);
		cohesionForce.Set(seekForce.x, seekForce.y);
		cohesionForce.Normalize();
		
		// Separation is capped at unit length but may stay shorter, so a lone close neighbour
		// gives a weaker push.
		if(innerSeparationForce.sqrMagnitude > 1f)
			innerSeparationForce.Normalize();
		if(outerSeparationForce.sqrMagnitude > 1f)
			outerSeparationForce.Normalize();
	}
	
	/// <summary>
	/// Cheaper variant used by Idle and Dash. It writes the static alignmentForce, separationForce
	/// and cohesionForce, and reads world.activeSchool.
	/// </summary>
	protected void DoEverythingEverSimple()
	{
		float distance;
		int numTargets = 0;
		Fish otherFish;
		
		alignmentForce.Set(0f, 0f);
		separationForce.Set(0f, 0f);
		cohesionForce.Set(0f, 0f);
		
		for(int i = 0; i < school.fishies.Count; i++)
		{
			otherFish = school.fishies[i];
			if(this != otherFish)
			{
				numTargets++;
				distance = Vector2.Distance(position, otherFish.position);

				// Alignment calculations
				if(distance > 0f)
				{
					alignmentForce += otherFish.velocity * (1f / distance);
				}
					
				// Separation calculations
				if(distance > 0f)
				{
					// Separation falls off as 1 / distance. A fish 2 units away pushes five times
					// harder than one 10 units away.
					separationForce += (position - otherFish.position).normalized * (1f / distance);
				}
			}
		}
		
		if(numTargets > 0)
		{
			alignmentForce *= ( 1f / (float) numTargets );
			alignmentForce.Normalize();
		}
		
		// Only the center is used to determine seek for the concolidated method as it ended up far
		// easier to consolidate inner / outer separations in to a single result. Generally speaking
		// the random nature of this method accomplishes the seek attribute.
		cohesionForce = Seek(world.activeSchool.centre);
		cohesionForce.Normalize();
		separationForce.Normalize();
	}
	
	public virtual void Drain()
	{
		
	}
	
	protected Vector2 BoundaryRepulsion()
	{
		lowForce.Set(0, 0);
		// The bottom edge is y = 0. There is no top repulsion because Update switches a fish above
		// 390 into FALL.
		float leftDiff = position.x - leftBoundry;
		float rightDiff = rightBoundry - position.x;
		float bottomDiff = position.y;
		
		if(leftDiff <= 0)
		{
			lowForce.x = 1;
		}
		else if(leftDiff < EFFECTIVE_BOUNDARY_PADDING)
		{
			lowForce.x = (EFFECTIVE_BOUNDARY_PADDING - leftDiff) / EFFECTIVE_BOUNDARY_PADDING;
		}
		else if(rightDiff <= 0)
		{
			lowForce.x = -1;
		}
		else if(rightDiff < EFFECTIVE_BOUNDARY_PADDING)
		{
			lowForce.x = -(EFFECTIVE_BOUNDARY_PADDING - rightDiff) / EFFECTIVE_BOUNDARY_PADDING;
		}
		
		if(bottomDiff <= 0)
		{
			lowForce.y = 1;
		}
		else if(bottomDiff < EFFECTIVE_BOUNDARY_PADDING)
		{
			lowForce.y = (EFFECTIVE_BOUNDARY_PADDING - bottomDiff) / EFFECTIVE_BOUNDARY_PADDING;
		}
		
		// A fish in a corner can get (1, 1). Normalising keeps the result at most unit length.
		if(lowForce.sqrMagnitude > 1f)
		{
			lowForce.Normalize();
		}
		
		return lowForce;
	}
	
	public override void ChangeState(int newState)
	{
		base.ChangeState(newState);
		switch(newState)
		{
		case IDLE:
			maxAccel = IDLE_MAX_ACCELERATION;
			maxSpeed = IDLE_MAX_SPEED;
			break;
		case FALL:
			maxAccel = FALL_MAX_ACCELERATION;
			maxSpeed = FALL_MAX_SPEED;
			break;
		case CAUGHT:
			maxSpeed = CAUGHT_MAX_SPEED;
			maxAccel = CAUGHT_MAX_ACCELERATION;
			// Joins the net's school only if a net was assigned beforehand.
			if(net != null)
			{
				net.school.Add(this);
			}
			break;
		case EATEN:
			// Requires a non-null school. school is cleared here, so later code must not read it
			// in EATEN.
			school.Remove(this);
			school = null;
			maxSpeed = EATEN_MAX_SPEED;
			maxAccel = EATEN_MAX_ACCELERATION;
			animSprite.Play(EATEN_ANIM);
			eatenPositionX = position.x;
			// Alpha starts at 2 so Eaten's per-second fade keeps the sprite fully visible for
			// about one second, then fades over the next.
			color.a = 2f;
			animSprite.color = color;
			break;
		default:
			// Everything after this is just guaranteed randomness within bounds.
			maxAccel = DEFAULT_MAX_ACCELERATION + Random.Range(0, 50);
			maxSpeed = DEFAULT_MAX_SPEED + Random.Range(0, 50);
			break;
		}
	}
	
	protected Vector2 Caught(float delta)
	{
		if(net != null)
		{
			BoundTo(net.catchingArea);
		}
		highForce.Set(0f, 0f);
		highForce += Wander(delta) * CAUGHT_WANDER_WEIGHT;
		highForce += Cohesion() * CAUGHT_COHESION_WEIGHT;
		highForce += Separation(CAUGHT_SEPARATION_MIN_RADIUS, CAUGHT_SEPARATION_MAX_RADIUS) * CAUGHT_SEPARATION_WEIGHT;
		return highForce;
	}
	
	protected Vector2 Cohesion()
	{
		seekForce = Seek(world.activeSchool.centre);
		lowForce.Set(seekForce.x, seekForce.y);
		lowForce.Normalize();
		return lowForce;
	}
	
	protected Vector2 Cohesion(float minRadOfEffect)
	{
		float distance;
		int numTargets = 0;
		
		cohesionTarget.Set(0f, 0f);
		foreach(Fish otherFish in school.fishies)
		{
			distance = Vector2.Distance(position, otherFish.position);
			if(distance > minRadOfEffect)
			{
				cohesionTarget += otherFish.position;
				numTargets++;
			}
		}
		
		if(numTargets > 0)
		{
			cohesionTarget *= (1f / numTargets);
		}
		
		seekForce = Seek(cohesionTarget);
		lowForce.Set(seekForce.x, seekForce.y);
		lowForce.Normalize();
		return lowForce;
	}
	
	protected Vector2 Dash()
	{
		float distance = Vector2.Distance(world.target, position);
		float backupDampen;
		
		// We avoid a lot of fish bumping into themselves by applying a more broad, but less
		// intense arrival to follow behind Fall. However, when closer to the target we want the
		// Dash behaviour to turn into Flock behaviour.
		int maxDec, minDec;
		// Targets below y = 390 use the tighter fall radii and a 1-unit jump radius, so
		// backupDampen is effectively 1 unless the fish is on the target.
		if(world.target.y < World.SEA_HEIGHT)
		{
			maxDec = FALL_SLOWDOWN_OUTER_RADIUS;
			minDec = FALL_SLOWDOWN_INNER_RADIUS;
			backupDampen = distance / DASH_JUMP_RADIUS;
		}
		else
		{
			maxDec = FLOCK_SLOWDOWN_OUTER_RADIUS;
			minDec = FLOCK_SLOWDOWN_INNER_RADIUS;
			backupDampen = distance / DASH_ARRIVAL_RADIUS;
		}
		// Maps distance to 0..1 between the inner and outer radius. With flock radii, distance
		// 52.5 gives (52.5 - 15) / 75 = 0.5.
		float percentageToTarget = ((distance - minDec) / (maxDec - minDec));
		
		if(backupDampen > 1f)
		{
			backupDampen = 1f;
		}
		else if(backupDampen < 0f)
		{
			backupDampen = 0f;
		}
		
		if(percentageToTarget > 1f)
		{
			percentageToTarget = 1f;
		}
		else if(percentageToTarget < 0f)
		{
			percentageToTarget = 0f;
		}
		
		// At the target the fish gets 30% acceleration and 45% speed. At or beyond the outer
		// radius it gets 100% of each.
		float maxAccelerationMultiplier = (percentageToTarget * FLOCK_SEEK_MIN_PERCENT) + FLOCK_ACCEL_MIN_PERCENT;
		float maxSpeedMultiplier = (percentageToTarget * 0.55f) + FLOCK_SPEED_MIN_PERCENT;
		float alignMultiplier = (backupDampen * 1.5f) + FLOCK_ALIGN_MIN_PERCENT;
		float cohesionMultiplier = (backupDampen * 0.6f) + FLOCK_COHESION_MIN_PERCENT;
		// Separation weight shrinks from 7 at the target to 1 far away, so fish spread out when
		// arriving.
		float separationTotal = (backupDampen * -6f) + FLOCK_INNER_SEPARATION_MIN_PERCENT;
		float seekTotal = (backupDampen * FLOCK_ACCEL_MIN_PERCENT) + FLOCK_SEEK_MIN_PERCENT;
		
		// Dynamically weighted / scaled behaviour.
		highForce = Seek(world.target) * (DASH_SEEK_WEIGHT * seekTotal);
		
		DoEverythingEverSimple();
		
		highForce += alignmentForce * (DASH_ALIGNMENT_WEIGHT * alignMultiplier);
		highForce += cohesionForce * (DASH_COHESION_WEIGHT * cohesionMultiplier);
		highForce += separationForce * (DASH_SEPARATION_WEIGHT * separationTotal);
		highForce.Normalize();
		
		// Limits here are scaled from the school's limits, not from the defaults as Flock uses.
		maxAccel = school.maxAccel * (maxAccelerationMultiplier);
		maxSpeed = school.maxSpeed * (maxSpeedMultiplier);
		return highForce;
	}

	public void Deploy(Vector2 startPosition)
	{
		Deploy(startPosition.x, startPosition.y, IDLE);
	}
	
	public void Deploy(float startPositionX, float startPositionY)
	{
		Deploy(startPositionX, startPositionY, IDLE);
	}
	
	public virtual void Deploy(float startPositionX, float startPositionY, int newState)
	{
		acceleration.Set(0f, 0f);
		velocity.Set(0f, 0f);
		position.Set(startPositionX, startPositionY);
		// temp is set to the start position so stale values from a previous use of this pooled
		// object are overwritten.
		temp = position;
		transform.position = (Vector3) position;
		// Staggers the phase of the AdjustSpeed wave by enabled-fish count so fish don't pulse in
		// sync.
		timeAdjust = world.enabledFish.Count / 6f;
		color.a = 1f;
		animSprite.color = color;
		animSprite.Play(SWIM_ANIM);
		animSprite.SetFrame(1);
		gameObject.SetActiveRecursively(true);
		net = null;
		
		// Fish deployed falling or scattering get INVINCIBLE_LIMIT (4) seconds of invincibility.
		if(newState == FALL || newState == SCATTER)
		{
			invincibleTimer = 0f;
			invincible = true;
		}
		// Gtfo removes the fish from school, so school must be set before deploying in GTFO.
		if(newState == GTFO)
		{
			Gtfo();
		} 
		else 
		{
			ChangeState(newState);
		}
		// Reset after the state change, so even a GTFO deploy ends with gtfoEnabled false.
		// Boundaries return to 0..800 on every deploy.
		gtfoEnabled = false;	
        leftBoundry = 0;
        rightBoundry = World.WIDTH;
	}
	
	protected Vector2 Eaten(float delta)
	{
		// Fades by 1 alpha per second. The fish is removed once alpha drops below zero.
		color.a -= delta;
		animSprite.color = color;
		if(color.a < 0f)
		{
			world.Remove(this);
		}
		highForce.Set(0, -1f);
		return highForce;
	}
	
	protected Vector2 Fall()
	{
		if(net != null)
		{
			BoundTo(net.catchingArea);
		}
		
		// Falling ends once the fish drops below y = 390 and it rejoins the school's state, or
		// leaves if gtfoEnabled. Otherwise it is pulled straight down.
		if(position.y < World.SEA_HEIGHT)
		{
			if(gtfoEnabled)
			{
				ChangeState(GTFO);
			}
			else
			{
				ChangeState(school.state);
			}
			highForce.Set(0f, 0f);
			return highForce;
		}
		
		highForce.Set(0f, -1f);
		
		return highForce;
	}
	
	protected Vector2 Flock()
    {
        float distance = Vector2.Distance(world.target, position);
        // Arrival scale grows with school size. 10 fish reach full strength at 40 units from the
        // target.
        float backupDampen = distance / (school.fishies.Count * FLOCK_ARRIVAL_WEIGHT);
        int maxDec, minDec;

		// When the school is close to the goal, again the cohesion is repurposed
		// to instead cause a school to switch to an arrive behaviour to ensure overall
		// success.
		maxDec = FLOCK_SLOWDOWN_OUTER_RADIUS;
		minDec = FLOCK_SLOWDOWN_INNER_RADIUS;
		float percentageToTarget = ((distance - minDec) / (maxDec - minDec));
		
		if(backupDampen > 1f)
		{
			backupDampen = 1f;
		}
		else if(backupDampen < 0f)
		{
			backupDampen = 0f;
		}
		
		if(percentageToTarget > 1f)
		{
			percentageToTarget = 1f;
		}
		else if(percentageToTarget < 0f)
		{
			percentageToTarget = 0f;
		}
		
		// Minimum percentage + total scale
		float maxAccelerationMultiplier = (percentageToTarget * FLOCK_SEEK_MIN_PERCENT) + FLOCK_ACCEL_MIN_PERCENT;
		float maxSpeedMultiplier = (percentageToTarget * 0.55f) + FLOCK_SPEED_MIN_PERCENT;
		// Minimum percentage + total scale
		float alignMultiplier = (backupDampen * 1.5f) + FLOCK_ALIGN_MIN_PERCENT;
		float cohesionMultiplier = (backupDampen * 0.6f) + FLOCK_COHESION_MIN_PERCENT;
		float innerSeparationMultiplier = (backupDampen * -6f) + FLOCK_INNER_SEPARATION_MIN_PERCENT;
		float outerSeparationMultiplier = (backupDampen * -1f) + FLOCK_OUTER_SEPARATION_MIN_PERCENT;
		// Minimum percentage + total scale
		float seekTotal = (backupDampen * FLOCK_ACCEL_MIN_PERCENT) + FLOCK_SEEK_MIN_PERCENT;
		
        DoEverythingEver();

        highForce.Set(0f, 0f);

		highForce += alignmentForce * (FLOCK_ALIGNMENT_WEIGHT * alignMultiplier);
		highForce += cohesionForce * (FLOCK_COHESION_WEIGHT * cohesionMultiplier);
		highForce += innerSeparationForce * (FLOCK_INNER_SEPARATION_WEIGHT * innerSeparationMultiplier);
		highForce += outerSeparationForce * (FLOCK_OUTER_SEPARATION_WEIGHT * outerSeparationMultiplier);
		// Seek weight switches to a larger angle-based value when the fish faces away from the
		// target, for quicker turnarounds.
		highForce += Seek(world.target) * (GetSeekWeight() * seekTotal);
		maxAccel = DEFAULT_MAX_ACCELERATION * (maxAccelerationMultiplier);
		maxSpeed = DEFAULT_MAX_SPEED * (maxSpeedMultiplier);
        return highForce;
    }
	
	protected float GetSeekWeight()
	{
		float angle = Vector2.Angle(velocity, Seek(world.target));
		if(angle > 90f)
		{
			// Above 90 degrees the weight is angle * 0.2, giving 18 to 36 instead of the usual 10.
			return angle * SCATTER_WEIGHT;
		}
		return FLOCK_SEEK_WEIGHT;
	}
	
	public virtual void Gtfo()
	{
		float destX = -800f;
		// Fish above y = 390 exit at height 50 instead of their current height. The exit x is
		// -800.
		float destY = position.y > World.SEA_HEIGHT ? EFFECTIVE_BOUNDARY_PADDING : position.y;
		gtfoEnabled = true;
		gtfoTarget.Set(destX, destY);
		school.Remove(this);
		ChangeState(GTFO);
	}

    protected Vector2 Idle(float delta)
    {
        highForce = Wander(delta);
        
        DoEverythingEverSimple();
        
        highForce += alignmentForce * IDLE_ALIGNMENT_WEIGHT;
        highForce += cohesionForce * IDLE_COHESION_WEIGHT;
        highForce += separationForce * IDLE_SEPARATION_WEIGHT;

        highForce.Normalize();
        return highForce;
    }
	
	public void SetBoundries(int left, int right)
	{
		leftBoundry = left;
		rightBoundry = right;
	}

	// Pushes the fish away from the school for a short time, then returns it to flocking.
	protected Vector2 Scatter(float delta)
	{
		highForce.Set(0f, 0f);
		
		// Scatter lasts 0.5 seconds of accumulated time, then the fish returns to FLOCK. Update
		// scales the force by 0.2.
		if(scatterTime < 0.5f)
		{
			scatterTime += delta;
			highForce -= Cohesion();
			highForce += Separation();
		}
		else
		{
			scatterTime = 0f;
			ChangeState(FLOCK);
		}
		return highForce;
	}
	
	protected Vector2 Separation()
	{
		lowForce.Set(0, 0);
		float distance;
		
		foreach(Fish otherFish in school.fishies)
		{
			if(this != otherFish)
			{
				distance = Vector2.Distance(position, otherFish.position);
				// distance now holds the squared distance, so the push falls off as 1 / d^2 rather
				// than 1 / d.
				distance *= distance;
				if(distance > 0f)
				{
					temp = (position - otherFish.position).normalized * (1f / distance);
					lowForce += temp;
				}
			}
		}
		lowForce.Normalize();
		return lowForce;
	}
	
	protected Vector2 Separation(float minRadOfEffect, float maxRadOfEffect)
	{
		float minRadiusSq = minRadOfEffect * minRadOfEffect;
		float maxRadiusSq = maxRadOfEffect * maxRadOfEffect;
		float distanceSq;
		
		lowForce.Set(0, 0);
		foreach(Fish otherFish in school.fishies)
		{
			if(otherFish != this)
			{
				distanceSq = Vector2.Distance(position, otherFish.position);
				distanceSq *= distanceSq;
				if(distanceSq > minRadiusSq && distanceSq < maxRadiusSq)
				{
					temp = (position - otherFish.position).normalized;
					lowForce += temp;
				}
			}
		}
		if(lowForce.sqrMagnitude > 1f)
		{
			lowForce.Normalize();
		}
		return lowForce;
	}	
	
    public override void Update(float delta)
    {
		// Any fish above y = 390 starts falling unless it is caught, already falling or eaten.
		if(state != CAUGHT && state != FALL && state != EATEN && position.y > World.SEA_HEIGHT)
		{
			ChangeState(FALL);
		}
		
		if(state == FALL)
		{
			acceleration = Fall();
		}
		else if(state == FLOCK)
		{
			acceleration = Flock();
		}
		else if(state == CAUGHT)
		{
			acceleration = Caught(delta);
		}
		else if(state == IDLE)
		{
			acceleration = Idle(delta);
		}
		else if(state == DASH)
		{
			acceleration = Dash(); 
		}
		else if(state == SCATTER)
		{
			acceleration = Scatter(delta) * SCATTER_WEIGHT;
			
		}
		else if(state == EATEN)
		{
			acceleration = Eaten(delta);
		}
		else if(state == GTFO)
		{
			acceleration = Seek(gtfoTarget); 
			// Removal waits until the fish is past the padding beyond the camera offset, so it
			// fully leaves the view first.
			if(position.x < -EFFECTIVE_BOUNDARY_PADDING - tfMain.cameraXOffset)
			{
				world.Remove(this);
			}
		}
			
		// Caught, falling, eaten and leaving fish are exempt from screen-bound repulsion so they
		// can cross the edges.
		if(state != CAUGHT && state != FALL && state != EATEN && state != GTFO)
		{
			acceleration += BoundaryRepulsion() * BOUNDARY_REPULSION_WEIGHT;
		}

		if(invincible)
		{
			invincibleTimer += delta;
			if(invincibleTimer > INVINCIBLE_LIMIT)
			{
				invincible = false;
				SetSpriteColor(new Color(1f, 1f, 1f, 1f));
			}
		}
		
        UpdatePosition(delta);	
    }
    protected virtual void DoABarrelRoll(float direction)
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

    public virtual void FinishedBarrelRoll(tk2dAnimatedSprite sprite, int clipId)
    {
        animSprite.Play(SWIM_ANIM);
        animSprite.animationCompleteDelegate = null;
    }
	
	protected virtual void SetSpriteColor(Color rgba)
	{
		animSprite.color = rgba;
	}
	
	protected virtual void RandFishBoolFish()
	{
		float r = Random.Range(0f, 1f);
		float g = Random.Range(0f, 1f);
		float b = Random.Range(0f, 1f);
		float a = 1f;
		
		SetSpriteColor(new Color(r, g, b, a));
	}
	
    protected override void SetFacing(int direction)
    {
        if (CompareFacing(direction))
        {
            side = direction;
            DoABarrelRoll(velocity.y);
        }
    }
	
    protected override void UpdateFacing()
    {
        if (velocity.x != 0)
        {
            if (velocity.x < 0)
            {
                SetFacing(LEFT);
            }
            else
            {
                SetFacing(RIGHT);
            }
        }
    }
	
    protected override void UpdatePosition(float delta)
    {
        // Steering forces are unit-scale. Capping to length 1 before multiplying by maxAccel makes
        // maxAccel a hard limit.
        if (acceleration.sqrMagnitude > 1f)
        {
            acceleration.Normalize();
        }
        acceleration *= maxAccel;
        velocity += acceleration * delta;
        // AdjustSpeed also advances timeAdjust, so it must be called exactly once per frame.
        float speedLimit = maxSpeed + AdjustSpeed(delta);
        if (velocity.magnitude > speedLimit)
        {
            velocity.Normalize();
            velocity *= speedLimit;
        }
        // Eaten fish sway sideways along a sine of height, seeded by the x position where they
        // were eaten.
        if (state != EATEN)
		{
	        position += velocity * delta;
	        angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
	        temp3 = (Vector3) position;
	        temp3.z = layer;
	        transform.position = temp3;
	        RotateTo(angle);
	        UpdateFacing();
		}
		else
		{
			float amplitude = 2f;
			float cosTime = eatenPositionX + position.y * 0.1f;
			position.x += amplitude * Mathf.Sin(cosTime) * 0.7f * 80f * delta;
			angle = Mathf.Cos(cosTime) * Mathf.Rad2Deg;
	        position += velocity * delta;
	        temp3 = (Vector3) position;
	        temp3.z = layer;
	        transform.position = temp3;
			if(side == LEFT)
			{
				// Keeps left-facing eaten sprites from being drawn upside down.
				angle -= 180f;
			}
			RotateTo(angle);
		}
    }
	
	public virtual void DelayRemoval()
	{
		world.Remove(this);
	}

    protected Vector2 Wander(float delta)
    {
        float r = Random.Range(-1f, 1f);	// Wander adjustment {-1f, 1f}
        float wanderAngleAdditive;
        wanderAngle += WANDER_ANGLE_CHANGE * r;	// Affect given to wanderAngle
        // angle is in degrees while Cos and Sin take radians, so the offset direction varies
        // quickly with the angle.
        wanderAngleAdditive = angle + wanderAngle;
        lowForce = velocity;
        lowForce.Normalize();
        // Create the wander offset by using the Sin and Cos function
        lowForce.x += Mathf.Cos(wanderAngleAdditive);
        lowForce.y += Mathf.Sin(wanderAngleAdditive);
        lowForce.Normalize();
        return lowForce;
    }
	
	public override void MoveOffscreen()
	{
		base.MoveOffscreen();
		animSprite.Play(SWIM_ANIM);
	}
	public virtual void InstaCooldown()
	{
		if(pearl != null)
		{
			pearl.color = Color.white;
			pearl.Play("Explode");
			// The callback clears the pearl's colour when the explode clip ends.
			pearl.animationCompleteDelegate = FinishedInstaCooldown;
		}
	}
	public virtual void FinishedInstaCooldown(tk2dAnimatedSprite sprite, int clipId)
	{
		pearl.color = Color.clear;
	}
}
