/*
 * Speed fish whose dash runs on a cooldown: ChangeState switches between the swim and dash
 * animations, Update counts the time spent out of a dash until the cooldown passes and then
 * re-arms it, and a separate bolt sprite shows while the dash is ready. Animation-complete
 * delegates switch each transition clip back to the current swim clip. Static helpers read and
 * raise the stored upgrade level and its store price.
 */
using UnityEngine;

public class SpeedFish : Fish
{
	public static int DASH_COOLDOWN = 6;

	protected static string BARREL_AWAY = "barrelAway";
	protected static string BARREL_TOWARDS = "barrelTowards";
	protected static string EATEN_ANIM = "eaten";
	/// <summary>
	/// These clip names are static, so every speed fish shares them; ChangeState and Drain rewrite
	/// SWIM_ANIM, and the completion handlers play whatever it holds.
	/// </summary>
	protected static string SWIM_ANIM = "swim";

	protected const int IDLE_MAX_ACCELERATION = 200;
	protected const int IDLE_MAX_SPEED = 80;

	public const string LEVEL_KEY = "SpeedLevel";
	
	// Dash
	private tk2dAnimatedSprite boltAnim;
	private float timeSinceDash;
	private float cooldown;
	public bool dashReady;


	public SpeedFish( World refWorld, int layer ) : base( refWorld, layer)
	{
		timeSinceDash = 4.0f;
		dashReady = true;
		gameObject = Object.Instantiate( Resources.Load("Asset-Fish-SpeedFish")) as GameObject;
		transform = gameObject.transform;

		gameObject.SetActiveRecursively( false );

		maxSpeed = DEFAULT_MAX_SPEED;
		maxAccel = DEFAULT_MAX_ACCELERATION;
		school = null;

		timeAdjust = 0.0f;
		wanderAngle = 0.0f;
		position.Set( -200f, -200 );
		state = IDLE;
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		boltAnim = gameObject.transform.Find("BoltPrefab").GetComponent<tk2dAnimatedSprite>();
		scatterTime = 0.0f;
		numCohesionFish = 0;
		type = SPEED_FISH;

		level = GetLevel();

		cooldown = DASH_COOLDOWN;

		pearl = gameObject.transform.Find("Asset-Item-Pearl").GetComponent<tk2dAnimatedSprite>();
		pearl.color = Color.clear;
	}

	public override int GetLevel()
	{
		return GamePrefs.GetBestInt(LEVEL_KEY);
	}

	public static int GetLevelForStore()
	{
		return GamePrefs.GetBestInt(LEVEL_KEY);
	}

	public static void Upgrade()
	{
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		GamePrefs.SetInt(LEVEL_KEY, level + 1);
	}

	public static void Unlock()
	{
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		
		// Only a locked fish (level 0) becomes level 1; higher levels are left alone.
		if (level == 0)
		{
			GamePrefs.SetInt(LEVEL_KEY, 1);
		}
	}
	
	public static int GetCost()
	{
		int level = GamePrefs.GetBestInt(LEVEL_KEY);
		
		// Gives the price of the next upgrade from the current level; from level 3 on it is 0.
		switch (level)
		{
		case 0:
			return 5000;
		case 1:
			return 8000;
		case 2:
			return 10000;
		default:
			return 0;
		}
	}

	public override void ChangeState( int newState)
	{
		// Leaving a dash starts the cooldown: the timer restarts at 0 and counts only while the
		// fish is neither dashing nor ready, so with DASH_COOLDOWN 6 the bolt recharges after
		// about 6 seconds out of the dash.
		if( state == DASH)
		{
			StatisticsTracker.Dashed();
			timeSinceDash = 0;
			cooldown = DASH_COOLDOWN;

			SWIM_ANIM = "swim";
			animSprite.Play("dashToNormal");

			animSprite.animationCompleteDelegate = DashToNormalFinished;
		}
		else if( newState == DASH)
		{
			tfMain.soundManager.PlayFlashDash();

			timeSinceDash = 0;
			boltAnim.Stop( );
			boltAnim.gameObject.SetActiveRecursively( false );
			dashReady = false;

			// The swim clip becomes the dashing clip, so the barrel-roll and transition handlers
			// keep playing it until the dash ends.
			SWIM_ANIM = "dashing";
			animSprite.Play("normalToDash");
			
			animSprite.animationCompleteDelegate = NormalToDashFinished;
		}
		else if( newState == EATEN)
		{
			boltAnim.Stop();
			boltAnim.gameObject.SetActiveRecursively( false);
		}

		base.ChangeState( newState);
	}

