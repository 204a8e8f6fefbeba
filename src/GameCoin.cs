/*
 * Moves a coin sprite that sits on a small ring around a point while idle. Once caught, it waits
 * out a delay and then steers toward a target near the top of the world, paying its value into
 * StatisticsTracker.bubbleCoins before it deactivates. The speed that Arrive sets caps velocity in
 * UpdatePosition.
 */
using UnityEngine;


public class GameCoin : MovingObject
{
	public const int IDLE = 0;
	public const int SEEK = 1;
	
	public static readonly int MAX_ACCELERATION = 600;
	public static readonly int DIAMETER = 50;
	
	private const float DECEL_RATE = 0.1f;
	private const int COIN_SPEED = 1000;
	private const int COIN_ACCEL = 10000;
	
	public tk2dAnimatedSprite animSprite;
	
	private Vector2 coinTarget;
	private Vector2 relativePosition = new Vector2();
	
	private int coinValue;
		
	private float speed;
	private float delay;
	private float timeSinceCaught;
	
	public GameCoin(World refWorld, int layer) : base(refWorld, layer)
	{
		gameObject = Object.Instantiate(Resources.Load("Asset-Bubble-Inner")) as GameObject;
		gameObject.SetActiveRecursively(false);
		
		transform=gameObject.transform;
		
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
        animSprite.Play("Coin");
					
		// Deploy overwrites this through SetCoinTarget, so this value only holds until the first
		// deployment.
		coinTarget = new Vector2(180, tfMain.WORLD_HEIGHT - 50);
		
		temp=transform.localScale;
		temp.Set(0.6f, 0.6f);
		transform.localScale=temp;
		
		speed=0.0f;
		delay=0.0f;
		timeSinceCaught=0.0f;
	}
					
	/// <summary>
	/// Sets the speed cap from the remaining distance so the coin slows near the target. A distance
	/// of 50 gives 50 / 0.1 = 500, while 200 gives 2000, which is clamped to maxSpeed (1000 after
	/// Deploy).
	/// </summary>
	protected Vector2 Arrive(Vector2 target)
	{	
		float distance = Vector2.Distance(target, position);
		speed = distance / DECEL_RATE;
		
		if (speed > maxSpeed)
			speed = maxSpeed;
		
			
		return Seek(target);
	}
	
	public void Deploy(float x, float y, int layer, int number, int total)
	{
		this.layer=layer;
		gameObject.SetActiveRecursively(true);
	
		position.Set(x, y);		
		temp3=position;
		temp3.z=layer;
		transform.position=temp3;
		
		SetCoinTarget();
		maxAccel=COIN_ACCEL;
		maxSpeed=COIN_SPEED;
		
		coinValue=10;
		
		SetRelativePosition(number, total);
		
		ChangeState(IDLE);
	}
	
	/// <summary>
	/// Spreads several coins on a ring of radius 7: with total 3 and number 1, 360 / 3 = 120
	/// degrees, about 2.09 radians, gives an offset of roughly (-3.5, 6.06). A lone coin gets no
	/// offset.
	/// </summary>
	private void SetRelativePosition(int number, int total)
	{
		if (total > 1)
		{
			float x=0.0f;
			float y=0.0f;
		
			float radius=7.0f;
		
			float angle=360/total;
			angle*=number;
			float angleInRad=0.017453292f*angle;
		
			if (angleInRad > 360.0f)
			{
				angleInRad-=360.0f;
			}
		
			float offsetX=x+radius*Mathf.Cos(angleInRad);
			float offsetY=y+radius*Mathf.Sin(angleInRad);
		
			relativePosition.Set(offsetX, offsetY);
		}
		else
		{
			relativePosition.Set(0.0f, 0.0f);
		}
	}
	
	private void SetCoinTarget()
	{
		temp=CoinPosition.position;
		float XPos = 400 + temp.x;
		float YPos = tfMain.WORLD_HEIGHT - 50;
		
		coinTarget.y = YPos;
		coinTarget.x = XPos;
	}
				
	public override void Update(float delta)
	{
		// Acceleration is rebuilt from zero each frame, so only the current steering force acts.
		acceleration.Set(0.0f, 0.0f);
		
		if (state == SEEK)
		{
			timeSinceCaught+=delta;
			if (timeSinceCaught > delay)
			{
				acceleration+=Arrive(coinTarget);
				acceleration.Normalize();
				// While within 10 units, Remove runs once per frame and pays one unit per call, so
				// a coin worth 10 needs 11 such frames before it deactivates.
				if (Vector2.Distance(position, coinTarget) < 10.0f)
				{
					Remove();
				}
				UpdatePosition(delta);
			}
		}
		
	}
	
	public void Caught(float delay)
	{
		ChangeState(SEEK);
		this.delay=delay;
		timeSinceCaught=0.0f;
	}
	
	/// <summary>
	/// A coin killed while seeking pays its remaining value at once; an idle coin pays nothing.
	/// </summary>
	public void Kill()
	{
		if (state == SEEK)
		{			
			StatisticsTracker.bubbleCoins+=coinValue;
		}
		
		position.Set(-100, -100);
		temp3=position;
		temp3.z=layer;
		transform.position=temp3;
	
		ChangeState(IDLE);
		gameObject.SetActiveRecursively(false);
		world.Remove(this);
	}
	
	/// <summary>
	/// Ignored while seeking, so callers can carry an idle coin but not pull one off its flight.
	/// </summary>
	public void SetPosition(float x, float y)
	{		
		if (state != SEEK)
		{
			position.x=x + relativePosition.x;
			position.y=y + relativePosition.y;		
			temp3=position;
			temp3.z=layer;
			transform.position=temp3;		
		}
	}
	
	protected override void UpdatePosition(float delta)
	{	
		if (acceleration.SqrMagnitude() > 1.0f)
		{
			acceleration.Normalize();
		}
		acceleration *= maxAccel;
		
		velocity += acceleration * delta;	
		
		if (velocity.magnitude > speed)
		{
			velocity.Normalize();
			velocity *= speed;
		}
		
		position += velocity * delta;	
		temp3=position;
		temp3.z=layer;
		transform.position=temp3;
	}
	
	private void Remove()
	{	
		if (coinValue > 0)
		{
			coinValue--;
			StatisticsTracker.bubbleCoins++;
		}
		else
		{
			gameObject.SetActiveRecursively(false);
			world.Remove(this);
		}
	}
	
}
