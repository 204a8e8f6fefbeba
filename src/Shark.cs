/*
 * Drives a shark through steering forces chosen by its state. Deploy starts it in WARNING as a
 * faint shadow crossing the screen. Past a camera margin it switches to WAITING, then re-enters
 * after a delay with the speed and state queued by Deploy. In attack states it opens its mouth
 * while the active school's centre is in its dinner area and chases that centre harder as fish are
 * lost. A defending puffer pushes it vertically away.
 */
using UnityEngine;
using System;

public class Shark : MovingObject
{
	public const int IDLE = 0;
	
	public const int ATTACK_FISH = 1;
	
	public const int ATTACK_SECTION = 2;
	
	public const int PASSIVE = 3;
	
	public const int WARNING = 4;
	
	public const int WAITING = 5;
	
	public const int AVOID = 6;
	
	// No shark state kills all, so KILLALL is one no shark takes and every shark stays subject to out-of-bounds removal.
	public const int KILLALL = 7;
	
	public const int STATE_COUNT = 6;

	private const int AVOID_WEIGHT = 1;

	public static readonly float GTFO_SPEED = 350f;
	
	public static readonly float HEIGHT = 64f;
	
	public static readonly float WIDTH = 128f;

	public static readonly float DEFAULT_MAX_ACCELERATION = 500f;
	
	public static readonly float SHADOW_HEIGHT = Shark.HEIGHT * 0.7f;
	
	public static readonly float SHADOW_WIDTH = Shark.WIDTH * 0.7f;
	
	public static readonly float VISIBILITY_FACTOR = 0.2f;
	
	public static readonly float MAX_WAIT_TIME = 3.8f;
	
	public static readonly float WAIT_REDUCTION = 0.018f;

	private static readonly float MAX_ELEVATION_DEG = 30f;
	
	/// <summary>
	/// Cosine and sine of 30 degrees, which RestrictElevation uses to limit a direction to that
	/// angle from horizontal.
	/// </summary>
	private static readonly float MAX_ELEVATION_COS = Mathf.Cos(0.017453292f * Shark.MAX_ELEVATION_DEG);
	
	private static readonly float MAX_ELEVATION_SIN = Mathf.Sin(0.017453292f * Shark.MAX_ELEVATION_DEG);
	
	private static readonly float MAX_SPAWN_OFFSet_ANGLE_DEG = 5f;
	
	private static readonly float MAX_SPAWN_OFFSet_ANGLE = 0.017453292f * Shark.MAX_SPAWN_OFFSet_ANGLE_DEG;
	
	private static readonly float SPAWN_RIGHT = 600f;
	
	private static readonly float SPAWN_LEFT = 200f;
	
	private static readonly int CATCHING_AREA_RADIUS = 20;

	private static readonly int DINNER_AREA_RADIUS = 160;

	private static readonly float ATTACK_MAX_CHASE_WEIGHT = 0.4f;

	private static readonly float ATTACK_MIN_CHASE_WEIGHT = 0.02f;

	private static readonly float ATTACK_TRAVEL_WEIGHT = 1f;

	private static readonly int EFFECTIVE_BOUNDARY_PADDING = 25;
	
	public Circle catchingArea;

	public Circle dinnerArea;
		
	public float visibility;
	
	public int fishAteCount;
	
	public bool starfished;
	
	/// <summary>
	/// Static scratch vectors shared by every shark. Each call overwrites them, so a returned value
	/// must be used before the next call writes the same vector.
	/// </summary>
	private static Vector2 force = default(Vector2);

	private static Vector2 offSetVector = default(Vector2);
	
	/// <summary>
	/// Mouth-area offsets at angle 0. UpdateCatchingArea rotates them by the shark's angle every
	/// frame.
	/// </summary>
	private static Vector2 relativeCatchingAreaPosition = new Vector2(45f, -5f);
	
	private static Vector2 relativeDinnerAreaPosition = new Vector2(100f, -5f);
	
	private static Vector2 heading = default(Vector2);

	private tk2dAnimatedSprite sharkBodyAnim;

	private tk2dAnimatedSprite sharkHeadAnim;

	private Color sharkColor = new Color(0f, 0f, 0f, 0f);

	private float nextSpeed;

