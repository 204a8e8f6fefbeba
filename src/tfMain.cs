/*
 * Acts as the entry component that builds the World and the four game modes in Awake and then
 * drives the current mode from Update. Mode changes follow one pattern: Close the current mode,
 * swap currentMode, set specialModeActive, then Open the new one. Input is turned into world
 * points and routed to the current mode as taps, double taps or drags. Game-over handling records
 * statistics, inserts the score into a ten-slot high score table kept in GamePrefs, and decides
 * whether to show the get-fish panel.
 */
using UnityEngine;

public class tfMain : MonoBehaviour
{
    
	/// <summary>
	/// Keys for the flag and the game counter that CheckCash uses to space out the get-fish panel.
	/// </summary>
	public const string CHECK_CASH_KEY = "checkCash";
	public const string CHECK_CASH_COUNT_KEY = "checkCashCount";

	// this is still the key frustum dimension. The controller special cases the window.
	public const float FRUSTUM_WIDTH = 800.0f;
	public const float FRUSTUM_HEIGHT = 480.0f;	

	// touch inputs
	private const int DOUBLE_TAP_DIST = 100;
	/// <summary>
	/// Two taps count as a double tap when they are less than 50 world units and 0.6 seconds apart.
	/// </summary>
	private const int DOUBLE_TAP_DIST_2 = 50;
	private const float DOUBLE_TAP_DELAY = 0.6f;
	
	private const string firstRunKey = "firstrun";
	
	private const string version11key = "v1.1";
	
	private const string betaHeader = "";
	private const string liveHeader = "live";
	
	
	/// <summary>
	/// Set by SetupCamera to half the horizontal overflow on screens wider than 3:2.
	/// </summary>
	public static float cameraXOffset = 0.0f;
	public static int WORLD_HEIGHT;
		
	public static bool paidMode = false;

	public World world;
	
	public static NormalMode normalMode;
	public static BackgroundMode backgroundMode;
	public static SpecialMode specialMode;
	public static StoreMode storeMode;

	/// <summary>
	/// Shared by every mode switch below; each switch calls Close on the old mode before Open on
	/// the new one.
	/// </summary>
	public static Mode currentMode;
	
	public static SoundManager soundManager;
    public static UIManager uiManager;

    public StatisticsTracker statisticsTracker;
	public ItemManager itemManager;
	public AchievementManager achievementManager;
	
	
	/// <summary>
	/// A true value suppresses world touches for one frame, since HandleInput resets it at the end
	/// of each call.
	/// </summary>
	public bool touchedUI = false;

	public static string prefsHeader = "";

    public static bool usingHeyZap = true;

	public string bundleID;

	private float currentTapTime = 0.0f;
	private float lastTapTime = 0.0f;
	private Vector3 screenTapPos = new Vector3(0.0f,0.0f,0.0f);
	/// <summary>
	/// Starting at (-500, -500) keeps the first real tap far from the stored previous position, so
	/// it cannot count as a double tap.
	/// </summary>
	private Vector2 currentTapPos = new Vector2(-500,-500);
	private Vector2 lastTapPos = new Vector2(0,0);
	
	private int screenWidth; 
	private int screenHeight; 
	private Camera refCamera;
	
	public bool live;

	public bool paused;
	public bool mobileMode;
	public bool developerMode;
	public bool freshStart;

	public static bool specialModeActive = false;
	public bool usingCloudStorage = false;

	// Use this for initialization
	private void Awake()
    {
		// The prefs header depends on the live flag, giving live and beta builds different header
		// values.
		prefsHeader = live? liveHeader : betaHeader;
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Handheld devices read touches and other devices read the mouse.
		mobileMode = SystemInfo.deviceType == DeviceType.Handheld;
		refCamera = Camera.mainCamera;
		SetupCamera();
		
		// The World is added here at runtime, so its Awake builds all pools before the modes below
		// are given a reference to it.
		world = gameObject.AddComponent<World>();
				
		normalMode = new NormalMode(world, this);
		backgroundMode = new BackgroundMode(world);
		specialMode = new SpecialMode(world, this);
		storeMode = new StoreMode(world);
		
		// The game opens in background mode; Update opens it once world.started is true.
		currentMode = backgroundMode;
		
		specialModeActive = false;
		
		itemManager = new ItemManager();
		
        statisticsTracker = new StatisticsTracker(world);
    	achievementManager = new AchievementManager(world);

        uiManager = new UIManager(world, this);
		soundManager = gameObject.GetComponent<SoundManager>();
		
		// A fresh start wipes all stored prefs before the first-run and currency checks run.
		if(freshStart) { 
			GamePrefs.DeleteAll();
		}
		
		if(developerMode) { 
			// Tops currency up to 100000, for example 2500 gets 97500 added; higher balances are
			// left alone.
			if(StatisticsTracker.GetCurrency() < 100000) {
				int offset =  100000 - StatisticsTracker.GetCurrency();
				StatisticsTracker.AddCurrency(offset);
			}
		}

		// first run
		if(GamePrefs.GetInt(firstRunKey, 0) == 0) {
			GamePrefs.SetInt(firstRunKey, 1);
			ItemManager.AddCount(ItemManager.FISH_DROP);
			GamePrefs.SetInt("Item1", ItemManager.FISH_DROP);
		}

		Resources.UnloadUnusedAssets ();

	}
	
