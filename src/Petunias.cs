/*
 * Drives a falling flower object. Deploy places it high above the sea at a random x and at rest.
 * Each Update pulls it straight down, moves and spins it, and asks the collision manager to run
 * PhaleWhaleKillAll. Fall caps its speed in the water and deactivates it below -500.
 */
using UnityEngine;

public class Petunias : MovingObject {

    #region Statics
    public static readonly int MAX_ACCELERATION = 600;
    public static readonly int MAX_SPEED = 800;
    public const int REMOVE_DEPTH = -450;
    #endregion

    public tk2dSprite sprite;
    public bool active;
    private Vector2 target;
    public int KILL_PADDING = 100;

	public Petunias (World refWorld, int layer) : base(refWorld, layer) {
        gameObject = (GameObject)Object.Instantiate(Resources.Load("Asset-Item-PhaleWhale-Flowers"));
        gameObject.SetActiveRecursively(false);
        transform = gameObject.transform;

        sprite = gameObject.GetComponent<tk2dSprite>();

        target = new Vector2(0.0f, 0.0f);
        maxAccel = MAX_ACCELERATION;
        maxSpeed = MAX_SPEED;
        active = false;
	}

    public void Deploy() {
        gameObject.SetActiveRecursively(true);
        // The int Range gives x from 100 to 699, and y 1500 starts it far above the sea.
        this.position.Set(Random.Range(100, 700), 1500.0f);
        this.velocity.Set(0.0f, 0.0f);
        this.acceleration.Set(0.0f, 0.0f);
        this.target.x = 400;
        this.target.y = -1000;
        this.active = true;

        maxSpeed = MAX_SPEED;
    }

    private Vector2 Fall()
    {
        // Below sea height the cap drops to 200, and UpdatePosition rescales velocity to that cap
        // in the same frame, so entering the water is an abrupt slowdown.
        if(position.y < World.SEA_HEIGHT) {
            maxSpeed = 200f;
        }

        if(position.y < -500.0f)
        {
            gameObject.SetActiveRecursively(false);
            this.active = false;
        }

        temp.Set(0, -10f);
        return temp;
    }

    public override void Update(float delta) {

        acceleration.Set(0,0);

        // Fall always returns (0, -10), so once normalised and scaled by maxAccel this is a steady
        // downward 600.
        acceleration = Fall();
        acceleration.Normalize();

        UpdatePosition(delta);

		this.world.collisionManager.PhaleWhaleKillAll();

    }

    protected virtual void UpdatePosition(float delta) {		
        if (acceleration.sqrMagnitude > 1) {
            acceleration.Normalize();
        }
        acceleration *= maxAccel;
        
        velocity += acceleration * delta;
        if (velocity.magnitude > maxSpeed) {
            velocity.Normalize();
            velocity *= maxSpeed;
        }
        
        position += velocity * delta;

        // Spins 60 degrees per second of delta, whatever its speed.
        angle += 60f * delta;
        temp3 = position;
		temp3.z = layer;
        transform.position = temp3;
        RotateTo(angle);
        UpdateFacing();			
	}
}