	private float waitingTime;

	private int nextState;

	private bool mouthOpen;

	private bool mouthInAction;
	
	private bool scared;
	
	public Shark(World refWorld, int layer) : base(refWorld, layer)
	{
		gameObject = UnityEngine.Object.Instantiate(Resources.Load("Asset-Predator-Shark")) as GameObject;
		transform = gameObject.transform;
		foreach (Transform child in gameObject.transform)
		{
			if (child.name == "Asset-Predator-Shark-Body")
			{
				sharkBodyAnim = child.GetComponent<tk2dAnimatedSprite>();
			}
			if (child.name == "Asset-Predator-Shark-Head")
			{
				sharkHeadAnim = child.GetComponent<tk2dAnimatedSprite>();
			}
		}
		gameObject.SetActiveRecursively(false);
		catchingArea = new Circle(relativeCatchingAreaPosition.x, relativeCatchingAreaPosition.y, CATCHING_AREA_RADIUS);
		dinnerArea = new Circle(relativeDinnerAreaPosition.x, relativeDinnerAreaPosition.y, DINNER_AREA_RADIUS);
		maxSpeed = 0f;
		visibility = 0f;
		maxAccel = DEFAULT_MAX_ACCELERATION;
		state = ATTACK_SECTION;
		nextState = ATTACK_SECTION;
		waitingTime = 0f;
		fishAteCount = 0;
		mouthOpen = false;
		mouthInAction = false;
		scared = false;
	}
	
	/// <summary>
	/// A mouth animation starts only when none is running. The completion callbacks clear
	/// mouthInAction and set mouthOpen, so each opening or closing happens once per animation.
	/// </summary>
	private void Attack()
	{
		temp.x = catchingArea.x;
		temp.y = catchingArea.y;
		if (!mouthOpen && !mouthInAction && SchoolInRange())
		{
			mouthInAction = true;
			sharkHeadAnim.Play("MouthOpening");
			sharkHeadAnim.animationCompleteDelegate = FinishedOpen;
		}
		else if (!mouthInAction && mouthOpen && !SchoolInRange())
		{
			mouthInAction = true;
			sharkHeadAnim.Play("MouthClose");
			sharkHeadAnim.animationCompleteDelegate = FinishedClose;
		}
	}
	
	/// <summary>
	/// The weight grows with speed: maxSpeed 350 gives 1 + 7 = 8, and 200 gives 1 + 200/70 ≈ 3.86.
	/// The scare is counted once per deployment, because Deploy clears scared.
	/// </summary>
	private Vector2 AvoidPuffer()
	{
		temp.Set(0f, 0f);
		float pufferWeight = 1f;
		pufferWeight += maxSpeed > 280f ? maxSpeed / 50f : maxSpeed / 70f;
		if (this.world.activeSchool.pufferEnabled && this.world.activeSchool.puffer.sharkDefending)
		{
			if (!scared)
			{
				scared = true;
				StatisticsTracker.SharkScared();
			}
			return this.Avoid(this.world.activeSchool.puffer.position) * pufferWeight;
		}
		return temp;
	}
	
	/// <summary>
	/// Push is vertical only and scaled by 50/dist. A shark 100 units directly above the target
	/// gets y = +0.5. A near-zero y is magnified tenfold, and an upward push from a target above
	/// 360 is turned downward. A distance of zero gives no push.
	/// </summary>
	private Vector2 Avoid(Vector2 avoidTarget)
	{
		temp.Set(0f, 0f);
		float dist = Vector2.Distance(position, avoidTarget);
		if (dist > 0f)
		{
			temp = (position - avoidTarget).normalized * (50f / dist);
			if (temp.y < 0.01f && temp.y > -0.01f)
			{
				temp.y *= 10f;
			}
			if (avoidTarget.y > 360f && temp.y > 0f)
			{
				temp.y = -temp.y;
			}
			temp.x = 0f;
		}
		return temp;
	}
	
	private bool SchoolInRange()
	{
		temp.x = catchingArea.x;
		temp.y = catchingArea.y;
		return CollisionUtils.isColliding(world.activeSchool.centre, dinnerArea);
	}
	
