/*
 * Drives a predator net through a state machine held in the int state. DropNet lowers it, Open
 * spreads it until it reaches the floor, RaiseNet hauls it up until it closes, DragNet pulls it to
 * a point, and Destroy makes it sink, fade and leave the world. Each frame Update builds an
 * acceleration by state, mostly from Arrive, and the overridden UpdatePosition moves the net at a
 * speed that Arrive sets and caught fish lower. UpdateRope then tunes the wave values for the
 * state and commits them to the NetRope component, which draws the line. Animation-complete
 * callbacks set the isFinishedOpen and raiseAnimating flags that Destroyed reads.
 */
using System;
using UnityEngine;

public class Net : MovingObject
{
	
	
	private const float NET_DEPTH = -1.2f;

	
	
	private const float DECEL_RATE = 1.1f;

	
	
	private const float MAX_ACCELERATION = 600f;

	
	
	/// <summary>
	/// Offset from position to the centre of the catching circle; Update applies it again each
	/// frame.
	/// </summary>
	private static readonly Vector2 relativeCatchingAreaPosition = new Vector2(0f, -10f);

	
	
	/// <summary>
	/// DropRope subtracts this, which puts the rope root 40 units above the drop point.
	/// </summary>
	public static readonly Vector2 relativeDropPosition = new Vector2(0f, -40f);

	
	
	private const int MAX_CATCHING_AREA_RADIUS = 30;

	
	
	private const int MIN_CATCHING_AREA_RADIUS = 20;

	
	
	public const int IDLE = 0;

	
	
	public const int DROPPING = 1;

	
	
	public const int OPEN = 2;

	
	
	public const int WAITING = 3;

	
	
	public const int RAISING = 4;

	
	
	public const int CLOSING = 5;

	
	
	public const int DRAGGING = 6;

	
	
	public const int DESTROYED = 7;
	
	// No net burns, so BURNED is a state no net takes.
	public const int BURNED = 8;

	
	
	private Vector2 target = new Vector2(0f, 0f);

	public Color color = new Color(1f, 1f, 1f, 1f);

	private Vector2 destroyedAnchor = new Vector2(0f, 0f);

	private Vector2 phaleRoot = new Vector2(0f, 0f);

	public bool starfished = false;

	public Circle catchingArea;

	public Circle collisionArea;

	public float speed;

	public bool gtfo = false;

	public bool isFinishedOpen = false;

	public bool hasDropped = false;

	public School school;

	public tk2dAnimatedSprite animSprite;

	public NetRope rope;

	public float ropeAmp;

	public float ropePeriod;

	public float ropeSpeed;

	public float ropeDensity;

	public float lastPosition;

	public bool isDestroyed = false;

	public bool raiseAnimating = false;

	public bool isOnSeaFloor = false;

	/// <summary>
	/// State held just before Destroy; Destroyed reads it to choose between the reversed raise clip
	/// and the open clip.
	/// </summary>
	private int prevState;

	/// <summary>
	/// Multiplier on Arrive's speed. It starts at 1 and each caught fish lowers it.
	/// </summary>
	private float fishSlowDown;

	private MeshRenderer animMesh;

	public Net(World refWorld, int layer) : base(refWorld, layer)
	{
		// The net starts inactive and only DropNet shows it; ResetRope below disables the rope
		// component until a drop.
		this.gameObject = (UnityEngine.Object.Instantiate(Resources.Load("Asset-Predator-Net")) as GameObject);
		this.transform = this.gameObject.transform;
		this.gameObject.SetActiveRecursively(false);
		this.catchingArea = new Circle(Net.relativeCatchingAreaPosition.x, Net.relativeCatchingAreaPosition.y, Net.MAX_CATCHING_AREA_RADIUS);
		this.collisionArea = new Circle(0f, 0f, 30);
		this.maxAccel = Net.MAX_ACCELERATION;
		this.ChangeState(Net.IDLE);
		this.speed = 0f;
		this.school = new School(refWorld, 3);
		this.gtfo = false;
		this.isFinishedOpen = true;
		this.hasDropped = false;
		this.isDestroyed = false;
		this.raiseAnimating = false;
		this.isOnSeaFloor = false;
		this.animSprite = this.gameObject.GetComponent<tk2dAnimatedSprite>();
		this.fishSlowDown = 1f;
		this.rope = this.gameObject.AddComponent<NetRope>();
		this.rope.root.Set(this.rope.root.x, this.rope.root.y, (float)layer);
		this.ResetRope();
		this.prevState = Net.IDLE;
		this.animMesh = this.gameObject.GetComponent<MeshRenderer>();
	}

