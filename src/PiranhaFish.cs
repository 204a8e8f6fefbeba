/*
 * Extends Fish with a net-attack cycle for piranhas. AttackNet puts the fish into ATTACK, where it
 * seeks the net and switches to FRENZY on reaching it; animation callbacks then chain its bites
 * before it RETURNs to the school centre and flocks again. The school's attackReady flag is
 * shared: an attack or Drain clears it, and UpdateAttacks sets it again after ATTACK_COOLDOWN
 * seconds and plays the opening clip. Barrel rolls requested while biting or closing are stored in
 * upsidedown and performed in FinishedClosing. Level and cost are read from GamePrefs under
 * LEVEL_KEY.
 */
using UnityEngine;

public class PiranhaFish : Fish
{
    #region Statics

    protected const int IDLE_MAX_ACCELERATION = 200;
    protected const int IDLE_MAX_SPEED = 80;

    protected const int ATTACK_MAX_SPEED = 600;
    protected const int ATTACK_MAX_ACCELERATION = 10000;

    protected static string BARREL_AWAY = "barrelAway";
    protected static string BARREL_TOWARDS = "barrelTowards";
    protected static string EATEN_ANIM = "eaten";
    /// <summary>
    /// These clip names are static, so every assignment to SWIM_ANIM below changes the swim clip
    /// for all piranhas at once.
    /// </summary>
    protected static string SWIM_ANIM = "swim-smile";

    public const string LEVEL_KEY = "PiranhaLevel";

    private const int ATTACK_COOLDOWN = 6;

    /// <summary>
    /// Piranha-only states, numbered from 100, used alongside the inherited Fish states.
    /// </summary>
    public const int ATTACK = 100;
    public const int FRENZY = 101;
    public const int RETURN = 102;

    #endregion

    /// <summary>
    /// While true, ChangeState ignores every request, so states inside the attack cycle are
    /// assigned directly instead.
    /// </summary>
    public bool attacking;

    private float cooldown;
    /// <summary>
    /// Seconds since this fish last started a cooldown, compared with cooldown in UpdateAttacks.
    /// </summary>
    private float timeSinceAttack;
    private Net targetNet;
    /// <summary>
    /// Bites started in the current frenzy: the first sets it to 1, Frenzy destroys the net at 2,
    /// and FinishedBiting ends the frenzy after 4.
    /// </summary>
    private int biteCount;
    /// <summary>
    /// Records a barrel roll that DoABarrelRoll deferred; it is toggled, so two deferred requests
    /// cancel each other.
    /// </summary>
    private bool upsidedown;
    /// <summary>
    /// True while the closing clip plays; DoABarrelRoll defers flips while it is set.
    /// </summary>
    private bool mouthClosing;

    private ParticleEmitter emitter;

    #region Initialization and Deployment

    public PiranhaFish(World refWorld, int layer) : base(refWorld, layer) {

        gameObject = (GameObject)Object.Instantiate(Resources.Load("Asset-Fish-Piranha"));
        transform = this.gameObject.transform;

        this.emitter = transform.FindChild("PFX-Glistening").GetComponent<ParticleEmitter>();

        this.gameObject.SetActiveRecursively(false);
        maxSpeed = DEFAULT_MAX_SPEED;
        maxAccel = DEFAULT_MAX_ACCELERATION;

        school = null;
        timeAdjust = 0.0f;
        wanderAngle = 0.0f;
        
        position.Set(-200.0f, -200.0f);
        state = IDLE;

        animSprite = this.gameObject.GetComponent<tk2dAnimatedSprite>();

        scatterTime = 0.0f;
        numCohesionFish = 0;

        type = PIRANHA_FISH;
        level = GetLevel();

        timeSinceAttack = 0;
        biteCount = 0;

        upsidedown = false;
        attacking = false;
        cooldown = ATTACK_COOLDOWN;
        mouthClosing = false;

        // Disable pearl since it won't happen by default.
        pearl = this.gameObject.transform.Find("Asset-Item-Pearl").GetComponent<tk2dAnimatedSprite>();
        pearl.color = Color.clear;

    }

    #endregion

    public void AttackNet(Net net) {
        school.attackReady = false;
        targetNet = net; 
        timeSinceAttack = 0f;
        // ChangeState must run before attacking is set, because it ignores every request once
        // attacking is true.
        ChangeState(ATTACK);
        attacking = true;
        mouthClosing = false;
        biteCount = 0;
        animSprite.Play("open-wide");
        // Clearing the delegate stops any earlier callback from firing when open-wide ends.
        animSprite.animationCompleteDelegate = null;
    }

    private Vector2 Attack(float delta) {
        emitter.emit = false;
        SWIM_ANIM = "swim-closed";

        if (targetNet != null) {
            // Reaching the net's collision area plays the chatter sound and starts the frenzy.
            if (targetNet.collisionArea.Contains(position)) {
                tfMain.soundManager.PlayPiranhaChatter();
                state = FRENZY;
            }
            // In case the net was destroyed while on the way, or burned!
            else if (targetNet.state == Net.DESTROYED || targetNet.state == Net.BURNED) {
                timeSinceAttack = 0;
                cooldown = ATTACK_COOLDOWN;
                state = RETURN;
                animSprite.Play("closing");
                mouthClosing = true;
                animSprite.animationCompleteDelegate = FinishedClosing;
            }
        }

        return Seek(targetNet.position);
    }

