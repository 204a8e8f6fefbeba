/*
 * Moves one starfish of the shield through a small state machine. While IDLE it circles the target
 * school's centre at its own phase; the three attack states chase a shark, crab or net; GTFO flies
 * off to the left. The shield creates, deploys and removes starfish, and Attack and Gtfo switch
 * the state and speed limits. Update picks a steering vector for the current state, and
 * UpdatePosition integrates it. While idle the speed cap is the arriveSpeed set by Arrive, not
 * maxSpeed, and the tuning weights come from StarfishControl's static fields.
 */
using UnityEngine;

public class Starfish : MovingObject
{	
	public const int MAX_ACCELERATION = 2000;
	public const int MAX_SPEED = 300;
	public const int ATTACK_ACCELERATION = 4000;
	public const int ATTACK_SPEED = 400;
	public const int GTFO_ACCELERATION = 6000;
	public const int GTFO_SPEED = 1000;
	
	public const int IDLE = 10;
	public const int ATTACK_SHARK = 11;
	public const int ATTACK_CRAB = 12;
	public const int ATTACK_NET = 13;
	public const int GTFO = 14;
	
	private const int SPAWN_PADDING = 50;
	private const int WANDER_ANGLE_CHANGE = 10;

	public tk2dSprite sprite;

	private float wanderAngle;

	private StarfishShield shield;
	private Vector2 target;
	private Vector2 gtfoTarget;
	
	private Shark targetShark;
	private Crab targetCrab;
	private Net targetNet;

	private float phase;
	
	public Starfish (World refWorld, int layer, StarfishShield shield) : base (refWorld, layer)
	{
		this.shield = shield;
		gameObject = Object.Instantiate (Resources.Load ("Asset-Item-Starfish")) as GameObject;
		gameObject.SetActiveRecursively (false);
		transform = gameObject.transform;
		
		sprite = gameObject.GetComponent<tk2dSprite> ();
		target = new Vector2 (0, 0);
		
		maxAccel = MAX_ACCELERATION;
		maxSpeed = MAX_SPEED;
		wanderAngle = 0;
		arriveSpeed = 0;
	}
		
	/// <summary>
	/// Resets motion, limits and state so a starfish coming back from the shield's disabled list
	/// starts fresh; offsetDegrees sets its place on the circle.
	/// </summary>
	public void Deploy (Vector2 position, float offsetDegrees)
	{
		gameObject.SetActiveRecursively (true);
		
		this.position = position;
		velocity.Set (0, 0);
		acceleration.Set (0, 0);
		
		target.x = 400;
		target.y = -1000;
		maxSpeed = MAX_SPEED;
		maxAccel = MAX_ACCELERATION;

		wanderAngle = 0;

		state = IDLE;
		
		angle = Random.Range (0, 359);
		// A starting angle above 180 spins clockwise and the rest spin the other way, so each
		// deploy gets a random spin direction.
		clockwise = angle > 180 ? true : false;
		// Restores the white tint, which a net attack overwrites with the net's colour.
		sprite.color = color;
		CalculateN (offsetDegrees);
	}
	
	// call this every time the number of starfish changes & not in update
	public void CalculateN (float offsetDegrees)
	{
		// phase is the starfish's place on the circle, in radians; the shield spaces the phases
		// evenly, e.g. 9 starfish 40 degrees apart.
		phase = Mathf.Deg2Rad * offsetDegrees;
	}
	
	Color color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	public override void Update (float delta)
	{
		acceleration.Set (0, 0);
		switch (state) {
			case IDLE:
				acceleration += CircleUp (delta);
				break;
			case ATTACK_SHARK:
				acceleration += Seek (targetShark.position);
				break;
			case ATTACK_CRAB:
				acceleration += Seek (targetCrab.position);
				break;
			case ATTACK_NET:
				acceleration += Seek (targetNet.position);
				// Copying the net's colour every frame lets RemoveOutOfBounds drop the starfish
				// once that colour's alpha falls below zero.
				sprite.color = targetNet.color;
				break;
			case GTFO:
				acceleration += Seek (gtfoTarget);
				break;
		}
		acceleration.Normalize ();
		
		UpdatePosition (delta);
		
		// removes the individual starfish when it goes out of bounds
		if (state != IDLE) {
			RemoveOutOfBounds ();
		}
	}
	
	public void Gtfo ()
	{
		state = GTFO;
		maxSpeed = GTFO_SPEED;
		maxAccel = GTFO_ACCELERATION;
		gtfoTarget = position;
		gtfoTarget.x = -800;
	}
	
