/*
 * A fishing boat run as a state machine. It travels to a waypoint on the surface, takes a net from
 * the world, drops it, waits, raises it and drags it off-screen. Gtfo hurries any stage away, and
 * a destroyed net sends the boat off at once. Each state adds a steering acceleration that Update
 * normalizes. UpdatePosition scales it by maxAccel, caps velocity at speed, then sets y and angle
 * from the middle wave so the boat rides it.
 */
using UnityEngine;

public class Boat : MovingObject {
	public const int NET_DEPTH = 70;
	protected const int SPAWN_OFFSET = 100;
	protected const int TARGET_PADDING = 10;
	const int SPRITE_VARIANT_COUNT = 3;
	protected const int MAX_ACCELERATION = 600;
	/// <summary>
	/// Arrive sets speed to distance / 1.1, so a boat 110 units from its target gets 100, capped at
	/// maxSpeed.
	/// </summary>
	const float DECEL_RATE = 1.1f;
	const float GTFO_SPEED = 350f;
	const float WAVE_RIDE_HEIGHT = 425f;
	public const int IDLE = 0;
	public const int TO_WAYPOINT = 1;
	public const int DROPPING_NET = 2;
	public const int WAITING = 3;
	public const int RAISING_NET = 4;
	public const int DRAGGING_NET = 5;
	public const int NET_DESTROYED = 6;
	// No boat sinks, so SINKING is a state no boat takes and every boat stays subject to out-of-bounds removal.
	public const int SINKING = 7;
	public const float SPEED = 200f;
	public const int WIDTH = 180;
	public const int HEIGHT = 50;
	
	protected float speed;
	protected float timeWaiting;
	protected float maxWaitTime;
	protected bool spawnedLeft;
	bool playedWarning;
	
	public Net net;
	
	protected tk2dAnimatedSprite boatAnim;
	protected Vector2 target = new Vector2();
	
	public Boat(World refWorld, int layer) : base(refWorld, layer) {
		gameObject = Object.Instantiate(Resources.Load("Asset-Predator-Boat")) as GameObject; // load into memory and create a reference
		transform = gameObject.transform;
		boatAnim = gameObject.GetComponent<tk2dAnimatedSprite>();
		gameObject.SetActiveRecursively(false);
		
		maxAccel = MAX_ACCELERATION;
		speed = 0f;
		state = IDLE;
		
		playedWarning = false;
	}
	
	// move towards the waypoint and slow down as we get there
	protected Vector2 Arrive() {
		float distance = Vector2.Distance(target, position);
		speed = distance / DECEL_RATE;
		if( speed > maxSpeed) {
			speed = maxSpeed;
		}
		return Seek(target);
	}
	
	public virtual void Deploy(bool spawnLeft, float boatTargetX, float newSpeed) {
		// these values are in worldspace
		gameObject.SetActiveRecursively(true);
		timeWaiting = 0f;
		velocity.Set(0F,0F);
		acceleration.Set(0F,0F);
		// A boat deployed at speed 100 waits 2 seconds with its net down, so faster boats wait
		// less.
		maxWaitTime = 200f / newSpeed;
		playedWarning = false;
		
		if( spawnLeft ) {
			// Left spawns are offset by the camera's x offset, while right spawns start at a fixed
			// x of 900.
			position.Set(-SPAWN_OFFSET - tfMain.cameraXOffset, World.SEA_HEIGHT);
		}
		else {
			position.Set(900, World.SEA_HEIGHT);
		}
		int spriteVariant = Random.Range(0, SPRITE_VARIANT_COUNT);
		switch( spriteVariant ) {
			case 0:
				boatAnim.Play("boatIdle1");
				break;
			case 1:
				boatAnim.Play("boatIdle2");
				break;
			case 2:
				boatAnim.Play("boatIdle3");
				break;
		}
		spawnedLeft = spawnLeft;
		target.Set(boatTargetX, World.SEA_HEIGHT);
		maxSpeed = newSpeed;
	}
	
	void DroppingNet() {
		if( net.state != Net.DESTROYED ) {
			// Opens the net once its y is under 70 and the flags allow it. After hasDropped the
			// boat switches to waiting. Destroyed nets are handled in Update.
			if( net.position.y < 70 && net.isFinishedOpen && !net.hasDropped  ) {
				net.Open();
			}
			else if( net.hasDropped ) {
				ChangeState(WAITING);
			}
		}
	}
	
	public virtual void Gtfo() {
		// A boat still travelling only retargets off-screen: 1200 for left spawns, -400 for right
		// spawns. A lowered net is raised at the escape speed, and a dragged net is dragged at
		// that speed. Every state ends with maxSpeed set to 350.
		switch(state) {
			case TO_WAYPOINT:
				if(spawnedLeft) {
					target.x = 1200f;
				}
				else {
					target.x = -400f;
				}
				break;
			case DROPPING_NET:
			case WAITING:
				net.RaiseNet(position);
				net.speed = GTFO_SPEED;
				state = RAISING_NET;
				net.gtfo = true;
				break;
			case RAISING_NET:
				net.gtfo = true;
				net.speed = GTFO_SPEED;
				break;
			case DRAGGING_NET:
				net.DragNet(target, GTFO_SPEED);
				net.velocity.x = velocity.x; 
				break;
		}
		maxSpeed = GTFO_SPEED;
	}
	