	// Use this for initialization
	void Start ()
    {		
		uiManager.ShowMainMenu();
		soundManager.PlayMainTheme();
	}
	
	/// <summary>
	/// Destroys the World component added in Awake.
	/// </summary>
	void Destroy()
	{
		Destroy(world);
	}
	
	// Cleanly exit the application
	public static void ExitGracefully(bool exit) 
	{  
		// Quits only when exit is true; both paidMode branches call Application.Quit.
		if(exit) {
			if(paidMode) {
				Application.Quit();
			} else {
				Application.Quit();
			}
		}
	}
	
	/// <summary>
	/// Records the store visit, then closes the current mode before switching to the store,
	/// unpaused.
	/// </summary>
	public void LaunchStore() {
		StatisticsTracker.StoreOpened();
		uiManager.ShowStore();
		currentMode.Close();
		currentMode = storeMode;
		storeMode.paused = false;
		specialModeActive = false;
		currentMode.Open();
	}
	
	public void CloseStore() {
		uiManager.ShowMainMenu();
		currentMode.Close();
		currentMode = backgroundMode;
		specialModeActive = false;
		currentMode.Open();
	}
	
	public void StartGame() {
		currentMode.Close();
		currentMode = normalMode;
		specialModeActive = false;
		currentMode.Open();
		uiManager.ShowNormalModeHud();
		soundManager.PlayGameMusic();	
		achievementManager.GameStart();
	}
	
	public void StartSpecial() {
		// Leaving the store to play is recorded as a store close.
		if(currentMode == storeMode) {
			StatisticsTracker.StoreClosed();
		}
	
		// When the store was opened from the game over screen, the store closes and the game over
		// screen returns instead of a new game starting.
		if(uiManager.storeFromGameOver) {
			storeMode.Close();
			storeMode.ClearStore();
			storeMode.paused = true;
			uiManager.ShowGameOver();
		}
		else 
		{
			currentMode.Close();
			currentMode = specialMode;
			specialModeActive = true;
			currentMode.Open();
			uiManager.ShowNormalModeHud();
			soundManager.PlayGameMusic();
			achievementManager.GameStart();
		}
	}
	
	public void ResumeGame() {
		uiManager.Resume();
		paused = false;
		Time.timeScale = 1;	
	}

	//Frustum is 800x480
	//iPad and iphone both have 3:2 aspect ratio, so they will be fine
	//other devices are wider than 1;5:1, which means that would have
	//large black bars on the left and right
	//in order to prevent this, we need to make the camera fit to the
	//width of the screen and go off the frustum on the top and bottom 
	//if necessary
	private void SetupCamera() {
		// The aspect ratio decides the visible world height. With 16:9 (aspect about 1.78), height
		// = 534 and cameraXOffset = (1.78 * 534 - 800) / 2, about 75. With 4:3 (aspect 1.33),
		// height = 800 / 1.33 = 600.
		float aspect = ((float)Screen.width)/Screen.height;
		float height = 0;
		
		if(aspect > 1.5f) {
			//adjust width to fit the maximum aspect ratio
			//this means we will always scale to fit height first
			height = 534.0f;
			cameraXOffset = (aspect * height - FRUSTUM_WIDTH) * 0.5f;
		} else {
			//height will fit properly with no adjustments
			height = FRUSTUM_WIDTH/aspect;
		}
		
	//	assign to world size
		float yOffset = (FRUSTUM_HEIGHT-height) / 2.0f;
		
		GameObject ui = GameObject.Find("UI Root (2D)");
		
		UIRoot root = ui.GetComponent<UIRoot>();
		// The UI root uses the same height so the UI scales together with the world view.
		root.manualHeight = (int)height; 
		
		WORLD_HEIGHT = (int)height;
		
		Vector3 newPos = refCamera.transform.position;
		newPos.y -= yOffset;
		refCamera.transform.position = newPos;
		
		//clipping planes
		refCamera.orthographicSize = height / 2.0f;
	}
	
