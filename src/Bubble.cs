/*
 * A pooled bubble that rises empty, with coins, or with a fish. Deploy activates it and aims it
 * straight up. Update seeks that target, or suctionTarget once suction applies, carries its coins
 * along and fades its counter label. Pop handles coins, shows the bubble chain count in colours
 * that depend on the state, and plays the pop animation. FinishedPop hides the sprite, and the
 * bubble is removed from the world only after the label has faded out.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bubble : MovingObject {
	public const int NORMAL = 0;
	public const int COIN = 1;
	public const int FISH = 2;
	public const int POP = 3; // if state is pop it's *going* to pop
	const int MAX_COINS = 4;
	const float DECEL_RATE = 8f;
	
	public static int STATE_COUNT = 4;
	public static readonly int MAX_ACCELERATION = 600;
	public static readonly int DIAMETER = 50;
	/// <summary>
	/// Shared by every bubble, with radius 25, half of DIAMETER.
	/// </summary>
	public static Circle area = new Circle(-100f, -100f, 25);
	const string fishAnim = "Fish";
	const string speedFishAnim = "SpeedFish";
	const string pufferFishAnim = "PufferFish";
	const string piranhaFishAnim = "PiranhaFish";
	const string rainbowFishAnim = "RainbowFish";
	const string suckerFishAnim = "SuckerFish";
	const string mitosisFishAnim = "MitosisFish";
	
	public Vector2 suctionTarget;
	public int fishType;	
	public tk2dAnimatedSprite animSprite;
	public tk2dAnimatedSprite insideSprite;
	public bool popped;
	public bool suctionApplied;
	
	public bool hasCoin;
	
	/// <summary>
	/// Both alphas start at 0. SetBubbleCounter moves the label to the bubble only while alpha is
	/// at or below 0.
	/// </summary>
	Color bubbleColor = new Color(1f,1f,1f,0f); 
	Color bubbleColor2 = new Color(1f,1f,1f,0f); 
	Color numberColor = new Color(1f,1f,1f,1f);
	
	List<GameCoin> coins;
	
	public GameObject bubbleCounter;
	Transform bubbleCounterTransform;
	tk2dTextMesh bubbleCounterText;
	
	public GameObject insideObject;
	
	Vector2 target;
	Transform insideTransform;
	
	/// <summary>
	/// Set when a fish pops a coin bubble. It stops UpdatePosition from moving the inner sprite.
	/// </summary>
	bool updateCoin;
	
	int number;
	
	public Bubble(World refWorld, int layer): base(refWorld, layer) {
		gameObject = Object.Instantiate(Resources.Load("Asset-Bubble-Outer")) as GameObject; // load the prefab into memory and create a reference.
		gameObject.SetActiveRecursively(false);
		transform = gameObject.transform;
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		
		insideObject = Object.Instantiate(Resources.Load("Asset-Bubble-Inner")) as GameObject; // load into memory and create a reference.
		insideTransform = insideObject.transform;
		insideSprite = insideTransform.GetComponent<tk2dAnimatedSprite>();
		insideObject.SetActiveRecursively(false);
		
		bubbleCounter = Object.Instantiate(Resources.Load("Asset-Prompt-Text")) as GameObject;
		bubbleCounterTransform = bubbleCounter.transform; 
		bubbleCounterText = bubbleCounter.GetComponentInChildren<tk2dTextMesh>();
		bubbleCounter.SetActiveRecursively(false);
		
		coins = new List<GameCoin>(MAX_COINS);
		
		target = new Vector2(0f,0f);
		
		// The starting pair matches the coin pop colours.
		bubbleColor.r = 0.9647059f;
		bubbleColor.g = 0.8f;
		bubbleColor.b = 0.40784314f;
		
		bubbleColor2.r = 0.9137255f;
		bubbleColor2.g = 0.5764706f;
		bubbleColor2.b = 0.20392157f;
		
		popped = false;
		suctionApplied = false;
		updateCoin = false;
		hasCoin = false;
	}
	
	public override void ChangeState(int newState) {
		base.ChangeState(newState);
		switch(state) {
			case NORMAL:
				animSprite.Play("bubbleGlow");
				insideObject.SetActiveRecursively(false);
				break;
			case COIN:
				insideObject.SetActiveRecursively(false);
				animSprite.Play("bubbleGlow");
				break;
			case FISH:
				animSprite.Play("bubbleGlow");
				insideObject.SetActiveRecursively(true);
				// fishType must be set before this runs; the overload taking fishType sets it
				// before calling Deploy.
				insideSprite.Play(GetFishAnim(fishType));
				break;
		}
	}
	
	public void Deploy(int newState, float newSpeed, int x, int y) {
		gameObject.SetActiveRecursively(true);
		maxSpeed = newSpeed;
		ChangeState(newState);
		position.Set(x, y);
		target.x = x;
		// Aims straight up from the spawn x to the top of the world.
		target.y = World.HEIGHT;
		maxAccel = MAX_ACCELERATION;
		popped = false;
		suctionApplied = false;
		
		// Only coin bubbles get hasCoin, so the coin overload builds coins for them alone.
		hasCoin = newState == COIN;
		updateCoin = false;
		
		base.ChangeState (newState);
	}
	
	void GetCoins(int total) {
		
		int theLayer = layer + 1;
		// Coins stack one layer above each other starting at layer + 1, with index 1 to total.
		// Null returns are skipped, so the list can hold fewer than total.
		int index = 1;
		for( int i = 0; i < total; i ++ ) {
			GameCoin coin = world.DeployCoin(position.x, position.y, theLayer, index, total);
			if( coin != null ) {
				coins.Add(coin);
			}
			theLayer ++;
			index ++;
		}
	}
	
	public void Deploy(int newState, float newSpeed, int x, int y, int fishType) {
		this.fishType = fishType;
		Deploy(newState, newSpeed, x, y);
	}
	
	public void Deploy(int newState, int coinCount, float newSpeed, int x, int y) {
		Deploy(newState, newSpeed, x, y);
		if( hasCoin ) {
			// Double cash turns a count of 3 into 6.
			coinCount *= IAPManager.doubleCashEnabled ? 2 : 1;
			GetCoins(coinCount);
		}
	}
	
	public void Pop(bool byFish) {
		// popped blocks repeat pops until the next Deploy.
		if( !popped )
		{
			if( state == FISH ) { 
				if( byFish ) {
					tfMain.soundManager.PlayWetDash();
				}
				insideObject.SetActiveRecursively(false);
				bubbleColor.r = 0.91764706f;
				bubbleColor.g = 0.78039217f;
				bubbleColor.b = 0.20392157f;
				bubbleColor2.r = 0.043137256f;
				bubbleColor2.g = 0.7372549f;
				bubbleColor2.b = 0.5137255f;
			}
			else if( state == COIN ) { 
				updateCoin = byFish;
				CoinPop(byFish);
				bubbleColor.r = 0.9647059f;
				bubbleColor.g = 0.8f;
				bubbleColor.b = 0.40784314f;
				bubbleColor2.r = 0.9137255f;
				bubbleColor2.g = 0.5764706f;
				bubbleColor2.b = 0.20392157f;
			}
			else {
				insideObject.SetActiveRecursively(false);
				bubbleColor.r = 0.44705883f;
				bubbleColor.g = 0.88235295f;
				bubbleColor.b = 0.77254903f;
				bubbleColor2.r = 0.40392157f;
				bubbleColor2.g = 0.21960784f;
				bubbleColor2.b = 0.9254902f;
			}
			// Shows the current chain count in the colour pair chosen above for this state.
			SetBubbleCounter(StatisticsTracker.bubbleChain, position);
			popped = true;
			animSprite.Play ("bubblePop");
			animSprite.animationCompleteDelegate = FinishedPop;
			ChangeState(POP);
			if( suctionApplied ) {
				// statistics, bubbles consumed
				StatisticsTracker.BubbleConsumed();
			}
			
			tfMain.soundManager.PlayBubblePop();
		}
	}
	
	void CoinPop(bool byFish) {
		if( !byFish ) {
			// A pop not caused by a fish kills the coins. A fish pop catches them with delays of
			// 0, 0.1, 0.2 seconds and so on.
			for( int i = 0; i < coins.Count; i ++ ) {
				coins[i].Kill();
			}
		}
		else {
			float delayStep = 0f;
			for( int i = 0; i < coins.Count; i ++ ) {
				coins[i].Caught(delayStep);
				delayStep += 0.1f;
			}
		}
	}
		
	void UpdateBubbleCounter(float delta) {
		if( bubbleCounter.active ) {
			
			// Starting from alphas 2 and 1.5 at 1.7 per second, color2 falls below 0 after about
			// 0.88 s and color after about 1.18 s. The label rises 10 units per second meanwhile.
			bubbleColor2.a -= delta*1.7f;
			bubbleColor.a  -= delta*1.7f;
			
			bubbleCounterText.color = bubbleColor;
			bubbleCounterText.color2 = bubbleColor2;
			bubbleCounterText.Commit();
			temp = bubbleCounterTransform.position;
			temp.y += delta * 10f;
			bubbleCounterTransform.position = new Vector3(temp.x, temp.y, 0f);
			
			if( bubbleColor2.a < 0 && bubbleColor.a < 0) {
				bubbleCounter.SetActiveRecursively(false);
				// The bubble stays in the world until both alphas drop below 0.
				world.Remove (this);
			}
		}
	}
	
	public void ClearCoins() {
		coins.Clear();
	}
	
	void SetBubbleCounter(int bubbleCount, Vector3 position) {
		// Pops that happen while the label is still visible keep it where it is and only reset its
		// alphas and text.
		if( bubbleColor2.a <= 0f ) {
			position.z = -19f;
			bubbleCounterTransform.position = position;
		}
		
		if( !bubbleCounter.active ) {
			bubbleCounter.SetActiveRecursively(true);
		}
		bubbleColor.a = 2f;
		bubbleColor2.a = 1.5f;
		bubbleCounterText.text = "" + bubbleCount;
		bubbleCounterText.Commit();		
	}
	
	public void FinishedPop(tk2dAnimatedSprite sprite, int clipId) {
		animSprite.animationCompleteDelegate = null;
		gameObject.SetActiveRecursively(false);
	}
	
	public override void Update (float delta)
	{
		acceleration.Set(0F,0F);
		switch(state) {
			case NORMAL:
			case COIN:
			case FISH:
			case POP:
				if( suctionApplied ) {
					target.x = position.x;
					acceleration += Seek(suctionTarget);
				}
				else {
					acceleration += Seek(target);
				}
				break;
		}
		
		acceleration.Normalize();
		UpdateCoinPosition(delta);
		UpdateBubbleCounter(delta);
		base.Update(delta);
	}
	
	protected override void UpdatePosition(float delta)
	{
		float movementSpeed = maxSpeed;
		
		if( suctionApplied ) {
			// Suction lets the bubble go 50 faster.
			movementSpeed += 50f;
		}
		
		if(acceleration.SqrMagnitude() > 1) {
			acceleration.Normalize();
		}
		acceleration *= maxAccel;
		
		velocity += (acceleration * delta);
		
		if(velocity.magnitude > movementSpeed) {
			velocity.Normalize();
			velocity *= movementSpeed;
		}
		position += (velocity * delta);
		
		temp3 = position;
		temp3.z = layer;
		transform.position = temp3;
		
		// The inner sprite follows one layer in front unless a fish caught the coins.
		if( !updateCoin )
		{
			temp3 = position;
			temp3.z = layer+1;
			insideTransform.position = temp3; 
		}
	}
	
	void UpdateCoinPosition(float delta) {
		if( hasCoin )
		{
			for( int i = 0; i < coins.Count; i ++ ) {
				coins[i].SetPosition(position.x, position.y);
			}
		}
	}
	
	string GetFishAnim(int fish) {
		// Unmatched fish types fall back to the plain fish animation.
		switch(fish) {
		case Fish.SPEED_FISH:
			return speedFishAnim;
		case Fish.SUCTION_FISH:
			return suckerFishAnim;
		case Fish.MITOSIS_FISH:
			return mitosisFishAnim;
		case Fish.RAINBOW_FISH:
			return rainbowFishAnim;
		case Fish.PUFFER_FISH:
			return pufferFishAnim;
		case Fish.PIRANHA_FISH:
			return piranhaFishAnim;
		default:
			return fishAnim;
		}
	}
}