	public void Attack (Shark shark)
	{
		state = ATTACK_SHARK;
		targetShark = shark;
		maxSpeed = ATTACK_SPEED;
		maxAccel = ATTACK_ACCELERATION;
	}
	
	public void Attack (Crab crab)
	{
		state = ATTACK_CRAB;
		targetCrab = crab;
		maxSpeed = ATTACK_SPEED;
		maxAccel = ATTACK_ACCELERATION;
		
	}
	
	private float arriveSpeed;
	
	/// <summary>
	/// Beyond 5% past the radius the cap is the fixed MAX_SPEED of 300; nearer in it shrinks with
	/// distance. For example, with r = 40 and decelRate1 = 1, a distance of 30 gives arriveSpeed
	/// 30, unless maxSpeed is lower.
	/// </summary>
	protected Vector2 Arrive (Vector2 arriveTarget, float r)
	{
		float distance = Vector2.Distance (arriveTarget, position);
		if (distance > r * 1.05f)
		{
			arriveSpeed = MAX_SPEED;
			return Seek (arriveTarget);
		} 

		arriveSpeed = distance / StarfishControl.decelRate1;
		if (arriveSpeed > maxSpeed)
		{
			arriveSpeed = maxSpeed;
		}
		return Seek (arriveTarget);
	}
	
	/// <summary>
	/// The circle grows with the school. With 10 fish and the default weights, r = 40, the phase
	/// advances 16 degrees a second, and maxSpeed becomes 160.
	/// </summary>
	private Vector2 CircleUp (float delta)
	{
		float tX = shield.target.x;
		float tY = shield.target.y;
		
		float r = (world.activeSchool.fishies.Count) * (StarfishControl.radiusWeight1);
		float angleWeight = r * (StarfishControl.deltaAngleWeight1);

		maxSpeed = r * (StarfishControl.maxSpeedWeight1);
		phase += Mathf.Deg2Rad * (angleWeight * delta);
		if (phase > 2 * Mathf.PI)
		{
			phase -= 2 * Mathf.PI;
		}

		float circleX = tX + r * Mathf.Cos (phase);
		float circleY = tY + r * Mathf.Sin (phase);
		// temp is a static shared by every MovingObject, so it must be used right away, before
		// anything else sets it.
		MovingObject.temp.Set (circleX, circleY);
		return Arrive (temp, r);
	}
	
	// net support
	public void Attack (Net net)
	{
		state = ATTACK_NET;
		targetNet = net;
		maxSpeed = ATTACK_SPEED;
		maxAccel = ATTACK_ACCELERATION;
	}
	
	bool clockwise;
	protected override void UpdatePosition (float delta)
	{
		// restricts acceleration to 1
		if (acceleration.sqrMagnitude > 1.0f) {
			acceleration.Normalize ();
		}
		// applies acceleration
		acceleration *= maxAccel;
		velocity += acceleration * delta;
		
		// While idle the cap is arriveSpeed, so starfish slow down near their circle point; every
		// other state uses maxSpeed.
		float maxspeedTemp = state == IDLE ? arriveSpeed : maxSpeed;
		// limits velocity
		if (velocity.magnitude > maxspeedTemp) {
			velocity.Normalize ();
			velocity *= maxspeedTemp;
		}
		position += velocity * delta;
		temp3 = position;
		temp3.z = layer;
		transform.position = temp3;
		angle += clockwise ? -delta * 200 : delta * 200; // spind em
		
		RotateTo (angle);
	}
	
	/// <summary>
	/// Adds to the normalized velocity a unit vector at angle plus an accumulated random offset,
	/// which changes by up to 10 per call, and returns the normalized sum.
	/// </summary>
	protected Vector2 Wander (float delta)
	{
		float angleChange = Random.Range (-1f, 1f);
		wanderAngle += WANDER_ANGLE_CHANGE * angleChange;
		
		float nextAngle = angle + wanderAngle;
		temp = velocity;
		temp.Normalize ();
		temp.x += Mathf.Cos (nextAngle);
		temp.y += Mathf.Sin (nextAngle);
		temp.Normalize ();
		return temp;
	}
	
	void RemoveOutOfBounds ()
	{
		// A starfish is removed past 850 plus the camera offset on the right or -50 minus it on
		// the left. One chasing a net is also removed once its copied alpha drops below zero.
		bool shouldRemove = position.x > 850.0f + tfMain.cameraXOffset || position.x < -50 - tfMain.cameraXOffset;
		if (!shouldRemove) {
			shouldRemove = state == ATTACK_NET && sprite.color.a < 0;
		}
		if (shouldRemove) {
			state = IDLE;
			shield.Remove (this);
		}
	}
}
