/*
 * Runs the main endless game mode. Open resets score, clock and flags and brings the school to 20
 * fish; each Update then shows finger hints until the first single tap, and after that adds score,
 * checks for game over and drives spawning. Spawning is a pipeline: UpdateSpawns fires on a timer
 * whose gap shrinks as world.time grows and pushes an attack code onto attackQueue. UpdateAttacks
 * then consumes the front code, either as one random predator or as a fixed pattern laid over the
 * six grid cells built by SetupSections. Close calls Gtfo on every enabled boat, shark and crab
 * and pops bubbles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NormalMode : Mode {

    /// <summary>
    /// Only the _2 distance is read; DoubleTap compares against it.
    /// </summary>
    private readonly int ALLOWED_DASH_DIST_FROM_SCHOOL = 15;
    private readonly int ALLOWED_DASH_DIST_FROM_SCHOOL_2 = 30;

    private readonly int DASH_COOLDOWN_DURATION = 3;
    private readonly float SPAWN_PADDING = 300;
    private readonly int RANDOM_RANGE = 100;
    private readonly int INITIAL_FISH_COUNT = 20;
    private readonly int EQUATION_SWAP_TIME = 120;

    private readonly int BLUE_BUBBLES = 3;

    #region New Bubbles
    private readonly int BUBBLE_LIMIT = 5;
    private readonly int BUBBLE_FISH_LIMIT = 5;
    private readonly int BUBBLE_SPAWN_DEPTH = 200;
    private readonly int BUBBLE_TIME_MIN = 30;
    private readonly int BUBBLE_TIME_MAX = 45;

    private readonly int BASE_MULTIPLIER = 100;
    private readonly int BUBBLE_BONUS = 500;

    #endregion

    /// <summary>
    /// World time after which the next dash is allowed. A dash at time 10 blocks further dashes
    /// until after 13.
    /// </summary>
    private float dashReadyTime;

    /// <summary>
    /// World time at which UpdateSpawns next enqueues an attack code. Open sets it to zero, so the
    /// first check after the tutorial passes at once.
    /// </summary>
    private float nextSpawnTime;
    private float nextBubbleTime;
    private float nextScoreTime;
    /// <summary>
    /// Reset to 50 on each Open and never read.
    /// </summary>
    private int chanceToSpawnBoat;

    private bool tutorialFinished;
    /// <summary>
    /// Corner of the previous finger hint, stored before the random jitter so TouchTutorial can
    /// compare whole corners.
    /// </summary>
    private Vector2 lastFingerPos;
    /// <summary>
    /// Seconds since the last finger hint; a new hint appears once this exceeds NEXT_TOUCH_TIME.
    /// </summary>
    private float touchTipTimer;
    /// <summary>
    /// Hint counter: reaching 1 gives a tap hint, reaching 2 gives a double-tap hint and resets to
    /// 0, so the hints alternate.
    /// </summary>
    private float touchCount;
    bool test;
    /// <summary>
    /// Cells of a 3x2 screen grid, indices 0-2 in the top row and 3-5 in the bottom row, filled
    /// once by SetupSections.
    /// </summary>
    private Square[] sections;
    /// <summary>
    /// Pending attack codes, oldest first: 0 means one random predator and 1-5 mean patterns A to
    /// E. UpdateSpawns caps it at ATTACK_QUEUE_SIZE entries.
    /// </summary>
    private List<int> attackQueue;
    private tfMain main;
    /// <summary>
    /// Set by GameOver so Update ends the run only once while no fish remain.
    /// </summary>
    public bool isGameOver;

    #region Attacks

    private const int TARGET_PADDING = 30;
    private const int SPAWN_DIRECTIONS = 3;

    private const int SPAWN_BOTTOM = 0;
    private const int SPAWN_RIGHT = 1;
    private const int SPAWN_LEFT = 2;

    private const int ATTACK_RANDOM = 0;
    private const int ATTACK_A = 1;
    private const int ATTACK_B = 2;
    private const int ATTACK_C = 3;
    private const int ATTACK_D = 4;
    private const int ATTACK_E = 5;

    private const int MAX_PATTERNS = 2;
    private const int ATTACK_QUEUE_SIZE = 5;

    private const int TUTORIAL_X_MIN = 200;
    private const int TUTORIAL_X_MAX = 600;
    private const int TUTORIAL_Y_MIN = 100;
    private const int TUTORIAL_Y_MAX = 300;
    private const int TOUCH_PADDING = 20;
    private const int NEXT_TOUCH_TIME = 4;

    #endregion

    public NormalMode(World worldRef, tfMain mainRef) : base(worldRef)
    {
        touchCount = 0f;
        touchTipTimer = NEXT_TOUCH_TIME;
        this.takesInput = true;
        this.dashReadyTime = 0f;
        this.nextScoreTime = 0f;
        this.nextBubbleTime = 5f;
        this.tutorialFinished = false;
        this.lastFingerPos = new Vector2();
        this.sections = new Square[6];
        SetupSections();
        this.attackQueue = new List<int>(ATTACK_QUEUE_SIZE);
        this.main = mainRef;
    }

    public override void Open()
    {
        this.tutorialFinished = false;
        touchCount = 0f;
        // Starting at 1 rather than NEXT_TOUCH_TIME makes the first hint of a run wait about three
        // seconds.
        touchTipTimer = 1f;
        world.time = 0;

        Mode.score = 0;
        this.nextBubbleTime = UnityEngine.Random.Range(15, 30);
        this.isGameOver = false;

        this.nextSpawnTime = 0;
        this.nextScoreTime = 0;

        this.chanceToSpawnBoat = 50;
        this.dashReadyTime = 0;

        // Brings the school to exactly INITIAL_FISH_COUNT. The removal loop counts with i, not the
        // live count, so 23 fish gives exactly three RemoveFish calls.
        if (world.activeSchool.fishies.Count < INITIAL_FISH_COUNT)
        {
            PopulateWorld();
        }
        else
        {
            for (int i = world.activeSchool.fishies.Count; i > INITIAL_FISH_COUNT; i--) {
                world.RemoveFish();
            }
        }

        // Pop leaves the bubble in enabledBubbles until its counter fades, so each index is popped.
        for (int bubbleI = 0; bubbleI < world.enabledBubbles.Count; bubbleI++) {
            world.enabledBubbles[bubbleI].Pop(false);
        }
        
        world.activeSchool.ChangeState(Fish.FLOCK);
                
        AchievementManager.Reset();
        world.activeSchool.speedEnabled = true;
        StatisticsTracker.GameStart();
        this.started = true;
    }

    public override void Close()
    {
		for (int i = 0; i < this.world.enabledBoats.Count; i++) {
			this.world.enabledBoats[i].Gtfo();
		}

		for (int i = this.world.enabledSharks.Count - 1; i >= 0; i--) {
			this.world.enabledSharks[i].Gtfo();
		}

        for (int i = 0; i < this.world.enabledCrabs.Count; i++) {
            this.world.enabledCrabs[i].Gtfo();
        }

        for (int i = 0; i < this.world.enabledBubbles.Count; i++) {
            this.world.enabledBubbles[i].Pop(false);
        }
        
        world.activeSchool.speedEnabled = false;
    }

    public override void DoubleTap(Vector2 currentTapPos)
    {
        // Both conditions must hold. A double tap during cooldown or within 30 units of the school
        // centre does nothing and does not restart the cooldown.
        if (this.world.time > this.dashReadyTime && Vector2.Distance(currentTapPos, world.activeSchool.centre) > ALLOWED_DASH_DIST_FROM_SCHOOL_2) 
        {
            this.dashReadyTime = this.world.time + DASH_COOLDOWN_DURATION;
            world.activeSchool.ChangeState(Fish.DASH);
        }
    }

    protected override void GameOver()
    {
		this.isGameOver = true;
        // Final time and score are copied into StatisticsTracker before the score is handed to
        // main.
        StatisticsTracker.aliveTime = world.time;
        StatisticsTracker.score = Mode.score;
        this.main.GameOver(Mode.score);
    }

    /// <summary>
    /// Returns an absolute world time. The gap is 6 - t/40 before 120 seconds and 7 - t/30
    /// afterwards, floored at 1. At t = 80 the gap is 4, giving 84; at t = 120 it is 3, giving 123;
    /// from t = 180 on it stays at 1.
    /// </summary>
    private float GetNextSpawnTime() {
        float bonusTime = 0;
        if (world.time < EQUATION_SWAP_TIME) {
            bonusTime = (-world.time / 40) + 6;
        }
        else if (world.time > 2) {
            bonusTime = (-world.time / 30) + 7;
        }
        if (bonusTime < 1f) {
            bonusTime = 1f;
        }

        return bonusTime + world.time;
    }

    private float GetSpawnSpeed() {
        // Predator speed grows by 1.5 per second of play, plus 50 and up to 40 at random. At t =
        // 20 it falls between 80 and 120.
        return (1.5f * world.time) + 50 + UnityEngine.Random.Range(0f, 40f);
    }

    private float GetBubbleSpeed() {
        // Bubble speed grows by 0.2 per second, plus 25 and up to 15 at random. At t = 50 it falls
        // between 35 and 50.
        return (0.2f * world.time) + 25 + UnityEngine.Random.Range(0f, 15f);
    }

    /// <summary>
    /// Cap on live predators: one at the start, one more every 5 seconds, held at 30 from t = 145.
    /// For example, t = 12 gives floor(3.4) = 3.
    /// </summary>
    private int GetMaxOnScreen() {
        int n = Mathf.FloorToInt(0.2f * world.time + 1);

        if (n > 30) {
            n = 30;
        }

        return n;
    }

    /// <summary>
    /// Places each missing fish offscreen, either below y = 0 by up to SPAWN_PADDING or beyond the
    /// right or left edge at a random height.
    /// </summary>
    private void PopulateWorld() {
        int height = World.SEA_HEIGHT;
        int width = World.WIDTH;

        for (int i = world.activeSchool.fishies.Count; i < INITIAL_FISH_COUNT; i++) {
            switch (UnityEngine.Random.Range(0, 3)) {
                case 0: // bottom
                    world.DeployFish(UnityEngine.Random.Range(0, width), -UnityEngine.Random.Range(0.0f, SPAWN_PADDING));
                    break;
                case 1: // right
                    world.DeployFish(width + UnityEngine.Random.Range(0.0f, SPAWN_PADDING), UnityEngine.Random.Range(0, height));
                    break;
                case 2: // left
                    world.DeployFish(-UnityEngine.Random.Range(0.0f, SPAWN_PADDING), UnityEngine.Random.Range(0, height));
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Builds a 3x2 grid of 268 by 186 cells whose x and y the attack methods read as centres.
    /// Together the cells cover x 0-804 and y 0-372, with row centres at y 279 (top) and 93
    /// (bottom).
    /// </summary>
    private void SetupSections() {
        int sectionWidth = 268;
        int sectionHeight = 186;

        this.sections[0] = new Square(134, 279, sectionWidth, sectionHeight);
        this.sections[1] = new Square(402, 279, sectionWidth, sectionHeight);
        this.sections[2] = new Square(670, 279, sectionWidth, sectionHeight);

        this.sections[3] = new Square(134, 93, sectionWidth, sectionHeight);
        this.sections[4] = new Square(402, 93, sectionWidth, sectionHeight);
        this.sections[5] = new Square(670, 93, sectionWidth, sectionHeight);
        
    }

    /// <summary>
    /// Spreads count sharks evenly over the height of sections[row], each with about 15 units of
    /// jitter and a random direction. For row 0 and count 2, y starts at 186 and the spacing is 62,
    /// so the sharks run near 248 and 310.
    /// </summary>
    private void HorizontalAttack(int count, int row) {
        float y = sections[row].y - sections[row].height/2;
        float spacing = sections[row].height/(count + 1);
        y += spacing;
        bool goingRight;
        for (int i = 0; i < count; i++) {
            float temp = UnityEngine.Random.Range(-15, 15);
            goingRight = (1 == UnityEngine.Random.Range(0, 2)); 
            world.DeployShark(goingRight, GetSpawnSpeed(), Shark.ATTACK_SECTION, y + temp);
            y += spacing;
        }
    }

    /// <summary>
    /// Spaces boats the same way across the width of sections[column]. One boat in cell 0 gets
    /// spacing 268/2 = 134 and lands near x 134, the cell centre.
    /// </summary>
    private void VerticalAttack(int count, int column) {
        float x = sections[column].x - sections[column].width/2;
        float spacing = sections[column].width/(count + 1);
        x += spacing;
        bool goingUp;
        for (int i = 0; i < count; i++) {
            float temp = UnityEngine.Random.Range(-15, 15);
            goingUp = (1 == UnityEngine.Random.Range(0, 2)); 
            world.DeployBoat(goingUp, x + temp, GetSpawnSpeed(), Boat.TO_WAYPOINT);
            x += spacing;
        }
    }

    /// <summary>
    /// Places crabs along the width of the chosen cell; only indices 0-2 are passed.
    /// </summary>
    private void AttackBottomSection(int index, int count) {
		float x = sections[index].x - sections[index].width/2;
        float spacing = sections[index].width/(count + 1);
        x += spacing;
        bool goingUp;
        for (int i = 0; i < count; i++) {
            float temp = UnityEngine.Random.Range(-15, 15);
            goingUp = (1 == UnityEngine.Random.Range(0, 2)); 
            world.DeployCrab(goingUp, x + temp, GetSpawnSpeed(), Crab.WALK);
            x += spacing;
        }
    }

    /// <summary>
    /// Pattern A sends one crab in each top-row column and two sharks across the top row.
    /// </summary>
    private void PatternA() {
        AttackBottomSection(0, 1);
        AttackBottomSection(1, 1);
        AttackBottomSection(2, 1);
        HorizontalAttack(2, 0);
    }

    /// <summary>
    /// Pattern B sends a boat down each column plus one shark aimed at the school's height.
    /// </summary>
    private void PatternB() {
        VerticalAttack(1, 0);
        VerticalAttack(1, 1);
        VerticalAttack(1, 2);
        SpawnShark();
    }

    private void PatternC() {
        VerticalAttack(1, 0);
        AttackBottomSection(1, 1);
        VerticalAttack(1, 2);
        SpawnShark();
    }

    /// <summary>
    /// Pattern D sends two sharks through the top row's height and one through the bottom row's.
    /// </summary>
    private void PatternD() {
        HorizontalAttack(2, 0);
        HorizontalAttack(1, 3);
    }

    private void PatternE() {
        VerticalAttack(1, 0);
        VerticalAttack(1, 2);
        HorizontalAttack(1, 1);
        AttackBottomSection(1, 1);
    }

    /// <summary>
    /// Spawns the predator type with strictly the fewest live members; any tie for fewest keeps the
    /// random pick. Crabs 1, sharks 2, boats 3 gives a crab; crabs 1, sharks 1, boats 3 stays
    /// random.
    /// </summary>
    private void RandomAttack() {
        int c = world.enabledCrabs.Count;
        int s = world.enabledSharks.Count;
        int b = world.enabledBoats.Count;

        int choice = UnityEngine.Random.Range(0, 3);

        if (c < s && c < b) {
            choice = 0;
        }
        else if (s < c && s < b) {
            choice = 1;
        }
        else if (b < c && b < s) {
            choice = 2;
        }
          
        switch (choice) {
            case 0:
                SpawnCrab();
                break;
            case 1:
                SpawnShark();
                break;
            case 2:
                SpawnBoat();
                break;
            default:
                break;
        }
    }

    public override void TouchDragged(Vector2 touchDraggedTapPos)
    {
        world.TouchDragged(touchDraggedTapPos);
    }

    public override void SingleTap(Vector2 singleTapPos)
    {
        // The first single tap ends the tutorial. It cancels any finger hint still showing and
        // zeroes world.time, so scoring, spawn timers and the difficulty curves all count from
        // this tap.
        world.SingleTap(singleTapPos);

        if(! tutorialFinished)
        {
            if(world.finger.active)
            {
                world.finger.Cancel();
            }
            tutorialFinished = true;
            world.time = 0f;
        }

        // A tap returns the school to flocking except during a dash, so tapping cannot cut a dash
        // short.
        if (world.activeSchool.state != Fish.DASH)
        {
		    world.activeSchool.ChangeState(Fish.FLOCK);
        }
	}

    private void SpawnBoat() {
        float x = (UnityEngine.Random.Range(TARGET_PADDING, World.WIDTH - TARGET_PADDING));
		bool goingUp = (0 == UnityEngine.Random.Range(0, 2));
		world.DeployBoat(goingUp, x, GetSpawnSpeed(), Boat.TO_WAYPOINT);
    }

    private void SpawnCrab() {
        float x = (UnityEngine.Random.Range(TARGET_PADDING, World.WIDTH - TARGET_PADDING));
        bool goingUp = (0 == UnityEngine.Random.Range(0, 2));
        world.DeployCrab(goingUp, x, GetSpawnSpeed(), Crab.WALK);
    }

    /// <summary>
    /// Releases BUBBLE_FISH_LIMIT (5) scattering fish at the bubble's position.
    /// </summary>
    private void SpawnFishAtBubble(Bubble bubble) {
        int spawnCount = BUBBLE_FISH_LIMIT;

        for (int i = 0; i < spawnCount; i ++) {
            world.DeployFish(bubble.position.x, bubble.position.y, Fish.SCATTER);
        }
    }

    public void SpawnFishBubble() {
        // x keeps one bubble diameter clear of each side, and y starts between one diameter and
        // BUBBLE_SPAWN_DEPTH below zero. Both are truncated to int for DeployBubble.
        float x = UnityEngine.Random.Range(Bubble.DIAMETER, World.WIDTH - Bubble.DIAMETER );
        float y = -UnityEngine.Random.Range(Bubble.DIAMETER, BUBBLE_SPAWN_DEPTH);
        world.DeployBubble(Bubble.FISH, GetBubbleSpeed(), (int)x, (int)y);

    }

    private void SpawnShark() {
        // Range(0, 11) yields 0-10, so the flag is true for 5 of 11 outcomes. The shark is aimed
        // at the school's current height.
        bool goingLeft = (UnityEngine.Random.Range(0, 11) > 5);
        world.DeployShark(goingLeft,
                          GetSpawnSpeed(),
                          Shark.ATTACK_FISH,
                          world.activeSchool.centre.y);
    }

    /// <summary>
    /// Each time the timer passes NEXT_TOUCH_TIME, shows one hint at a corner of the 200-600 by
    /// 100-300 box and restarts the timer. Each axis takes its larger value two times in three, and
    /// up to five redraws try to avoid repeating the previous corner.
    /// </summary>
    private void TouchTutorial(float delta) {
        if(touchTipTimer > NEXT_TOUCH_TIME) {
            touchCount++;
            int redraws = 0;
            float x = UnityEngine.Random.Range(0, 3) > 0 ? TUTORIAL_X_MAX : TUTORIAL_X_MIN;
            float y = UnityEngine.Random.Range(0, 3) > 0 ? TUTORIAL_Y_MAX : TUTORIAL_Y_MIN;

            while(x == lastFingerPos.x && y == lastFingerPos.y && redraws < 5) {
                redraws++;
                x = UnityEngine.Random.Range(0, 3) > 0 ? TUTORIAL_X_MAX : TUTORIAL_X_MIN;
                y = UnityEngine.Random.Range(0, 3) > 0 ? TUTORIAL_Y_MAX : TUTORIAL_Y_MIN;
            }

            lastFingerPos.Set(x, y);
            // The jitter of about 20 units is applied after the corner is stored, so it never
            // affects the repeat check.
            x += UnityEngine.Random.Range(-TOUCH_PADDING, TOUCH_PADDING);
            y += UnityEngine.Random.Range(-TOUCH_PADDING, TOUCH_PADDING);

            if(touchCount < 2) {
                world.DeployFinger(Finger.TAPPING, x, y);
            }
            else {
                world.DeployFinger(Finger.DOUBLE_TAP, x, y);
                touchCount = 0;
            }

            touchTipTimer = 0;
        }

        touchTipTimer += delta;
    }

    public override void TouchUp(Vector2 touchUpPos) { }

    public override void Update(float delta)
    {        
        // Until the first tap only hints run; there is no scoring, spawning, game over or cleanup.
        if (!tutorialFinished) {
            TouchTutorial(delta);
        }
        else {
            if (world.enabledFish.Count > 0) {
                // Score ticks once per accumulated second, adding 100 plus the live fish count, so
                // 20 fish give 120. Any time beyond one second is dropped when the timer resets to
                // zero.
                nextScoreTime += delta;
                if (nextScoreTime > 1) {
                    Mode.score += (BASE_MULTIPLIER + world.enabledFish.Count);

                    nextScoreTime = 0;
                }
                world.collisionManager.CatchFishInPredators();
                UpdateSpawns();
            }
            else if (!isGameOver) {
                this.GameOver();
            }

            // Cleanup of bubbles and out-of-bounds predators keeps running after game over.
            world.collisionManager.RemoveBubblesOutOfWater();

            world.collisionManager.RemoveBoatsOutOfBounds();
            world.collisionManager.RemoveSharksOutOfBounds();
            world.collisionManager.RemoveCrabsOutOfBounds();
        }
    }

    private void UpdateAttacks() {


        // Nothing spawns while live predators reach GetMaxOnScreen. A pattern also needs at most 2
        // + max/3 live predators; a cap of 9 allows one only at 5 or fewer. Until then the pattern
        // stays at the front and blocks every entry behind it.
        int liveCount = world.enabledBoats.Count + world.enabledSharks.Count + world.enabledCrabs.Count;
        if (liveCount < GetMaxOnScreen()) {
            // Indexes the front without checking the count; the only caller adds an entry
            // just before calling.
            if (attackQueue[0] == ATTACK_RANDOM) {
                RandomAttack();
                attackQueue.RemoveAt(0);
            }
            else if (liveCount <= 2 + Mathf.Floor(GetMaxOnScreen()/3)) {
                switch (attackQueue[0]) {
                    case ATTACK_A:
                        PatternA();
                        break;
                    case ATTACK_B:
                        PatternB();
                        break;
                    case ATTACK_C:
                        PatternC();
                        break;
                    case ATTACK_D:
                        PatternD();
                        break;
                    case ATTACK_E:
                        PatternE();
                        break;
                    default:
                        break;
                }
                attackQueue.RemoveAt(0);
            }
        }
    }

    private void UpdateSpawns() {
        if (world.time > nextSpawnTime) {
            // The next spawn time is set before enqueuing, so the gap follows the current time.
            nextSpawnTime = GetNextSpawnTime();
            
                // Only k == 0, one draw in five, can yield a pattern. It also needs more than 20
                // seconds of play and fewer than MAX_PATTERNS patterns already queued; otherwise j
                // stays 0 for a random attack.
                int k = UnityEngine.Random.Range(0, 5);
                int j = 0;

                if (k == ATTACK_RANDOM) {
                    int count = 0;
                    for (int i = 0; i < attackQueue.Count; i++) {
                        if (attackQueue[i] != ATTACK_RANDOM) {
                            count++;
                        }
                    }
                    if (count < MAX_PATTERNS && world.time > 20) {
                        // The int overload of Range excludes its max, so the + 1 gives codes 1-5.
                        j = UnityEngine.Random.Range(ATTACK_A, ATTACK_E + 1);
                    }
                    else {
                        j = ATTACK_RANDOM;
                    }
                }
                
                // When the queue is full the new code is dropped, but UpdateAttacks still runs on
                // the existing front.
                if (attackQueue.Count < ATTACK_QUEUE_SIZE) {
                    attackQueue.Add(j);
                }

                UpdateAttacks();
        }
    }
}
