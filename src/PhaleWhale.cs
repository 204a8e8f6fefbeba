/*
 * Plays a whale drop. Deploy sounds a whale call and places the whale at (312, 800) at rest. Each
 * Update applies a constant downward acceleration of 1200 with practically no speed cap until the
 * whale is below sea height, where the cap falls to 300. Fall plays the splash sound once per
 * deploy and deactivates the whale below -500.
 */
using UnityEngine;

public class PhaleWhale : MovingObject {

    #region Statics

    public static readonly int MAX_ACCELERATION = 1200;
    public static readonly int MAX_SPEED = 100000000;
    public const int REMOVE_DEPTH = -450;

    #endregion

    public tk2dSprite sprite;
    public bool active;
    public bool gtfo;
    private Vector2 target;
    /// <summary>
    /// Keeps the splash sound to once per Deploy, which resets it.
    /// </summary>
    private bool hasSplashed;
    public int KILL_PADDING = 100;

    public PhaleWhale (World refWorld, int layer) : base(refWorld, layer) {
        // Get asset
        gameObject = (GameObject)Object.Instantiate(Resources.Load("Asset-Item-PhaleWhale"));
        gameObject.SetActiveRecursively(false);
        transform = gameObject.transform;

        sprite = gameObject.GetComponent<tk2dSprite>();
        target = new Vector2(0.0f, 0.0f);
        maxAccel = MAX_ACCELERATION;
        maxSpeed = MAX_SPEED;
        active = false;
        gtfo = false;
        hasSplashed = false;
    }

    public void Deploy() {
        tfMain.soundManager.PlayWhaleCall();
        gtfo = false;
        gameObject.SetActiveRecursively(true);
        this.position.Set(312f, 800.0f);
        this.velocity.Set(0.0f, 0.0f);
        this.acceleration.Set(0.0f, 0.0f);
        this.target.x = 400;
        this.target.y = -1000;
        this.active = true;

        maxSpeed = MAX_SPEED;
        hasSplashed = false;
    }

    private Vector2 Fall()
    {
        if(position.y < World.SEA_HEIGHT) {
            maxSpeed = 300f;
        }

        // The splash fires at SEA_HEIGHT + KILL_PADDING, 100 units above sea height, so it is
        // heard before the whale crosses that height.
        if(position.y < World.SEA_HEIGHT + KILL_PADDING && !hasSplashed) {
            hasSplashed = true;
            tfMain.soundManager.PlayWhaleSplash();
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

        acceleration = Fall();
        acceleration.Normalize();

        UpdatePosition(delta);
    }

    protected override void UpdatePosition(float delta) {		
        if (acceleration.sqrMagnitude > 1) {
            acceleration.Normalize();
        }
        // From rest, 0.5 seconds at 1200 gives a speed of 600, which the 100000000 cap never
        // limits above the sea.
        acceleration *= maxAccel;
        
        velocity += acceleration * delta;
        if (velocity.magnitude > maxSpeed) {
            velocity.Normalize();
            velocity *= maxSpeed;
        }
        
        position += velocity * delta;
        temp3 = position;
		temp3.z = layer;
        transform.position = temp3;
	}
}