	/// <summary>
	/// Also serves as the end callback of the bite animation, so the mouth stays open after a bite.
	/// </summary>
	public void FinishedOpen(tk2dAnimatedSprite sprite, int clipId)
	{
		mouthInAction = false;
		mouthOpen = true;
		sharkHeadAnim.animationCompleteDelegate = null;
	}

	public void FinishedClose(tk2dAnimatedSprite sprite, int clipId)
	{
		mouthInAction = false;
		mouthOpen = false;
		sharkHeadAnim.animationCompleteDelegate = null;
	}

	/// <summary>
	/// Pushes only vertically near the floor at 0 or the ceiling at 420. Past either edge the push
	/// is ±1, and within 25 units it is distance/25, so y 10 gives 0.4 up.
	/// </summary>
	private Vector2 BoundaryRepulsion()
	{
		force.Set(0f, 0f);
		float ceiling = 420f - this.position.y;
		float floor = this.position.y;
		if (floor <= 0f)
		{
			force.y = 1f;
		}
		else if (floor < (float)EFFECTIVE_BOUNDARY_PADDING)
		{
			force.y = floor / (float)EFFECTIVE_BOUNDARY_PADDING;
		}
		else if (ceiling <= 0f)
		{
			force.y = -1f;
		}
		else if (ceiling < (float)EFFECTIVE_BOUNDARY_PADDING)
		{
			force.y = -ceiling / (float)EFFECTIVE_BOUNDARY_PADDING;
		}
		return force;
	}
	
	/// <summary>
	/// The right branch reduces to (x − 600)/(WIDTH − 600)·0.2, and the left to (200 − x)/200·0.2.
	/// So x 100 gives 0.1, and positions between the two spawn points clamp to 0.
	/// </summary>
	private void CalculateVisibility()
	{
		if (this.position.x > 400f)
		{
			visibility = (World.WIDTH - SPAWN_RIGHT - (World.WIDTH - this.position.x)) / (World.WIDTH - SPAWN_RIGHT) * VISIBILITY_FACTOR;
		}
		else if (this.position.x < 400f)
		{
			visibility = (SPAWN_LEFT - this.position.x) / SPAWN_LEFT * VISIBILITY_FACTOR;
		}
		else
		{
			visibility = 0f;
		}
		if (visibility < 0f)
		{
			visibility = 0f;
		}
		ChangeColor();
		sharkBodyAnim.color = sharkColor;
	}

	/// <summary>
	/// In WARNING the shark is drawn as a black shadow with the visibility as alpha. In every other
	/// state it is opaque white, meaning untinted.
	/// </summary>
	private void ChangeColor()
	{
		if (state == WARNING)
		{
			sharkColor.a = visibility;
			sharkColor.r = 0f;
			sharkColor.g = 0f;
			sharkColor.b = 0f;
		}
		else
		{
			sharkColor.a = 1f;
			sharkColor.r = 1f;
			sharkColor.g = 1f;
			sharkColor.b = 1f;
		}
	}

	/// <summary>
	/// The fish is counted and marked EATEN in either attack state unless the shark is starfished,
	/// even when the bite animation cannot start.
	/// </summary>
	public void CatchFish(Fish fish)
	{
		if ((state == ATTACK_SECTION || state == ATTACK_FISH) && !starfished)
		{
			if (mouthOpen && !mouthInAction)
			{
				mouthInAction = true;
				sharkHeadAnim.Play("MouthBite");
				sharkHeadAnim.animationCompleteDelegate = FinishedOpen;
				tfMain.soundManager.PlaySharkBite();
			}
			fishAteCount ++;
			fish.ChangeState(Fish.EATEN);
			StatisticsTracker.FishLostToShark();
		}
	}
	
	public override void ChangeState(int newState)
	{
		base.ChangeState(newState);
	}
	
	/// <summary>
	/// The weight is 0.02 + 0.38·lost², where lost is the share of 45 fish gone. With 30 fish left,
	/// lost ≈ 0.333 and weight ≈ 0.062. An empty school skips the scaling and gets 0.4.
	/// </summary>
	private Vector2 Chase()
	{
		float fishesLost = 1f - (float)world.activeSchool.fishies.Count / 45f;
		
		float weight = ATTACK_MAX_CHASE_WEIGHT - ATTACK_MIN_CHASE_WEIGHT;
		
		if (world.activeSchool.fishies.Count > 0)
			weight *= fishesLost * fishesLost;
		
		weight += ATTACK_MIN_CHASE_WEIGHT;
		
		temp = Seek(world.activeSchool.centre) * weight;
		return temp;
	}
	