	public void ChargeFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		boltAnim.Play("idle");
		boltAnim.animationCompleteDelegate = null;
	}

	public override void Deploy(float startPositionX, float startPositionY, int newState)
	{
		base.Deploy( startPositionX, startPositionY, newState);
		dashReady = true;
		timeSinceDash = 4.0f;
		boltAnim.gameObject.SetActiveRecursively( true);
		boltAnim.Play("idle");

		pearl.color = Color.clear;
	}

	public override void Drain()
	{
		// Forces the dash to end and starts a full cooldown; ChangeState(IDLE) runs last, after
		// the animation reset.
		dashReady = false;
		timeSinceDash = 0;
		cooldown = DASH_COOLDOWN;

		// Go back to normal.
		SWIM_ANIM = "swim";
		animSprite.Play("dashToNormal");
		
		animSprite.animationCompleteDelegate = DashToNormalFinished;
		boltAnim.Stop();
		boltAnim.gameObject.SetActiveRecursively( false);
		ChangeState( IDLE);
	}

	public void FinishedBoltBarrelRoll(tk2dAnimatedSprite sprite, int clipId)
	{
		// A dash used during the roll leaves dashReady false, so the bolt is hidden.
		if( dashReady )
		{
			boltAnim.Play("idle");
		}
		else
		{
			boltAnim.gameObject.SetActiveRecursively( false);
		}
		boltAnim.animationCompleteDelegate = null;
	}

	public override void FinishedBarrelRoll(tk2dAnimatedSprite sprite, int clipId)
	{
		animSprite.Play(SWIM_ANIM);
		animSprite.animationCompleteDelegate = null;
	}

	public void DashToNormalFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		animSprite.Play(SWIM_ANIM);
		animSprite.animationCompleteDelegate = null;
	}

	public void NormalToDashFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		animSprite.Play(SWIM_ANIM);
		animSprite.animationCompleteDelegate = null;
	}

	public override void Update(float delta)
	{
		base.Update( delta);

		if( state != DASH && !dashReady )
		{
			timeSinceDash += delta;
		}

		// Caught or eaten fish never re-arm; the charging clip hands over to idle through
		// ChargeFinished.
		if( timeSinceDash > cooldown && !dashReady && state != CAUGHT && state != EATEN)
		{
			dashReady = true;	
			boltAnim.gameObject.SetActiveRecursively( true );
			boltAnim.Play( "charging");
			boltAnim.animationCompleteDelegate = ChargeFinished;
		}
	}

	protected override void DoABarrelRoll( float direction )
	{
		FlipVertical();

		// Picks one of the two roll directions at random; the bolt copies the body only while it
		// is visible, which is when the dash is ready.
		if( Random.Range( 0, 2 ) == 0)
		{
			if( dashReady )
			{
				boltAnim.Play(BARREL_AWAY );
			}
			animSprite.Play( BARREL_AWAY );
		}
		else
		{
			if( dashReady )
			{
				boltAnim.Play( BARREL_TOWARDS );
			}
			animSprite.Play( BARREL_TOWARDS );
		}

		if( dashReady )
		{
			boltAnim.animationCompleteDelegate = FinishedBoltBarrelRoll;
		}
		animSprite.animationCompleteDelegate = FinishedBarrelRoll;
	}

	public override void InstaCooldown()
	{
		// Acts only while the fish is cooling down, so a pearl on a ready, dashing or eaten fish
		// changes nothing and is not counted as effective.
		if( state != DASH && !dashReady && state != EATEN)
		{
			base.InstaCooldown();
			StatisticsTracker.pearlEffectiveUse++;
			dashReady = true;	
			boltAnim.gameObject.SetActiveRecursively( true );
			boltAnim.Play( "charging");
			boltAnim.animationCompleteDelegate = ChargeFinished;
		}
	}
}
