/*
 * A sea-floor crab predator run as a state machine. It walks in from off screen, settles at its
 * target x, waits, and snaps at the active school when the school's centre comes within 150 units.
 * Update clears acceleration each frame, lets the current state add steering, normalizes it and
 * passes to the base update. Exits from SETTLE, ATTACK and CLAWS_DOWN happen in tk2d
 * animation-complete callbacks, while Wait and Fall decide the rest. CollisionManager feeds fish
 * to CatchFish, which stops taking them after four per snap.
 */
using UnityEngine;

public class Crab : MovingObject {

	/// <summary>
	/// States are consecutive ints from WALK = 0 to HAPPY = 5; STATE_COUNT is 6.
	/// </summary>
	public const int WALK = 0;
	public const int WAIT = WALK + 1;
	public const int ATTACK = WAIT + 1;
	public const int SETTLE = ATTACK + 1;
	public const int CLAWS_DOWN = SETTLE + 1;
	public const int HAPPY = CLAWS_DOWN + 1;
	public const int STATE_COUNT = HAPPY + 1;

	/// <summary>
	/// Only the y part is used: the catching circle sits 25 units above the crab's position.
	/// </summary>
	private static readonly Vector2 relativeCatchingAreaPosition = new Vector2(0, 25);

	private const int CATCHING_AREA_RADIUS = 20;
	private const int TOUCH_AREA_RADIUS = 40;
	private const int MAX_FISH_EAT = 4;
	private const int SPAWN_OFFSET = 100;
	private const int MAX_WAIT_TIME = 15;
	private const int TARGET_PADDING = 10;
	private const int JUMP_HEIGHT = 65;
	private const int ATTACK_RADIUS = 150;
	private const int MAX_ACCELERATION = 600;
	private const int MAX_JUMP_SPEED = 600;
	private const int MAX_JUMP_ACCEL = 10000;
	private const float DECEL_RATE = 0.3f;
	private const float GTFO_SPEED = 350;
	private const int SNAP_LIMIT = 4;

	public Vector2 target = new Vector2();
	public bool starfished;
	public bool hasEaten;

	/// <summary>
	/// This caps velocity in UpdatePosition and is only set by Arrive.
	/// </summary>
	private float speed;
	/// <summary>
	/// This accumulates in both WAIT and ATTACK and is reset only by Deploy, so the 15 second limit
	/// covers the crab's whole stay.
	/// </summary>
	private float timeWaiting;
	private float nextClapTime;
	private int fishCaught;
	private int fishEaten;
	private bool spawnedLeft;
	private bool falling;
	private bool jumped;
	private bool doubleAttack;
	private int snapCount;
	private bool snapAnimating;

	public Circle catchingArea;
	public Circle touchArea;

	private tk2dAnimatedSprite crabAnim;
	private ParticleSystem sparkles;

	public Crab (World refWorld, int layer) : base(refWorld, layer) {
		this.gameObject = (GameObject)GameObject.Instantiate(Resources.Load("Asset-Predator-Crab"));
		this.transform = this.gameObject.transform;
		this.crabAnim = transform.FindChild("CrabAnim").GetComponentInChildren<tk2dAnimatedSprite>();
		this.sparkles = transform.FindChild("Particle System").GetComponent<ParticleSystem>();

		this.gameObject.SetActiveRecursively(false);
		this.catchingArea = new Circle(0, 25, CATCHING_AREA_RADIUS);
		this.touchArea = new Circle(0, 0, TOUCH_AREA_RADIUS);
		this.maxAccel = MAX_ACCELERATION;
		this.state = WALK;
		this.falling = false;
		this.jumped = false;
		this.doubleAttack = false;
		this.fishCaught = 0;
		this.fishEaten = 0;
		this.timeWaiting = 0;
		this.nextClapTime = 0;
	}
		
	/// <summary>
	/// Sets the speed cap in proportion to distance, so the crab slows as it nears the target: 60
	/// units away gives 60 / 0.3 = 200, capped at maxSpeed.
	/// </summary>
	private Vector2 Arrive() {
		float distanceToTarget = Vector2.Distance(target, position);
		this.speed = distanceToTarget / DECEL_RATE;
		if (speed > maxSpeed) {
			speed = maxSpeed;
		}
		return Seek(target);
	}

	/// <summary>
	/// Jump only runs for a double attack that has not landed. Once falling, Jump and Fall both run
	/// each frame, so the downward push adds to the arrive steering.
	/// </summary>
	private void Attack(float delta) {
		timeWaiting += delta;
		if ((!jumped) && (doubleAttack)) {
			Jump();
		}
		if (falling) {
			Fall();
		}
	}
		
	public void CatchFish(Fish fish) {
		// fishCaught and fishEaten count catches in any state, but only in ATTACK is the fish
		// marked EATEN and counted as lost. After four catches since the last ATTACK entry,
		// hasEaten blocks more.
		if ((!hasEaten) && (!starfished)) {
			if (state == ATTACK) {
				StatisticsTracker.FishLostToCrab();
				fish.ChangeState(Fish.EATEN);
			}
			fishCaught++;
			fishEaten++;
			if (fishCaught == MAX_FISH_EAT) {
				hasEaten = true;
			}
		}
	}