	/// <summary>
	/// Resets the per-run fields. The start height is moved away from a defending puffer and capped
	/// at 360, and the shark starts at half the given speed. Atan2 of the heading gives (1,0) for x
	/// 0 and (−1,0) for x −1.
	/// </summary>
	public void Deploy(bool startOnRight, float newSpeed, int newState, float height)
	{
		gameObject.SetActiveRecursively(true);
		starfished = false;
		height = GetSharkY(height);
		maxSpeed = newSpeed / 2f;
		nextState = newState;
		nextSpeed = newSpeed;
		visibility = 0f;
		waitingTime = 0f;
		mouthOpen = false;
		mouthInAction = false;
		fishAteCount = 0;
		scared = false;
		float x;
		if (startOnRight)
		{
			x = SPAWN_RIGHT;
			heading.x = 0f;
		}
		else
		{
			x = SPAWN_LEFT;
			heading.x = -1f;
		}
		float y = (height < 360f) ? height : 360f;
		heading.y = 0f;
		position.Set(x, y);
		base.ChangeState(WARNING);
		velocity = GenerateDirectionOffSet(heading);
		velocity *= maxSpeed;
		RestrictElevation(velocity);
		ChangeColor();
		sharkBodyAnim.color = sharkColor;
		sharkHeadAnim.color = sharkColor;
		sharkBodyAnim.Play("Shadow");
		sharkHeadAnim.Play("MouthClosed");
	}
	
	private Vector2 GenerateDirectionOffSet(Vector2 initialHeading)
	{
		float headingAngle = 0f;
		headingAngle += Mathf.Atan2(initialHeading.y, initialHeading.x);
		offSetVector.Set(Mathf.Cos(headingAngle), Mathf.Sin(headingAngle));
		return offSetVector;
	}
	
	/// <summary>
	/// Attacking sharks turn PASSIVE and a waiting shark is removed. The speed becomes GTFO_SPEED,
	/// which Warning compares against to remove the shark.
	/// </summary>
	public void Gtfo()
	{
		if (state == ATTACK_FISH || state == ATTACK_SECTION)
		{
			ChangeState(PASSIVE);
		}
		if (state == WAITING)
		{
			this.world.Remove(this);
		}
		maxSpeed = GTFO_SPEED;
	}
	
	/// <summary>
	/// Keeps the sign of each component and the original length. A vector with x exactly 0 comes
	/// out pointing toward −x.
	/// </summary>
	private Vector2 RestrictElevation(Vector2 vector)
	{
		float initialMagnitude = vector.magnitude;
		vector.Normalize();
		if (vector.y > MAX_ELEVATION_SIN || vector.y < -MAX_ELEVATION_SIN)
		{
			if (vector.y > 0f)
			{
				vector.y = MAX_ELEVATION_SIN;
			}
			else
			{
				vector.y = -MAX_ELEVATION_SIN;
			}
			if (vector.x > 0f)
			{
				vector.x = MAX_ELEVATION_COS;
			}
			else
			{
				vector.x = -MAX_ELEVATION_COS;
			}
		}
		vector *= initialMagnitude;
		return vector;
	}
	
	private Vector2 Travel()
	{
		Vector2 forwardForce = force;
		forwardForce = velocity;
		forwardForce.Normalize();
		return forwardForce;
	}
	
	/// <summary>
	/// The state forces are normalized before the boundary push is added and normalized again. This
	/// makes the boundary push count as much as all state forces together, before the 30° clamp.
	/// </summary>
	public override void Update(float delta)
	{
		acceleration.Set(0f, 0f);
		switch (state)
		{
		case WARNING:
			Warning();
			acceleration += Travel();
			break;
		case IDLE:
		case PASSIVE:
			acceleration += Travel();
			break;
		case WAITING:
			Waiting(delta);
			break;
		case ATTACK_FISH:
			Attack();
			acceleration += Travel() * ATTACK_TRAVEL_WEIGHT;
			acceleration += Chase();
			acceleration += AvoidPuffer();
			break;
		case ATTACK_SECTION:
			Attack();
			acceleration += Travel();
			acceleration += AvoidPuffer();
			break;
		default:
			break;
		}
		acceleration.Normalize();
		acceleration += BoundaryRepulsion();
		acceleration.Normalize();
		acceleration = RestrictElevation(acceleration);
		base.Update(delta);
		UpdateCatchingArea();
	}
	
