/*
 * An on-screen prompt finger that fades in at a target over a little more than a second, taps the
 * world there once at full visibility, plays a tap or double-tap clip, then fades out. When
 * visibility drops below zero, it hides, parks off screen and resets so Deploy can reuse it. Each
 * position update writes its visibility into the sprite's alpha.
 */
using System;
using UnityEngine;

public class Finger : MovingObject {

	public const int STRAIGHT = 0;
	public const int TAPPING = STRAIGHT + 1;
	public const int DOUBLE_TAP = TAPPING + 1;
	public const int STATE_COUNT = DOUBLE_TAP + 1;
	public const int MAX_SPEED = 100;
	public const int MAX_ACCELERATION = 600;

	public Vector2 target;
	public bool active;
	public float visibility;

	private bool fadeIn;
	/// <summary>
	/// Set only when the double-tap clip finishes.
	/// </summary>
	public bool hasTapped;
	private Color color;
	public tk2dAnimatedSprite animSprite;

	public Finger(World refWorld, int layer) : base(refWorld, layer) {
		this.gameObject = (GameObject)GameObject.Instantiate(Resources.Load("Asset-Prompt-Finger"));
		this.transform = this.gameObject.transform;
		this.gameObject.SetActiveRecursively(false);
		this.animSprite = this.gameObject.GetComponent<tk2dAnimatedSprite>();

		this.target = new Vector2();
		this.color = new Color(1, 1, 1, 1);
		active = false;
		fadeIn = true;
		hasTapped = false;
		visibility = 0;
	}

	/// <summary>
	/// Switches to fading out from the current visibility, which then drops by 1 per second.
	/// </summary>
	public void Cancel() {
		this.fadeIn = false;
	}

	/// <summary>
	/// The finger starts 10 units right of and 35 below the target. With maxAccel at 0,
	/// acceleration adds nothing to its velocity.
	/// </summary>
	public void Deploy(int newState, float newSpeed, float xPosition, float yPosition) {
		this.gameObject.SetActiveRecursively(true);
		this.maxSpeed = 0;
		position.x = xPosition + 10;
		position.y = yPosition - 35;
		target.Set(xPosition, yPosition);
		this.maxSpeed = MAX_SPEED;
		this.maxAccel = 0;
		this.visibility = 0;
		this.active = true;
		this.hasTapped = false;
		this.gameObject.SetActiveRecursively(true);
		ChangeState(newState);
	}

	public void FinishedDoubleTap(tk2dAnimatedSprite sprite, int clipId) {
		hasTapped = true;
		this.animSprite.animationCompleteDelegate = null;
	}

	public override void Update(float delta) {
		base.Update(delta);
		if (fadeIn) {
			visibility += delta;
		} else {
			visibility -= delta;
		}
		// Clamping to 1 and clearing fadeIn make the tap and clip happen once per fade cycle.
		if (visibility > 1) {
			visibility = 1;
			world.SingleTap(target);
			if (state == TAPPING) {
				animSprite.Play ("tap");
			} else if (state == DOUBLE_TAP) {
				// The double-tap hint dashes a school that has its speed fish before playing.
				if (world.activeSchool.speedEnabled) {
					world.activeSchool.ChangeState(Fish.DASH);
				}
				animSprite.Play ("DoubleTap");
				animSprite.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.FinishedDoubleTap);
			}
			fadeIn = false;
		} else if (visibility < 0) {
			gameObject.SetActiveRecursively(false);
			this.position.Set(-500, -500);
			this.visibility = 0;
			this.fadeIn = true;
			this.active = false;
			this.hasTapped = false;
		}
	}

	protected override void UpdatePosition(float delta) {
		if (acceleration.SqrMagnitude() > 1) {
			acceleration.Normalize();
		}
		acceleration *= maxAccel;
		velocity += acceleration * delta;
		if (velocity.magnitude > maxSpeed) {
			velocity.Normalize();
			velocity *= maxSpeed;
		}
		position += velocity * delta;
		MovingObject.temp3 = position;
		MovingObject.temp3.z = layer;
		this.transform.position = MovingObject.temp3;
		// Visibility doubles as sprite alpha, so 0.5 draws the finger half transparent.
		this.color.a = visibility;
		this.animSprite.color = color;
	}
}