    public override void Deploy(float startPositionX, float startPositionY, int newState) {
        // attacking is cleared before base.Deploy so ChangeState requests are honoured again.
        // attackReady is set so a freshly deployed piranha can attack at once.
        attacking = false;
        base.Deploy(startPositionX, startPositionY, newState);
        mouthClosing = false;
        school.attackReady = true;
        SWIM_ANIM = "swim-smile";
        animSprite.Play(SWIM_ANIM);
        animSprite.animationCompleteDelegate = null;

        emitter.emit = true;
        invincible = false;
        pearl.color = Color.clear;

    }

    public override void Drain() {
        // Starts a full cooldown as if an attack had just ended: the shared flag is cleared, the
        // timer zeroed and the mouth closed.
        ChangeState(IDLE);
        timeSinceAttack = 0;
        cooldown = ATTACK_COOLDOWN;
        mouthClosing = true;
        SWIM_ANIM = "swim-closed";
        school.attackReady = false;
        animSprite.Play("closing");
        animSprite.animationCompleteDelegate = FinishedClosing;
    }

    private Vector2 Frenzy(float delta) {
        // The first frenzy frame starts the bite chain, and FinishedBiting keeps it going from
        // there.
        if (biteCount == 0) {
            biteCount++;
            animSprite.Play("bite");
            animSprite.animationCompleteDelegate = FinishedBiting;
        }
        else if (biteCount == 2 && targetNet.state != Net.DESTROYED) {
            targetNet.Destroy();
        }

        // Once the net is destroyed or burned, by these bites or anything else, the fish returns
        // with its mouth closing. The closing clip replaces the bite chain's callback.
        if (targetNet.state == Net.DESTROYED || targetNet.state == Net.BURNED) {
            timeSinceAttack = 0;
            cooldown = ATTACK_COOLDOWN;
            state = RETURN;
            mouthClosing = true;
            animSprite.Play("closing");
            animSprite.animationCompleteDelegate = FinishedClosing;
        }

        temp = targetNet.position;
        // Aims 10 units above the net's position.
        temp.y += 10;

        return Seek(temp);
    }

    public void FinishedBiting(tk2dAnimatedSprite sprite, int clipId) {
        // Each finished bite starts another until biteCount reaches 4. After that the frenzy ends
        // the same way as for a destroyed net: cooldown restarted, RETURN, closing clip.
        if (biteCount < 4) {
            biteCount++;
            animSprite.Play("bite");
            animSprite.animationCompleteDelegate = FinishedBiting;
        }
        else {
            timeSinceAttack = 0;
            cooldown = ATTACK_COOLDOWN;
            state = RETURN;

            mouthClosing = true;
            animSprite.Play("closing");
            animSprite.animationCompleteDelegate = FinishedClosing;
        }
    }

    public override void Gtfo() {
        school.attackReady = true;
        SWIM_ANIM = "swim-smile";
        animSprite.Play("opening");
        animSprite.animationCompleteDelegate = FinishedOpening;

        state = GTFO;
        // Flees toward x = -100 at its current height with attack speed and acceleration, out of
        // the school. Update removes it from the world once x < -50.
        gtfoTarget.Set(-100, position.y);
        attacking = false;
        maxAccel = ATTACK_MAX_ACCELERATION;
        maxSpeed = ATTACK_MAX_SPEED;
        school.Remove(this);
    }

    public override void ChangeState(int newState) {
        if (!attacking) {
            // Entering ATTACK plays the dash sound and raises both limits; any other state goes to
            // Fish.ChangeState. Both happen only while not attacking.
            if (newState == ATTACK)  {
                tfMain.soundManager.PlayPiranhaDash();
                this.state = newState;
                maxAccel = ATTACK_MAX_ACCELERATION;
                maxSpeed = ATTACK_MAX_SPEED;
            }
            else {
                base.ChangeState(newState); 
            }
        }
    }

    #region Upgradable

    public override int GetLevel() {
        return GamePrefs.GetBestInt(LEVEL_KEY);
    }

    public static int GetLevelForStore() {
        return GamePrefs.GetBestInt(LEVEL_KEY);
    }

    public static void Upgrade() {
        int upgradeLevel = GamePrefs.GetBestInt(LEVEL_KEY);
        // Each call raises the stored level by one.
        GamePrefs.SetInt(LEVEL_KEY, upgradeLevel + 1);
    }

    public static void Unlock() {
        int upgradeLevel = GamePrefs.GetBestInt(LEVEL_KEY);
        // Moves level 0 to 1 and leaves any higher level unchanged.
        if (upgradeLevel == 0) {
            GamePrefs.SetInt(LEVEL_KEY, 1);
        }
    }