	/// <summary>
	/// Rotates counter-clockwise by angle degrees. For example, (45,−5) at 90° becomes (5,45).
	/// </summary>
	private Vector2 RotatedArea(float angle, Vector2 position)
	{
		temp = position;
		float radians = angle * 0.017453292f;
		float cosine = Mathf.Cos(radians);
		float sine = Mathf.Sin(radians);
		float tempX = temp.x * cosine - temp.y * sine;
		float tempY = temp.x * sine + temp.y * cosine;
		temp.x = tempX;
		temp.y = tempY;
		return temp;
	}
	
	private void UpdateCatchingArea()
	{
		temp = RotatedArea(this.angle, relativeCatchingAreaPosition) + position;
		catchingArea.x = temp.x;
		catchingArea.y = temp.y;
        temp = RotatedArea(this.angle, relativeDinnerAreaPosition) + position;
        dinnerArea.x = temp.x;
        dinnerArea.y = temp.y;
    }
	
	/// <summary>
	/// Waits MAX_WAIT_TIME − WAIT_REDUCTION·nextSpeed seconds, so speed 100 waits 3.8 − 1.8 = 2 s,
	/// and speeds above about 211 leave on the next frame. The shark then heads toward −x if it is
	/// right of World.WIDTH, or toward +x otherwise.
	/// </summary>
	public void Waiting(float delta)
	{
		ChangeColor();
		sharkBodyAnim.color = sharkColor;
		sharkHeadAnim.color = sharkColor;
		this.waitingTime += delta;
		position.y = GetSharkY(position.y);
		if (this.waitingTime > MAX_WAIT_TIME - WAIT_REDUCTION * nextSpeed)
		{
			maxSpeed = nextSpeed;
			base.ChangeState(nextState);
			if (position.x > World.WIDTH)
			{
				heading.x = -1f;
			}
			else
			{
				heading.x = 0f;
			}
			velocity = GenerateDirectionOffSet(heading);
			velocity *= maxSpeed;
			RestrictElevation(velocity);
			waitingTime = 0f;
		}
	}
	
	/// <summary>
	/// Each margin lies beyond a screen edge by the camera offset plus half of (shark width + 60).
	/// Crossing it stops the shark and puts it in WAITING. A shark moving at GTFO_SPEED is also
	/// removed from the world.
	/// </summary>
	public void Warning()
	{
		CalculateVisibility();
		float rightMargin = tfMain.cameraXOffset + World.WIDTH + (Shark.WIDTH + 60f) / 2f;
		float leftMargin = -tfMain.cameraXOffset + (-Shark.WIDTH - 60f) / 2f;
		if (position.x > rightMargin || position.x < leftMargin)
		{
			if (maxSpeed == GTFO_SPEED)
			{
				this.world.Remove(this);
			}
			maxSpeed = 0f;
			velocity *= maxSpeed;
			sharkBodyAnim.Play("Swim");
			base.ChangeState(WAITING);
		}
	}
	
	/// <summary>
	/// A y within 90 of a defending puffer moves 95 up or down at random. A result above 420 takes
	/// the downward move instead, and one below 64 (half the shark width) becomes 30.
	/// </summary>
	private float GetSharkY(float y)
	{
		if (this.world.activeSchool.pufferEnabled && this.world.activeSchool.puffer.sharkDefending)
		{
			PufferFish puffer = this.world.activeSchool.puffer;
			if (y < puffer.position.y + 90f && y > puffer.position.y - 90f)
			{
				float tempY = y + (UnityEngine.Random.Range(0, 2) == 1 ? 95 : -95);
				if (tempY > 420f)
				{
					return y - 95f;
				}
				if (tempY < WIDTH / 2f)
				{
					return 30f;
				}
				return tempY;
			}
		}
		return y;
	}
}