	/// <summary>
	/// Pausing only takes effect while special mode is active; the time scale of 0 is undone by
	/// ResumeGame, EndGame or RetryGame.
	/// </summary>
	public void PauseGame() {
		if(specialModeActive) {			
			uiManager.Pause();
			paused = true;
			Time.timeScale = 0;
		}
	}
	
	
	/// <summary>
	/// Shows an ad, records statistics and achievements, saves the score with an empty name, shows
	/// the game over screen and reports the score, then runs the cash check.
	/// </summary>
	public void GameOver(int score) {
		
		ChartBoostControl.GameOverAd();
		
		StatisticsTracker.GameFinished();
	
		achievementManager.GameOver();
	
		AddScore("", score);
		uiManager.ShowGameOver();
		SocialManager.GameOver(score);
		CheckCash();
	}
	
	public void CheckCash()
	{
		// The counter defaults to 4, so on a fresh install the first check resets the flag. After
		// the panel shows, the counter restarts at 0, climbs by one each game to 4, and the game
		// after that resets the flag again.
		int checkCashCount = GamePrefs.GetInt(CHECK_CASH_COUNT_KEY, 4);
		
		if(checkCashCount > 3) {
			
			GamePrefs.SetInt(CHECK_CASH_KEY, 0);
			
		} else {
			
			GamePrefs.SetInt(CHECK_CASH_COUNT_KEY, checkCashCount + 1);									
		}
		
		
		// new bank balance each game
		if(GamePrefs.GetBestInt( CHECK_CASH_KEY ) == 0 && StatisticsTracker.GetCurrency() > StoreManager.GetScaledCost(0) && GamePrefs.GetInt("fishPurchaseCount") < 6) {

			uiManager.ShowGetFishPanel();

			GamePrefs.SetInt(CHECK_CASH_KEY, 1);
			GamePrefs.SetInt(CHECK_CASH_COUNT_KEY, 0);	
		}
		
	}
	
	public void EndGame() {
		// Leaving special mode records the finished game, clears any pause and time-scale freeze,
		// and returns to background mode with the main theme; leaving the store only records the
		// store close.
		if(specialModeActive) {
			StatisticsTracker.GameFinished();
		
			achievementManager.GameOver();
		
			paused = false;
			Time.timeScale = 1;	
			
			currentMode.Close();
			currentMode = backgroundMode;
			specialModeActive = false;
			currentMode.Open();
			soundManager.PlayMainTheme();	
		} else if(currentMode == storeMode) {
			StatisticsTracker.StoreClosed();	
			currentMode.Close();
			currentMode = backgroundMode;
			currentMode.Open();
			specialModeActive = false;
		}
		uiManager.ShowMainMenu();
	}
	
	public void RetryGame() {
		StatisticsTracker.GameFinished();
	
		achievementManager.GameOver();

		if(paused)
			ResumeGame();
		soundManager.PlayGameMusic();	
		uiManager.ShowNormalModeHud();

		// Without a store detour, the same mode restarts through Close then Open; after a store
		// visit from game over, play switches to special mode.
		if(!uiManager.storeFromGameOver) {
			currentMode.Close();
			currentMode.Open();
		} else {
			currentMode.Close();
			currentMode = specialMode;
			specialModeActive = true;
			currentMode.Open();
			uiManager.ShowNormalModeHud();
			soundManager.PlayGameMusic();	
			achievementManager.GameStart();
		}
	}

	private void HandleInput() 
	{		
		// The Escape key goes to UI back handling and the Menu key to the UI menu handler.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			uiManager.Back();
		} else if(Input.GetKeyDown(KeyCode.Menu)) {
			uiManager.MenuPressed();
		}
		