	public override void ChangeState(int newState) {
		base.ChangeState(newState);
		// Cleared on every state change; entering ATTACK sets it again when needed.
		this.doubleAttack = false;
		switch(newState) {
		case WALK:
			crabAnim.Play("Walk");
			break;
		case WAIT:
			this.jumped = true;
			this.acceleration.Set (0, 0);
			this.velocity.Set(0, 0);
			break;
		case SETTLE:
			this.crabAnim.Play("Settle");
			this.crabAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.FinishedSettle);
			this.acceleration.Set(0, 0);
			this.velocity.Set(0, 0);
			break;
		case CLAWS_DOWN:
			// A crab that leaves after more than four snaps without eating any fish since Deploy
			// counts as denied.
			if (snapCount > SNAP_LIMIT) {
				if (fishEaten == 0) {
					StatisticsTracker.crabsDenied++;
				}
			}
			target.y = World.SEA_FLOOR;
			// The exit target is across the screen from the spawn side, at x 1200 or -400.
			if (spawnedLeft) {
				target.x = 1200;
			} else {
				target.x = -400;
			}
			this.crabAnim.Play("ClawsDown");
			this.crabAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.FinishedClawsDown);
			break;
		case ATTACK:
			snapCount++;
			this.jumped = false;
			this.fishCaught = 0;
			this.hasEaten = false;
			this.doubleAttack = false;
			this.crabAnim.Stop();
			tfMain.soundManager.PlayCrabSnap();
			// The move is chosen from the school centre relative to the crab, with a 20-unit dead
			// zone on each side. A centre at crab x + 30 gives a sideways snap; one at crab x + 10
			// gives a double attack that jumps toward y 75. A centre exactly 20 away matches no
			// branch and plays no clip.
			float meanX = world.activeSchool.centre.x;
			target.Set(position.x, position.y);
			if (meanX > (position.x + CATCHING_AREA_RADIUS)) {
				if (spawnedLeft) {
					this.crabAnim.Play("AttackLeft");
				} else {
					this.crabAnim.Play("AttackRight");
				}
				this.crabAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(FinishedAttack);
				this.snapAnimating = true;
			} else if (meanX < (position.x - CATCHING_AREA_RADIUS)) {
				if (spawnedLeft) {
					this.crabAnim.Play("AttackRight");
				} else {
					this.crabAnim.Play("AttackLeft");
				}
				this.crabAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(FinishedAttack);
				this.snapAnimating = true;
			} else if ((meanX < (position.x + CATCHING_AREA_RADIUS)) && (meanX > (position.x - CATCHING_AREA_RADIUS))) {
				this.doubleAttack = true;
				target.Set(position.x, 75);
				this.crabAnim.Play("AttackDouble");
				this.crabAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(FinishedDoubleAttack);
				this.snapAnimating = true;
			}
			break;
		}
	}

	public void MakeHappy() {
		ChangeState(HAPPY);
		this.maxSpeed = GTFO_SPEED;
		StatisticsTracker.CrabPsyched();
		// HAPPY reuses Walk toward the same off-screen target as CLAWS_DOWN, at GTFO_SPEED.
		target.y = World.SEA_FLOOR;
		if (spawnedLeft) {
			target.x = 1200;
		} else {
			target.x = -400;
		}
		this.crabAnim.Play("WalkHappy");
		this.sparkles.Play();
	}

	/// <summary>
	/// Resets the per-visit counters, places the crab 100 units past the spawn edge on the sea
	/// floor and starts it in newState. fishCaught and hasEaten are reset only when ATTACK is
	/// entered.
	/// </summary>
	public void Deploy(bool spawnLeft, float crabTargetX, float newSpeed, int newState) {
		this.gameObject.SetActiveRecursively(true);
		this.starfished = false;
		this.velocity.Set (0, 0);
		this.acceleration.Set (0, 0);
		this.snapCount = 0;
		this.fishEaten = 0;
		this.snapAnimating = false;
		if (spawnLeft) {
			position.Set(-SPAWN_OFFSET, World.SEA_FLOOR);
		} else {
			position.Set(World.WIDTH + SPAWN_OFFSET, World.SEA_FLOOR);
		}
		this.timeWaiting = 0;
		// The first clap comes 0 to 2 seconds into waiting.
		this.nextClapTime = Random.Range (0, 2.0f);
		this.spawnedLeft = spawnLeft;
		target.Set(crabTargetX, World.SEA_FLOOR);
		this.maxSpeed = newSpeed;
		this.ChangeState(newState);
		this.sparkles.Stop();
	}
		
	private void Fall() {
		// Landing is detected when y drops below SEA_FLOOR, and a landed double attack returns to
		// WAIT. Above the floor, (0, -2) is added to acceleration, which Update normalizes
		// afterwards.
		if (position.y < World.SEA_FLOOR) {
			jumped = true;
			falling = false;
			acceleration.Set (0, 0);
			velocity.Set(0, 0);
			if (doubleAttack) {
				ChangeState(Crab.WAIT);
			}
		} else {
			MovingObject.temp.Set(0, -2);
			this.acceleration = acceleration + MovingObject.temp;
		}
	}

	private void FinishedAttack(tk2dAnimatedSprite sprite, int clipId) {
		this.crabAnim.animationCompleteDelegate = null;
		this.snapAnimating = false;
		ChangeState(WAIT);
	}

	private void FinishedDoubleAttack(tk2dAnimatedSprite sprite, int clipId) {
		this.crabAnim.animationCompleteDelegate = null;
		this.snapAnimating = false;
		// If the clip ends mid-air, the state stays ATTACK with doubleAttack still set, and Fall
		// switches to WAIT on landing.
		if (position.y < World.SEA_FLOOR) {
			ChangeState(WAIT);
		}
	}

	private void FinishedSettle(tk2dAnimatedSprite sprite, int clipId) {
		this.crabAnim.animationCompleteDelegate = null;
		ChangeState(WAIT);
	}

	private void FinishedClawsDown(tk2dAnimatedSprite sprite, int clipId) {
		this.crabAnim.animationCompleteDelegate = null;
		ChangeState(WALK);
	}

	public void Gtfo() {
		ChangeState(CLAWS_DOWN);
		this.maxSpeed = GTFO_SPEED;
	}
		
	private void Jump() {
		this.acceleration = Arrive();
		// Rises toward the target at y 75 but begins falling once above 65, before reaching it.
		if (position.y > JUMP_HEIGHT) {
			this.falling = true;
		}
	}

	public override void Update(float delta) {
		this.acceleration.Set(0, 0);
		switch (state) {
		case WALK:
			Walk();
			break;
		case WAIT:
			Wait(delta);
			break;
		case ATTACK:
			Attack(delta);
			break;
		case HAPPY:
			Walk();
			break;
		}
		this.acceleration.Normalize();
		base.Update(delta);
	}
		
	protected override void UpdateFacing() {
		// Zero x velocity keeps the last facing. Negative x maps to rotation 0 and RIGHT; positive
		// x maps to 180 and LEFT.
		if (velocity.x != 0) {
			if (velocity.x < 0) {
				RotateTo(0);
				SetFacing (MovingObject.RIGHT);
			} else {
				RotateTo(180);
				SetFacing (MovingObject.LEFT);
			}
		}
	}

	protected override void UpdatePosition(float delta) {
		// Acceleration is clamped to unit length, then scaled by 600. Velocity is capped at speed,
		// so a speed of 200 allows at most 200 units per second.
		if (acceleration.SqrMagnitude() > 1) {
			acceleration.Normalize();
		}
		acceleration *= maxAccel;
		velocity += acceleration * delta;
		if (velocity.magnitude > speed) {
			velocity.Normalize();
			velocity *= speed;
		}
		position += velocity * delta;
		MovingObject.temp3 = position;
		MovingObject.temp3.z = layer;
		this.transform.position = MovingObject.temp3;
		this.catchingArea.x = position.x;
		this.catchingArea.y = position.y + relativeCatchingAreaPosition.y;
		this.touchArea.x = position.x;
		this.touchArea.y = position.y;
		UpdateFacing();
	}

	private void Walk() {
		// Within an open band of 10 units either side of target x the crab settles; otherwise it
		// keeps arriving. HAPPY crabs run this too.
		if (position.x > (target.x - TARGET_PADDING)) {
			if (position.x < (target.x + TARGET_PADDING)) {
				ChangeState(SETTLE);
			} else {
				acceleration += Arrive();
			}
		} else {
			acceleration += Arrive();
		}
	}

	private void Wait(float delta) {
		timeWaiting += delta;
		// Nothing happens while a snap clip is still playing. Leaving wins over attacking once
		// more than 15 seconds or more than four snaps have passed.
		if (!snapAnimating) {
			if ((timeWaiting > MAX_WAIT_TIME) || (snapCount > SNAP_LIMIT)) {
				ChangeState(CLAWS_DOWN);
			} else {
				if (Vector2.Distance(world.activeSchool.centre, position) < ATTACK_RADIUS) {
					ChangeState(ATTACK);
				}
			}
			// The clap only plays if the checks above left the crab in WAIT; the int form of
			// Random.Range(0, 2) yields 0 or 1.
			if (timeWaiting > nextClapTime) {
				this.nextClapTime = timeWaiting + Random.Range(0, 2.0f);
				if (state == WAIT) {
					if (Random.Range(0, 2) == 0) {
						this.crabAnim.Play("WaitLeftClap");
					} else {
						this.crabAnim.Play("WaitRightClap");
					}
				}
			}
		}
	}
}
