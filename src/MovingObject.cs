/*
 * Gives game entities steering motion and a sprite that follows it. Each frame a subclass sets
 * acceleration, then Update runs UpdatePosition, which clamps acceleration and velocity, advances
 * position, copies it to the transform with the layer as z, turns the transform to the heading and
 * flips it to face the way it travels. The constructor leaves gameObject and transform unset, so a
 * subclass must assign them before any of these run. The scratch vectors are static, shared by
 * every instance and rewritten before each use.
 */
using System;
using UnityEngine;

public class MovingObject
{
	
	
	public static readonly int LEFT = -1;

	
	
	public static readonly int RIGHT = 1;

	
	
	public GameObject gameObject;

	public Transform transform;

	public float angle;

	public int side;

	public float maxAccel;

	public float maxSpeed;

	public Vector2 position;

	public Vector2 acceleration;

	public Vector2 velocity;

	public float targetTTL = 3f;

	public float targetTTLCounter;

	public Vector2 seekTarget;

	public Vector3 vectorAngle;

	public World world;

	public int state;

	protected int layer;

	protected int cost;

	protected int level;

	protected static Vector2 temp;

	protected static Vector3 temp3;

	private static Vector3 tempScale;

	public MovingObject(World refWorld, int layer)
	{
		this.layer = layer;
		this.cost = 0;
		this.side = MovingObject.RIGHT;
		this.world = refWorld;
		this.velocity = default(Vector2);
		this.seekTarget = default(Vector2);
		this.acceleration = default(Vector2);
		this.position = default(Vector2);
		this.vectorAngle = default(Vector3);
	}

	/// <summary>
	/// Keeps position inside the circle: a position above the centre is nudged down by 1.5 on each
	/// call, and a point beyond the radius is projected onto the edge along the line from the
	/// centre. For example, centre (0,0), radius 10 and position (20,0) give (10,0).
	/// </summary>
	protected void BoundTo(Circle boundingCircle)
	{
		MovingObject.temp.x = boundingCircle.x;
		MovingObject.temp.y = boundingCircle.y;
		float distance = Vector2.Distance(this.position, MovingObject.temp);
		if (this.position.y > boundingCircle.y)
		{
			this.position.y = this.position.y - 1.5f;
		}
		if (distance > boundingCircle.radius)
		{
			this.position = this.position - MovingObject.temp;
			this.position.Normalize();
			this.position *= boundingCircle.radius;
			this.position = this.position + MovingObject.temp;
		}
	}

	public virtual int GetLevel()
	{
		return this.level;
	}

	public virtual void ChangeState(int newState)
	{
		this.state = newState;
	}

	public virtual void Update(float delta)
	{
		this.UpdatePosition(delta);
	}

	protected void RotateTo(float amount)
	{
		this.vectorAngle.Set(0f, 0f, amount);
		this.transform.eulerAngles = this.vectorAngle;
	}

	/// <summary>
	/// Returns the unit vector toward target, or the zero vector when position already equals
	/// target.
	/// </summary>
	protected Vector2 Seek(Vector2 target)
	{
		if (Vector2.Distance(this.position, target) != 0f)
		{
			return (target - this.position).normalized;
		}
		target.Set(0f, 0f);
		return target;
	}

	public void SetSeekTarget(Vector3 target)
	{
		this.seekTarget = new Vector2(target.x, target.y);
	}

	public void SetSeekTarget(Vector2 target)
	{
		this.seekTarget = target;
	}

	/// <summary>
	/// Flips only when the side really changes to LEFT or RIGHT, so repeated calls with the same
	/// side leave the scale alone.
	/// </summary>
	protected virtual void SetFacing(int direction)
	{
		if (this.CompareFacing(direction))
		{
			this.side = direction;
			this.FlipVertical();
		}
	}

	protected void ForceFacingLeft()
	{
		if (this.transform.localScale.y > 0f)
		{
			this.FlipVertical();
		}
	}

	protected void ForceFacingRight()
	{
		if (this.transform.localScale.y < 0f)
		{
			this.FlipVertical();
		}
	}

	/// <summary>
	/// Sets the sign of the y scale to match side, negative for LEFT and positive for RIGHT,
	/// instead of toggling it as SetFacing does.
	/// </summary>
	protected void ForceFacing()
	{
		if (this.side == MovingObject.LEFT)
		{
			this.ForceFacingLeft();
		}
		else if (this.side == MovingObject.RIGHT)
		{
			this.ForceFacingRight();
		}
	}

	protected void FlipHorizontal()
	{
		MovingObject.tempScale.Set(-this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
		this.transform.localScale = MovingObject.tempScale;
	}

	/// <summary>
	/// Mirrors the sprite across its x axis; because the transform is rotated to the heading, a
	/// leftward heading would otherwise show the sprite upside down.
	/// </summary>
	protected void FlipVertical()
	{
		MovingObject.tempScale.Set(this.transform.localScale.x, -this.transform.localScale.y, this.transform.localScale.z);
		this.transform.localScale = MovingObject.tempScale;
	}

	protected bool CompareFacing(int direction)
	{
		return this.side != direction && (direction == MovingObject.LEFT || direction == MovingObject.RIGHT);
	}

	/// <summary>
	/// A zero x velocity keeps the current facing, so purely vertical motion never flips the
	/// sprite.
	/// </summary>
	protected virtual void UpdateFacing()
	{
		if (this.velocity.x != 0f)
		{
			if (this.velocity.x < 0f)
			{
				this.SetFacing(MovingObject.LEFT);
			}
			else
			{
				this.SetFacing(MovingObject.RIGHT);
			}
		}
	}

	/// <summary>
	/// Acceleration is capped at unit length and then scaled in place by maxAccel, so afterward the
	/// field holds the scaled value. For example, maxAccel 600 and (3,4) give (0.6,0.8), then
	/// (360,480).
	/// </summary>
	protected virtual void UpdatePosition(float delta)
	{
		if (this.acceleration.sqrMagnitude > 1f)
		{
			this.acceleration.Normalize();
		}
		this.acceleration *= this.maxAccel;
		this.velocity += this.acceleration * delta;
		if (this.velocity.magnitude > this.maxSpeed)
		{
			this.velocity.Normalize();
			this.velocity *= this.maxSpeed;
		}
		this.position += this.velocity * delta;
		// The heading is converted from radians to degrees and passed to RotateTo as a turn about
		// z.
		this.angle = Mathf.Atan2(this.velocity.y, this.velocity.x) * 57.29578f;
		MovingObject.temp3 = this.position;
		MovingObject.temp3.z = (float)this.layer;
		this.transform.position = MovingObject.temp3;
		this.RotateTo(this.angle);
		this.UpdateFacing();
	}

	/// <summary>
	/// Moves only the transform and leaves position as it is, so the next UpdatePosition puts the
	/// object back at position.
	/// </summary>
	public virtual void MoveOffscreen()
	{
		MovingObject.temp.Set(-200f, -200f);
		this.transform.position = MovingObject.temp;
	}
}