	/// <summary>
	/// Sets speed in proportion to the remaining distance, scaled by fishSlowDown and capped at
	/// maxSpeed, and returns only a unit direction, so the net slows as it nears target. For
	/// example, distance 110 gives speed 100, or 50 with fishSlowDown 0.5; a maxSpeed of 80 would
	/// cap the first at 80.
	/// </summary>
	private Vector2 Arrive()
	{
		float distance = Vector2.Distance(this.target, this.position);
		this.speed = distance / Net.DECEL_RATE;
		this.speed *= this.fishSlowDown;
		if (this.speed > this.maxSpeed)
		{
			this.speed = this.maxSpeed;
		}
		return base.Seek(this.target);
	}

	/// <summary>
	/// A fish already held by a net is ignored, and so is any fish while starfished. Each catch
	/// lowers fishSlowDown by 0.05 while it is above 0.2, so a full net moves at about a fifth of
	/// its free speed.
	/// </summary>
	public void CatchFish(Fish fish)
	{
		if (fish.net == null && !this.starfished)
		{
			fish.net = this;
			fish.ChangeState(Fish.CAUGHT);
			if (this.fishSlowDown > 0.2f)
			{
				this.fishSlowDown -= 0.05f;
			}
		}
	}

	/// <summary>
	/// Once the net is DESTROYED, later changes are ignored; only DropNet, which writes state
	/// directly, takes a net out of that state.
	/// </summary>
	public override void ChangeState(int newState)
	{
		if (this.state != Net.DESTROYED)
		{
			base.ChangeState(newState);
		}
	}