		if(!touchedUI && !paused) {
			if(mobileMode) {
				// Every touch that begans or moves in this frame is sent on separately, so several
				// fingers can tap or drag in the same frame.
				for(int i = 0; i < Input.touches.Length; i++) {
					if(Input.touches[i].phase == TouchPhase.Began) {
						// Every began or moved touch reports its own position.
						TouchDown(Camera.mainCamera.ScreenToWorldPoint(Input.GetTouch(i).position));
					}
					else if(Input.touches[i].phase == TouchPhase.Moved) {
						TouchMove(Camera.mainCamera.ScreenToWorldPoint(Input.GetTouch(i).position));
					} 
				}
			} 
			else 
			{
				// The first frame of a mouse press counts as a tap, and each later frame while
				// held counts as a drag.
				if(Input.GetMouseButtonDown(0) ) 
				{
					TouchDown(refCamera.ScreenToWorldPoint(Input.mousePosition));
				}
				else if(Input.GetMouseButton(0) ) 
				{
					TouchMove(refCamera.ScreenToWorldPoint(Input.mousePosition));
				} 
			} 
		} 
		touchedUI = false;
	}
	
	// Update gets called once per frame
	void Update () {
		// Statistics update every frame even while paused, but the mode, UI and achievements do
		// not.
		HandleInput();
        
        statisticsTracker.Update(Time.deltaTime);

		// Until the current mode has started, it is opened once the World reports started.
		if(!currentMode.started) {
			if(world.started) {
				currentMode.Open();
			}
		} 
		else if(!paused)
		{
			float delta = Time.deltaTime;
			currentMode.Update(delta);
			uiManager.Update(delta);
		 	achievementManager.Update(delta);
		}
	}
	
	public bool IsDoubleTap(Vector2 firstTapPos, Vector2 secondTapPos, float firstTapTime, float secondTapTime) {
		// Taps 0.4 seconds and 30 units apart form a double tap; taps 0.7 seconds apart, or 60
		// units apart, do not.
		float timeDifference = secondTapTime - firstTapTime;
		
		float posDifference = Vector2.Distance(firstTapPos, secondTapPos);
		
		return timeDifference < DOUBLE_TAP_DELAY && posDifference < DOUBLE_TAP_DIST_2;
	}
	
	public void TouchMove(Vector2 mousePosition) {
		currentMode.TouchDragged(mousePosition);
	}
	
	public bool TouchDown(Vector2 mousePosition) {
		// The previous tap's position and time are shifted into the last-tap fields before the new
		// tap is stored, so the check compares consecutive taps.
		screenTapPos = mousePosition;
		lastTapPos = currentTapPos;
		lastTapTime = currentTapTime;
		currentTapPos = screenTapPos;
		currentTapTime = Time.time;
		
		if(IsDoubleTap(lastTapPos, currentTapPos, lastTapTime, currentTapTime)) {
			currentMode.DoubleTap(currentTapPos);
		} else {
			currentMode.SingleTap(currentTapPos);
		}

		// Always returns true.
		return true;
	}
	
    /// <summary>
    /// Inserts a score into a table of 10 ranked slots stored as "&lt;i&gt;HScore" and
    /// "&lt;i&gt;HScoreName". A higher score takes a slot and carries the displaced entry further
    /// down, while an equal score stays below existing entries, and whatever remains after slot 9
    /// is dropped.
    /// </summary>
    public void AddScore(string name, int score)
    {
        int scoreToAdd = score;
        string nameToAdd = name;
        for (int i = 0; i < 10; i++)
        {
            if (GamePrefs.HasKey(i + "HScore"))
            {
                if (GamePrefs.GetInt(i + "HScore") < scoreToAdd)
                {
                    int displacedScore = GamePrefs.GetInt(i + "HScore");
                    string displacedName = GamePrefs.GetString(i + "HScoreName");
                    GamePrefs.SetInt(i + "HScore", scoreToAdd);
                    GamePrefs.SetString(i + "HScoreName", nameToAdd);
                    scoreToAdd = displacedScore;
                    nameToAdd = displacedName;
                }
            }
            else
            {
                // An empty slot takes the carried entry, and the carry then becomes 0 with an
                // empty name. For example, adding 400 to [500, 300] gives [500, 400, 300] and
                // fills slots 3 to 9 with 0.
                GamePrefs.SetInt(i + "HScore", scoreToAdd);
                GamePrefs.SetString(i + "HScoreName", nameToAdd);
                scoreToAdd = 0;
                nameToAdd = "";
            }
        }
    }
}