	void RaisingNet() {
		// Once the net rises above the boat's drop point, the boat heads for its exit side and
		// drags the net along.
		float netLimit = position.y + Net.relativeDropPosition.y;
		if( net.position.y > netLimit ) {
			target.y = netLimit;
			if(spawnedLeft) {
				target.x = 1200f;
			}
			else {
				target.x = -400f;
			}
			speed = maxSpeed;
			ChangeState(DRAGGING_NET);
			net.DragNet(target, maxSpeed);
		}
	}
	
	public void DropNet() {
		net = world.DeployNet();
		if( net != null ) {
			ChangeState(DROPPING_NET);
			net.DropNet(position + Net.relativeDropPosition, maxSpeed);
		}
		else { // if the net can't be built out then time to gtfo
			Gtfo();
		}
		
		// Runs after both branches, so the boat halts where it reached the waypoint.
		velocity.Set(0f,0f);
		acceleration.Set(0f,0f);
	}
	
	protected virtual void ToWayPoint() {
		// Drops the net only when x is within 10 of the target. For a target of 400 that means
		// between 390 and 410; otherwise the boat keeps arriving.
		if( position.x > target.x - TARGET_PADDING ) {
			if( position.x < target.x + TARGET_PADDING ) {
				DropNet();
			}
			else {
				acceleration += Arrive();
			}
		}
		else {
			acceleration += Arrive();
		}
	}
	
	// raising the net. wait, net's destroyed? then get out of here
	private void Leave() {
		net = null;
		if(spawnedLeft) {
			target.x = 1200f;
		}
		else {
			target.x = -400f;
		}
		speed = maxSpeed;
		ChangeState(NET_DESTROYED);
	}
	
	public override void Update (float delta)
	{
		// Checked before the state switch so a destroyed net turns the boat away that frame. Leave
		// clears net, so this runs once per net.
		if( (net != null) && (state != NET_DESTROYED) && net.isDestroyed ) {
			Leave();
		}
		acceleration.Set(0f,0f);
		switch(state) {
			case IDLE:
			case DRAGGING_NET:
			case NET_DESTROYED:
			default:
				acceleration += Arrive();
				break;
			case TO_WAYPOINT:
				ToWayPoint();
				break;
			case DROPPING_NET:
				DroppingNet();
				break;
			case WAITING:
				Waiting(delta);
				break;
			case RAISING_NET:
				RaisingNet();
				break;
		}
		
		acceleration.Normalize();
		
		base.Update(delta);
	}
	
	protected override void UpdatePosition(float delta) {
		
		if(acceleration.SqrMagnitude() > 1) {
			acceleration.Normalize();
		}
		acceleration *= maxAccel;
		
		velocity += (acceleration * delta);
		
		// Capped by speed, not maxSpeed. Speed comes from Arrive, or is set to maxSpeed when
		// leaving or dragging.
		if(velocity.magnitude > speed) {
			velocity.Normalize();
			velocity *= speed;
		}
		position += (velocity * delta);
		
		UpdateWaveMovement();
		
		temp3 = position;
		temp3.z = layer;
		transform.position = temp3;
		
		RotateTo (angle);
		
		base.UpdateFacing();
	}
	
	private void UpdateWaveMovement() {
		float amplitude = WavesBehavior.WAVE_AMPLITUDE;
		// y = amplitude · sin((x − middleWavePosition) / MIDDLE_WAVE_ANGULAR_FREQUENCY) + 425. The
		// angle uses the matching cosine in degrees and is turned by 180 for right spawns.
		float offset = position.x - Wave.middleWavePosition;
		float angularFrequency = WavesBehavior.MIDDLE_WAVE_ANGULAR_FREQUENCY;
		position.y = amplitude * Mathf.Sin(offset / angularFrequency) + WAVE_RIDE_HEIGHT;
		angle = WavesBehavior.WAVE_DERIVATIVE_AMPLITUDE * Mathf.Cos( offset / angularFrequency) * Mathf.Rad2Deg;
		if( !spawnedLeft ) {
			angle -= 180f;
		}
	}
	
	protected virtual void Waiting(float delta) {
		timeWaiting += delta;
		// Rings the bell half a second before the wait ends. It rings once per deployment because
		// Deploy resets playedWarning.
		if( timeWaiting > maxWaitTime - 0.5f && !playedWarning ) {
			playedWarning = true;
			tfMain.soundManager.PlayBellRing();
		}
		if( timeWaiting > maxWaitTime ) {
			net.RaiseRope ();
			net.RaiseNet(position);
			ChangeState(RAISING_NET);
		}
	}
	
}