    public override void FinishedBarrelRoll(tk2dAnimatedSprite sprite, int clipId)
    {
        animSprite.Play(SWIM_ANIM);
        animSprite.animationCompleteDelegate = null;
    }

    public static int GetCost() {
        int upgradeLevel = GamePrefs.GetBestInt(LEVEL_KEY);
        // Price of the next upgrade at the current level: 5000, 8000 and 10000 for levels 0-2,
        // then 0.
        switch (upgradeLevel) {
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

    public void FinishedOpening(tk2dAnimatedSprite sprite, int clipId)
    {
        SWIM_ANIM = "swim-smile";
        animSprite.Play(SWIM_ANIM);
        animSprite.animationCompleteDelegate = null;
    }

    public void FinishedClosing(tk2dAnimatedSprite sprite, int clipId)
    {
        mouthClosing = false;
        // Without a deferred roll the swim clip resumes. With one, the flip and a random roll clip
        // play now, and FinishedBarrelRoll returns to swimming afterwards.
        if (!upsidedown) {
            animSprite.Play(SWIM_ANIM);
            animSprite.animationCompleteDelegate = null;
        }
        else {
            upsidedown = false;
            FlipVertical();

            if(UnityEngine.Random.Range(0, 2) == 0) {
                animSprite.Play(BARREL_AWAY);
            }
            else {
                animSprite.Play(BARREL_TOWARDS);
            }
            animSprite.animationCompleteDelegate = FinishedBarrelRoll;
        }
    }

    #endregion

    #region Update

    private Vector2 Return() {
        // Within 30 units of the school centre, attacking is cleared first so the FLOCK request
        // gets past ChangeState.
        if (Vector2.Distance(position, school.centre) < 30) {
            attacking = false;
            ChangeState(FLOCK);
        }
        return Seek(school.centre);
    }

    public override void Update (float delta) {
            
        // Above sea height the fish is made to fall, except during ATTACK or when it is already
        // caught, eaten or falling.
        if (state != ATTACK && state != CAUGHT && state != EATEN && state != FALL && position.y > World.SEA_HEIGHT) {
            ChangeState(FALL);
        }

        switch (this.state) {
            case FRENZY:
                acceleration = Frenzy(delta);
                break;
            case ATTACK:
                acceleration = Attack(delta);
                break;
            case RETURN:
                acceleration = Return();
                break;
            case FALL:
                acceleration = Fall();
                break;
            case FLOCK:
                acceleration = Flock();
                break;
            case CAUGHT:
                acceleration = Caught(delta);
                break;
            case IDLE:
                acceleration = Idle(delta);
                break;
            case DASH:
                acceleration = Dash();
                break;
            case SCATTER:
                // Scatter steering is cut to a fifth of its strength for piranhas.
                acceleration = Scatter(delta) * 0.2f;
                break;
            case EATEN:
                acceleration = Eaten(delta);
                break;
            case GTFO:
                acceleration = Seek(gtfoTarget);
                if (position.x < -50) {
                    world.Remove(this);
                }
                break;
        }
        // Only boundary repulse if not being eaten
        if (state != CAUGHT && state != FALL && state != EATEN && state != GTFO) {
            acceleration += (BoundaryRepulsion() * BOUNDARY_REPULSION_WEIGHT);
        }

        UpdateAttacks(delta);
        UpdatePosition(delta);
    }

    private void UpdateAttacks(float delta) {
        // Every piranha in the school runs this, and any one whose own timer has passed cooldown
        // restores the shared flag for all of them.
        if (school != null && !school.attackReady) {
            timeSinceAttack += delta;
            if (timeSinceAttack > cooldown) {
                school.attackReady = true;
                SWIM_ANIM = "swim-smile";
                animSprite.Play("opening");
                animSprite.animationCompleteDelegate = FinishedOpening;
                emitter.emit = true;
            }
        }
    }

    #endregion

    protected override void DoABarrelRoll(float direction) {
        // The flip waits while frenzied or closing; upsidedown records it so FinishedClosing can
        // perform it.
        if (state != FRENZY && !mouthClosing) {
            FlipVertical();
            
            if(UnityEngine.Random.Range(0, 2) == 0) {
                animSprite.Play(BARREL_AWAY);
            }
            else {
                animSprite.Play(BARREL_TOWARDS);
            }
            animSprite.animationCompleteDelegate = FinishedBarrelRoll;
        }
        else {
            upsidedown = !upsidedown;
        }
    }

    public override void InstaCooldown() {
        // Skips the cooldown only when not attacking, the shared flag is cleared and the fish is
        // not eaten. Each such use is counted in StatisticsTracker.pearlEffectiveUse.
        if (!attacking && !school.attackReady && state != EATEN) {
            base.InstaCooldown();
            StatisticsTracker.pearlEffectiveUse++;
            school.attackReady= true;
            SWIM_ANIM = "swim-smile";
            animSprite.Play("opening");
            animSprite.animationCompleteDelegate = FinishedOpening;
            emitter.emit = true;
        }
    }
}
