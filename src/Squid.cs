/*
 * Drives a squid that crosses the sea from right to left at a fixed height, trailing an ink cloud.
 * The constructor builds the prefab once and leaves it inactive, and Deploy reuses that object
 * each time. Update steers the squid toward a point far past the left edge. Once it passes x = 0
 * the ink stops, and when the last particle is gone the world is asked to remove the squid.
 */
using UnityEngine;

public class Squid : MovingObject {
	private const int MAX_SPEED = 150;
	private const int GTFO_SPEED = 1000;
	private const int INK_BUFFER = 150;
	private const int SEA_HEIGHT_BUFFER = 100;
	
	public bool active;
	
	public static readonly float DEFAULT_MAX_ACCELERATION = 500.0f;
	private static readonly float SPAWN_RIGHT = 1000.0f;
	private const int ALIVE_LIMIT = 10;
	
	public float upperBounds = 0.0f;
	public float lowerBounds = 0.0f;
	private Transform head;
	private float timeAlive = 0.0f;
	private Vector2 target = new Vector2();
	private float lastX = 0.0f;
	
	private tk2dAnimatedSprite anim;
	private ParticleEmitter inkEmitter;
	
	public Squid(World refWorld, int layer) : base(refWorld, layer) 
	{	
		gameObject = Object.Instantiate(Resources.Load("Asset-Item-Squid")) as GameObject;
		transform = gameObject.transform;
		gameObject.SetActiveRecursively(false);
		
		maxSpeed = 0.0f;
		maxAccel = DEFAULT_MAX_ACCELERATION;
		inkEmitter = transform.FindChild ("PFX-InkCloud").GetComponent<ParticleEmitter> ();
		
		GameObject bodyObject = gameObject.transform.FindChild ("Squid-Body").gameObject;
		anim = bodyObject.GetComponent<tk2dAnimatedSprite> ();
		anim.animationEventDelegate = OnSquidEvent;
	}
	
	public void Deploy (float height)
	{
		// Clamping keeps the ink band under a fixed ceiling; e.g. a height of 400 becomes 290,
		// giving bounds 140 to 440.
		if (height > 290.0f) {
			height = 290.0f;
		}
		upperBounds = height + INK_BUFFER;
		lowerBounds = height - INK_BUFFER;
		timeAlive = 0.0f;
		gameObject.SetActiveRecursively(true);
		
		active = true;
		// reset variables to starting position
		maxSpeed = MAX_SPEED;
		position.Set(SPAWN_RIGHT, height);
		this.transform.position = (Vector3)position;
		// The target sits far beyond the left edge at the spawn height, so the line from spawn to
		// target is horizontal.
		target.Set(-1600f, height);
		velocity *= this.maxSpeed;
		inkEmitter.emit = true;
	}

	/// <summary>
	/// Runs on the body animation's events and plays the squid sound for each one.
	/// </summary>
	void OnSquidEvent (tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum) {
		tfMain.soundManager.PlaySquid ();
	}
	
	public void Gtfo ()
	{
		maxSpeed = GTFO_SPEED;
		if (inkEmitter.emit) {
			inkEmitter.emit = false;
		}
	}
	
	private Vector2 Travel ()
	{
		Vector2 heading = velocity;
		heading.Normalize();
		return heading;
	}
	
	public override void Update (float delta)
	{
		timeAlive += delta;
		// when it leaves the area
		if (position.x < 0) {
			// stop it emitting as soon as it does
			if (inkEmitter.emit) {
				inkEmitter.emit = false;
			}
			
			// disable when all particles are destroyed
			if (inkEmitter.particleCount == 0) {
				world.RemoveSquid ();
			}
		}
		// Acceleration is rebuilt from zero each frame and then normalized, so only the direction
		// of the Seek result is passed on.
		acceleration.Set(0.0f, 0.0f);
		acceleration += Seek(target);
		acceleration.Normalize();
		base.Update(delta);
	}
}