	/// <summary>
	/// Starts the sink. A target.y of 0 makes Arrive pull the net down, the anchor starts near the
	/// net's lower edge, worked out from half the mesh height, and the net's school passes to the
	/// world's active schools. A net destroyed mid-raise is marked opened but not dropped, so
	/// Destroyed plays a clip for it, and a running raise clip ends in FinishedRaiseDestroyed.
	/// </summary>
	public void Destroy()
	{
		this.prevState = this.state;
		if (this.state == Net.RAISING)
		{
			this.isFinishedOpen = true;
			this.hasDropped = false;
		}
		StatisticsTracker.NetDestroyed();
		this.target.y = 0f;
		this.ChangeState(Net.DESTROYED);
		this.destroyedAnchor.y = this.position.y - this.animMesh.bounds.size.y * 0.5f + 2f;
		this.destroyedAnchor.x = this.position.x;
		this.world.activeSchool.Add(this.school);
		if (this.raiseAnimating)
		{
			this.animSprite.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.FinishedRaiseDestroyed);
		}
	}

	/// <summary>
	/// Runs each frame while the net is DESTROYED. Below y 25 the net counts as on the floor, which
	/// freezes it in UpdatePosition. Below y 70, when no raise clip runs and no drop has been
	/// played yet, one opening clip plays and the target drops a further 50. After that, once the
	/// anchor is above SEA_HEIGHT, alpha falls by delta each frame, so a fade from 1 takes about a
	/// second.
	/// </summary>
	public void Destroyed(float delta)
	{
		if (this.position.y < 25f)
		{
			this.isOnSeaFloor = true;
		}
		if (!this.raiseAnimating)
		{
			if (this.position.y < 70f && this.isFinishedOpen && !this.hasDropped)
			{
				this.hasDropped = true;
				if (this.prevState == Net.RAISING)
				{
					this.animSprite.Play("netRaisingReversed");
				}
				else
				{
					this.animSprite.Play("netOpen");
				}
				this.animSprite.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.FinishedOpen);
				this.isFinishedOpen = false;
				this.target.y = this.target.y - 50f;
			}
			else if (this.destroyedAnchor.y > World.SEA_HEIGHT && this.position.y < 70f)
			{
				this.color.a = this.color.a - delta;
				this.animSprite.color = this.color;
			}
		}
		// The anchor rises 2 units per frame until it reaches SEA_HEIGHT; then the rope is hidden
		// and the net counts as destroyed.
		if (this.destroyedAnchor.y < World.SEA_HEIGHT)
		{
			this.destroyedAnchor.y = this.destroyedAnchor.y + 2f;
		}
		else if (!this.isDestroyed)
		{
			this.ResetRope();
			this.isDestroyed = true;
		}
		// Removal waits for all three: the anchor has risen, alpha is below zero and no open clip
		// is still playing.
		if (this.isDestroyed && this.color.a < 0f && this.isFinishedOpen)
		{
			this.world.Remove(this);
		}
	}

	/// <summary>
	/// Starts from rest toward newTarget at full speed again after catches, and hides the rope.
	/// </summary>
	public void DragNet(Vector2 newTarget, float newMaxSpeed)
	{
		this.fishSlowDown = 1f;
		this.velocity.Set(0f, 0f);
		this.acceleration.Set(0f, 0f);
		this.ChangeState(Net.DRAGGING);
		this.target.Set(newTarget.x, newTarget.y);
		this.maxSpeed = newMaxSpeed;
		this.ResetRope();
	}

	/// <summary>
	/// Gets the net ready for a new drop, also after a destroy. It writes state directly, past the
	/// DESTROYED lock in ChangeState, resets the flags and alpha, and aims straight down to
	/// NET_DEPTH at the same x.
	/// </summary>
	public void DropNet(Vector2 newPosition, float newMaxSpeed)
	{
		this.starfished = false;
		this.isOnSeaFloor = false;
		this.fishSlowDown = 1f;
		this.gameObject.SetActiveRecursively(true);
		this.velocity.Set(0f, 0f);
		this.acceleration.Set(0f, 0f);
		this.color.a = 1f;
		this.animSprite.color = this.color;
		this.state = Net.DROPPING;
		this.gtfo = false;
		this.isDestroyed = false;
		this.raiseAnimating = false;
		this.position.Set(newPosition.x, newPosition.y);
		this.target.x = newPosition.x;
		this.target.y = Net.NET_DEPTH;
		this.maxSpeed = newMaxSpeed;
		this.animSprite.Play("netDropping");
		this.hasDropped = false;
		this.isFinishedOpen = true;
		this.catchingArea.radius = Net.MAX_CATCHING_AREA_RADIUS;
		this.DropRope();
	}

	public void CloseRope()
	{
	}

	public void DropRope()
	{
		this.rope.root.x = this.position.x;
		this.rope.root.y = this.position.y;
		this.rope.root.y = this.rope.root.y - Net.relativeDropPosition.y;
		this.rope.depth = -1f;
		this.lastPosition = this.rope.root.y;
		this.rope.ShowRope();
		this.rope.enabled = true;
	}

	/// <summary>
	/// Ignored once the net is destroyed. FinishedRaise clears raiseAnimating when the clip ends,
	/// unless Destroy replaces the callback first.
	/// </summary>
	public void RaiseNet(Vector2 newTarget)
	{
		if (this.state != Net.DESTROYED)
		{
			this.isOnSeaFloor = false;
			this.target.Set(newTarget.x, newTarget.y);
			this.raiseAnimating = true;
			this.animSprite.Play("netRaising");
			this.animSprite.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.FinishedRaise);
			this.ChangeState(Net.RAISING);
		}
	}

	public void RaiseRope()
	{
		tfMain.soundManager.PlayRopeTwang();
	}

	/// <summary>
	/// Restores calm wave values, commits them, and disables the NetRope component, which stops
	/// both UpdateRope and the drawing until DropRope enables it again.
	/// </summary>
	private void ResetRope()
	{
		this.ropeAmp = 2f;
		this.ropeDensity = 30f;
		this.ropePeriod = 0.3f;
		this.ropeSpeed = 25f;
		this.CommitRope();
		this.rope.ResetLine();
		this.rope.enabled = false;
	}

	public void FinishedRaise(tk2dAnimatedSprite sprite, int clipId)
	{
		this.raiseAnimating = false;
		this.animSprite.Play("netRaisingIdle");
		this.animSprite.animationCompleteDelegate = null;
	}

	public void FinishedRaiseDestroyed(tk2dAnimatedSprite sprite, int clipId)
	{
		this.raiseAnimating = false;
		this.animSprite.Play("netRaisingReversed");
		this.animSprite.animationCompleteDelegate = null;
	}

	public void FinishedOpen(tk2dAnimatedSprite sprite, int clipId)
	{
		this.isFinishedOpen = true;
		this.hasDropped = true;
		this.animSprite.Play("netIdleFloor");
	}

	/// <summary>
	/// Lowers the target by 50; for example, -1.2 after DropNet becomes -51.2.
	/// </summary>
	public void Open()
	{
		this.ChangeState(Net.OPEN);
		this.animSprite.Play("netOpen");
		this.animSprite.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.FinishedOpen);
		this.isFinishedOpen = false;
		this.target.y = this.target.y - 50f;
	}

	public override void Update(float delta)
	{
		// Acceleration is rebuilt from zero each frame. In OPEN nothing is added, so the net keeps
		// its velocity until it passes below y 25.
		this.acceleration.Set(0f, 0f);
		switch (this.state)
		{
		case Net.IDLE:
			break;
		case Net.DROPPING:
		case Net.CLOSING:
		case Net.DRAGGING:
			this.acceleration += this.Arrive();
			break;
		case Net.OPEN:
			if (this.position.y < 25f)
			{
				this.isOnSeaFloor = true;
				this.ChangeState(Net.WAITING);
			}
			break;
		case Net.RAISING:
			// Above y 355 the net closes: the catching circle shrinks from 30 to 20, the rope is
			// hidden, and CLOSING keeps using Arrive toward the same target.
			if (this.position.y > 355f)
			{
				this.catchingArea.radius = Net.MIN_CATCHING_AREA_RADIUS;
				this.animSprite.Play("netClosing");
				this.ChangeState(Net.CLOSING);
				this.ResetRope();
			}
			this.acceleration += this.Arrive();
			break;
		case Net.DESTROYED:
			this.Destroyed(delta);
			this.acceleration += this.Arrive();
			break;
		}
		// The catching circle is placed from the position before this frame's move, so it trails
		// the net by one frame.
		this.catchingArea.x = this.position.x + Net.relativeCatchingAreaPosition.x;
		this.catchingArea.y = this.position.y + Net.relativeCatchingAreaPosition.y;
		this.acceleration.Normalize();
		base.Update(delta);
		this.UpdateRope(delta);
	}

	/// <summary>
	/// Unlike the base method, this caps velocity by the speed from Arrive rather than by maxSpeed,
	/// stops all motion on the sea floor, does not rotate or flip the transform, and moves the
	/// collision circle with position.
	/// </summary>
	protected override void UpdatePosition(float delta)
	{
		if (this.acceleration.SqrMagnitude() > 1f)
		{
			this.acceleration.Normalize();
		}
		if (!this.isOnSeaFloor)
		{
			this.acceleration *= this.maxAccel;
			this.velocity += this.acceleration * delta;
			if (this.velocity.magnitude > this.speed)
			{
				this.velocity.Normalize();
				this.velocity *= this.speed;
			}
		}
		else
		{
			this.velocity.Set(0f, 0f);
		}
		this.position += this.velocity * delta;
		this.angle = Mathf.Atan2(this.velocity.y, this.velocity.x) * 57.29578f;
		MovingObject.temp3 = this.position;
		MovingObject.temp3.z = (float)this.layer;
		this.transform.position = MovingObject.temp3;
		this.collisionArea.x = this.position.x;
		this.collisionArea.y = this.position.y;
	}

	private void CommitRope()
	{
		this.rope.amp = this.ropeAmp;
		this.rope.density = (int)this.ropeDensity;
		this.rope.period = this.ropePeriod;
		this.rope.waveSpeed = this.ropeSpeed;
	}

	/// <summary>
	/// Runs only while the NetRope component is enabled. For example, a net that moved 5 units down
	/// under a root at 500 gives a moveRatio of 0.01.
	/// </summary>
	public void UpdateRope(float delta)
	{
		if (this.rope.enabled)
		{
			// While the whale is active below SEA_HEIGHT plus its padding, the rope root follows
			// 100 units beneath it.
			if (this.world.phaleWhale.active && this.world.phaleWhale.position.y < (float)(World.SEA_HEIGHT + this.world.phaleWhale.KILL_PADDING))
			{
				this.rope.root.y = this.world.phaleWhale.position.y - 100f;
			}
			float moveRatio;
			if (this.state == Net.DESTROYED)
			{
				this.rope.depth = this.rope.root.y - this.destroyedAnchor.y - this.animMesh.bounds.size.y * 0.5f + 2f;
				// moveRatio scales the wave-speed change by how far the net moved since the last frame,
				// relative to the rope root height.
				moveRatio = 2f / this.rope.root.y;
			}
			else
			{
				this.rope.depth = this.rope.root.y - this.position.y - this.animMesh.bounds.size.y * 0.5f + 2f;
				moveRatio = (this.lastPosition - this.position.y) / this.rope.root.y;
			}
			switch (this.state)
			{
			// While dropping, amplitude grows by 100 per second up to about 15, and wave speed
			// falls with each downward step, holding near 15.
			case Net.DROPPING:
				this.ropePeriod = 5f;
				if (this.ropeAmp < 15f)
				{
					this.ropeAmp += 100f * delta;
				}
				if (this.ropeSpeed > 15f)
				{
					this.ropeSpeed -= 100f * moveRatio;
				}
				break;
			// While raising, amplitude, period and density shrink over time toward 1, 2 and 6. The
			// density check reads the committed int and then pins ropeDensity at 6. Because the
			// net moves up, moveRatio is negative and wave speed rises.
			case Net.RAISING:
				if (this.ropeAmp > 1f)
				{
					this.ropeAmp -= 60f * delta;
				}
				if (this.ropePeriod > 2f)
				{
					this.ropePeriod -= 2f * delta;
				}
				if (this.rope.density > 6)
				{
					this.ropeDensity -= 100f * delta;
				}
				else
				{
					this.ropeDensity = 6f;
				}
				if (this.ropeSpeed > 5f)
				{
					this.ropeSpeed -= 10f * moveRatio;
				}
				break;
			}
			this.CommitRope();
			// Kept for the next frame's moveRatio.
			this.lastPosition = this.position.y;
		}
	}
}
