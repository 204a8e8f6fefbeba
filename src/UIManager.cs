/*
 * Builds every menu panel and prompt once, parents them under the Anchor object, hides them, and
 * then moves between screens by toggling their active state. A stack records the navigation: the
 * show methods hide the current top, activate a panel and push it, while Back and Resume hide and
 * pop. Prompts such as loading, purchase outcome, swap and news feed are activated on top without
 * being pushed, so Back checks two of them before it looks at the stack. Update takes a time delta
 * and, while the HUD is active, refreshes HUD labels only when values change and animates the
 * fish-loss counter and the stay-alive banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/*
 * The UIManager class is responsible for handling the logic behind all the menus in the game.
 */
public class UIManager
{
   /// <summary>
   /// Navigation history of panels. Back, MenuPressed, IsHudActive, ShowStore and the other show
   /// methods treat its top as the current screen. Peek on an empty stack throws, so a panel must
   /// be pushed before those calls.
   /// </summary>
   private Stack<GameObject> uiStack;
   World world;
   tfMain main;
   public UILabel bubbleCount;
   public UILabel fishCount;
   public UILabel score;
   public UILabel coins;
   public UILabel[] elements;
   public bool paused;
   public bool touchedUI;

   GameObject mainMenu;
   GameObject anchor;
   GameObject gameHUD;
   GameObject pauseMenu;
   GameObject settingsMenu;
   GameObject gameOverMenu;
   GameObject stayAlivePanel;
   GameObject storePanel;
   GameObject processingPanel;
   GameObject transactionOutcomePanel;
   GameObject socialLoginPanel;
   GameObject noFundsPanel;
   GameObject achievementPanel;
   GameObject infoPanel;
   GameObject swapPanel;
   GameObject newsFeedPanel;
   GameObject chartboostPanel;
   GameObject gpgPanel;
   GameObject getFishPanel;
   public UILabel transactionOutcomeLine1;
   public UILabel transactionOutcomeLine2;
   UILabel newsFeedLabel;
   HudMenu hudMenu;
   GameObject fishCounter;
   Transform fishCounterTransform;
   tk2dTextMesh fishCounterText;
   UISprite stayAlive;
   Transform stayAliveTransform;
   /// <summary>
   /// Last values written to the HUD labels. UpdateGameHud rewrites a label only when the live
   /// value differs, and prevFishCount also gives the number of fish just lost.
   /// </summary>
   int prevFishCount;
   /// <summary>
   /// Running total shown by the floating loss counter. It resets only when the counter is inactive
   /// at the moment a new loss arrives.
   /// </summary>
   int lossCount;
   int prevScore;
   int prevBubbleCount;
   int prevCoins;
   public bool testFlightEnabled;
   /// <summary>
   /// Animation state for the stay-alive banner. ShowNormalModeHud resets the scale to zero and the
   /// alpha to 2; UpdateGameHud grows the banner and then fades it.
   /// </summary>
   Color stayAliveColor = new Color(1,1,1,1);
   Vector3 stayAliveScale = new Vector3(0,0,1);

   /// <summary>
   /// Colour pairs for the counter text's two colour fields. Only rgb is set in the constructor;
   /// alpha is assigned when the counter is shown.
   /// </summary>
   Color gainColor = new Color(1,1,1,0);
   Color gainColor2 = new Color(1,1,1,0);
   Color lossColor = new Color(1,1,1,0);
   Color lossColor2 = new Color(1,1,1,0);
   Color countColor = new Color(1,1,1,0);
   Color countColor2 = new Color(1,1,1,0);
   /// <summary>
   /// Scratch vector shared by the constructor, for prompt positions, and by UpdateLossGainCounter,
   /// for the counter position.
   /// </summary>
   Vector3 temp = new Vector3(0,0,0);

   /// <summary>
   /// ShowStore sets this to true when anything other than the main menu was on top; ShowMainMenu
   /// clears it.
   /// </summary>
   public bool storeFromGameOver;

   // Constructor
   public UIManager(World refWorld, tfMain refMain)
   {
      paused = false;
      main = refMain;
      world = refWorld;
      //Make a new List to store
      uiStack = new Stack<GameObject>(5);

      //Anchor
      anchor = GameObject.Find("Anchor");

      //Instatiate prefabs from the assets folder.
      // --- MAIN MENU ---
      if(Camera.mainCamera.GetComponent<tfMain>().developerMode)
         mainMenu = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-MainMenu-Beta"));
      else
      {
         mainMenu = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-MainMenu"));
         if(mainMenu == null)
            mainMenu = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-MainMenu"));
      }
      
      // Assigning a parent keeps the world scale and changes the local scale, so every panel is
      // reset to unit local scale after it is reparented under Anchor.
      mainMenu.transform.parent = anchor.transform;
      mainMenu.transform.localScale = new Vector3(1,1,1);
      // Panels start inactive and are turned on only through DisplayPanel or direct activation.
      mainMenu.SetActiveRecursively(false);

      // --- PAUSE MENU---
      pauseMenu = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-Pause"));
      pauseMenu.transform.parent = anchor.transform;
      pauseMenu.transform.localScale = new Vector3(1,1,1);
      pauseMenu.SetActiveRecursively(false);

      // --- SETTINGS ---
      settingsMenu = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-Settings"));
      settingsMenu.transform.parent = anchor.transform;
      settingsMenu.transform.localScale = new Vector3(1,1,1);
      settingsMenu.SetActiveRecursively(false);
      
      // --- GAME OVER ---
      if(gameOverMenu == null)
         gameOverMenu = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-GameOver-Social"));

      gameOverMenu.transform.parent = anchor.transform;
      gameOverMenu.transform.localScale = new Vector3(1,1,1);
      gameOverMenu.SetActiveRecursively(false);
      
      // --- GAME HUD ---
      gameHUD = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-HUD-CoinsAndScore"));
      gameHUD.transform.parent = anchor.transform;
      gameHUD.transform.localScale = new Vector3(1,1,1);
      hudMenu = gameHUD.GetComponent<HudMenu>();
      // These child names must match the HUD prefab's hierarchy exactly. A missing child makes
      // Find return null, and the next call on it throws.
      score = gameHUD.transform.Find("Top").Find("Left").Find("Label(Score)").GetComponent<UILabel>();
      coins = gameHUD.transform.Find("Top").Find("Left").Find("Label(Coin)").GetComponent<UILabel>();
      fishCount = gameHUD.transform.Find("Top").Find("Left").Find("Label(FishCount)").GetComponent<UILabel>();
      gameHUD.SetActiveRecursively(false);
      
      // --- STORE ---
      storePanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-Store"));
      storePanel.transform.parent = anchor.transform;
      storePanel.transform.localScale = new Vector3(1,1,1);
      storePanel.SetActiveRecursively(false);

      // --- ACHIEVEMENTS ---
      if(achievementPanel == null)
         achievementPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-Achievement"));
      achievementPanel.transform.parent = anchor.transform;
      achievementPanel.transform.localScale = new Vector3(1,1,1);
      achievementPanel.SetActiveRecursively(false);

      // --- INFO ---
      infoPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Panel-Credits"));
      infoPanel.transform.parent = anchor.transform;
      infoPanel.transform.localScale = new Vector3(1,1,1);
      infoPanel.SetActiveRecursively(false);

      //---- SOCIAL PROMPT ----
      socialLoginPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-Social-TwitterLogin"));
      socialLoginPanel.transform.parent = anchor.transform;
      socialLoginPanel.transform.localScale = new Vector3(1,1,1);
      socialLoginPanel.SetActiveRecursively(false);

      // 'SWAP-OUT' PROMPT ----
      fishCounter = (GameObject)GameObject.Instantiate(Resources.Load("Asset-Prompt-Text"));
      fishCounterTransform = fishCounter.transform;
      fishCounterText = fishCounter.GetComponentInChildren<tk2dTextMesh>();
      fishCounter.SetActiveRecursively(false);

      // 'STAY ALIVE PROMPT;
      stayAlivePanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-StayAlive"));
      stayAlivePanel.transform.parent = anchor.transform;
      stayAlivePanel.transform.localScale = new Vector3(1,1,1);
      stayAlive = stayAlivePanel.GetComponentInChildren<UISprite>();
      stayAliveTransform = stayAlive.transform;
      stayAlivePanel.SetActiveRecursively(false);

      //THIRD PARTY CORRIDOS
      processingPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-IAP-ProcessingRequest"));
      processingPanel.transform.parent = anchor.transform;
      processingPanel.transform.localScale = new Vector3(1,1,1);
      // Prompts are moved to local z = -400, while the stacked panels keep the position they get
      // from their prefab.
      temp.Set(0,0,-400);
      processingPanel.transform.localPosition = temp;
      processingPanel.SetActiveRecursively(false);

      chartboostPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-Chartboost"));
      chartboostPanel.transform.parent = anchor.transform;
      chartboostPanel.transform.localScale = new Vector3(1,1,1);
      temp.Set(0,0,-400);
      chartboostPanel.transform.localPosition = temp;
      chartboostPanel.SetActiveRecursively(false);

      noFundsPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-IAP-InsufficientFunds"));
      noFundsPanel.transform.parent = anchor.transform;
      noFundsPanel.transform.localScale = new Vector3(1,1,1);
      temp.Set(0,0,-400);
      noFundsPanel.transform.localPosition = temp;
      noFundsPanel.SetActiveRecursively(false);

      transactionOutcomePanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-IAP-TransactionOutcome"));
      transactionOutcomePanel.transform.parent = anchor.transform;
      transactionOutcomePanel.transform.localScale = new Vector3(1,1,1);
      temp.Set(0,0,-400);
      transactionOutcomePanel.transform.localPosition = temp;
      // Both outcome labels are found by fixed child paths; ShowSocialTransactionOutcome and
      // ShowIAPTransactionOutcome write their text.
      transactionOutcomeLine1 = transactionOutcomePanel.transform.FindChild("Middle").FindChild("TopLine").GetComponent<UILabel>();
      transactionOutcomeLine2 = transactionOutcomePanel.transform.FindChild("Middle").FindChild("BottomLine").GetComponent<UILabel>();
      transactionOutcomePanel.SetActiveRecursively(false);


      swapPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-Fish-Swapout"));
      swapPanel.transform.parent = anchor.transform;
      swapPanel.transform.localScale = new Vector3(1,1,1);
      temp.Set(0,0,-400);
      swapPanel.transform.localPosition = temp;
      swapPanel.SetActiveRecursively(false);

      newsFeedPanel= (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-NewsFeed-WhatsNew"));
      newsFeedPanel.transform.parent = anchor.transform;
      newsFeedPanel.transform.localScale = new Vector3(1,1,1);
      temp.Set(0,0,-400);
      newsFeedPanel.transform.localPosition = temp;
      // A fixed four-level path into the news feed prefab; any rename in the prefab makes this
      // constructor throw.
      newsFeedLabel = newsFeedPanel.transform.FindChild("Middle").FindChild("NewsFeed").FindChild("DraggableCredits").FindChild("FeedContent").GetComponent<UILabel>();
      newsFeedPanel.SetActiveRecursively(false);

      gpgPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-GPG-Init"));
      gpgPanel.transform.parent = anchor.transform;
      gpgPanel.transform.localScale = new Vector3(1,1,1);
      temp.Set(0,0,-400);
      gpgPanel.transform.localPosition = temp;
      gpgPanel.SetActiveRecursively(false);

      getFishPanel = (GameObject)GameObject.Instantiate(Resources.Load("GUI-Prompt-GetFish"));
      getFishPanel.transform.parent = anchor.transform;
      getFishPanel.transform.localScale = new Vector3(1,1,1);
      temp.Set(0,0,-400);
      getFishPanel.transform.localPosition = temp;
      getFishPanel.SetActiveRecursively(false);

      //Setup colour content.
      gainColor2.r = 0.80392157f;
      gainColor2.g = 0.88627451f;
      gainColor2.b = 0.45882353f;
      gainColor.r = 0.24705882f;
      gainColor.g = 0.93333334f;
      gainColor.b = 0.38431373f;

      lossColor2.r = 0.88627451f;
      lossColor2.g = 0.55686280f;
      lossColor2.b = 0.45882353f;
      lossColor.r = 0.93333334f;
      lossColor.g = 0.24705882f;
      lossColor.b = 0.24705882f;

      testFlightEnabled = false;
   }

   /// <summary>
   /// The pause menu is pushed on top of the HUD without hiding the HUD, so the stack then reads
   /// HUD, then pause.
   /// </summary>
   public void Pause()
   {
      //Indicate that the game is paused.
      paused = true;
      DisplayPanel(pauseMenu);
      uiStack.Push(pauseMenu);
   }

   public void Resume()
   {
      //Indicate that the game is no longer paused.
      paused = false;
      HidePanel(pauseMenu);
      // Pops whatever is on top, so it relies on the pause menu still being on top when Resume is
      // called.
      uiStack.Pop();
   }

   /// <summary>
   /// Pops and hides stacked panels, clears the stack and hides the floating loss counter. Callers
   /// then display and push their own panel, which starts a fresh history.
   /// </summary>
   private void ClearMenus()
   {
      for(int i = 0; i < uiStack.Count; i++)
      {
         HidePanel(uiStack.Pop());
      }
      if(uiStack.Count == 1)
         HidePanel(uiStack.Peek());
      //clear the stack
      uiStack.Clear();
      fishCounter.SetActiveRecursively(false);
   }

   public void ShowGameOver()
   {
      // Clearing paused here makes Back on the game over screen reach the gameOverMenu branch
      // instead of the paused branch.
      paused = false;
      DeactivateGameHud();
      ClearMenus();
      DisplayPanel(gameOverMenu);
      uiStack.Push(gameOverMenu);

      if(testFlightEnabled)
      {
         // For example, an aliveTime of 135 gives minutes 2 and seconds 15.
         string minutes = Mathf.FloorToInt(StatisticsTracker.aliveTime/60).ToString();
         string seconds = Mathf.FloorToInt(StatisticsTracker.aliveTime - int.Parse(minutes) * 60).ToString();
      }
   }

   //LOGIN
   public void ShowLoading()
   {
      // The active check stops repeat calls from reactivating the hierarchy. These prompts are not
      // pushed, so the stack is untouched.
      if(!processingPanel.active)
         DisplayPanel(processingPanel);
   }
   public void RemoveLoading()
   {
      if(processingPanel.active)
         HidePanel(processingPanel);

   }
   public void ShowNoFunds()
   {
      if(!noFundsPanel.active)
         DisplayPanel(noFundsPanel);
   }
   public void RemoveNoFunds()
   {
      if(noFundsPanel.active)
         HidePanel(noFundsPanel);

   }
   //SOCIAL
   public void ShowSocialLogin()
   {
      if(!socialLoginPanel.active)
         DisplayPanel(socialLoginPanel);
   }
   public void RemoveSocialLogin()
   {
      if(socialLoginPanel.active)
         HidePanel(socialLoginPanel);
   }
   //SOCIAL AND IAP
   public void ShowSocialTransactionOutcome(string line1, string line2)
   {
      // One outcome panel serves both flows. These static flags tell CloseDialog which flow it
      // belongs to, and they are the only difference from the IAP variant.
      CloseDialog.iap = false;
      CloseDialog.social = true;
      transactionOutcomeLine1.text = line1;
      transactionOutcomeLine2.text = line2;
      DisplayPanel(transactionOutcomePanel);
   }
   public void ShowIAPTransactionOutcome(string line1, string line2)
   {
      CloseDialog.iap = true;
      CloseDialog.social = false;
      transactionOutcomeLine1.text = line1;
      transactionOutcomeLine2.text = line2;
      DisplayPanel(transactionOutcomePanel);
   }
   public void RemovetransactionOutcome()
   {
      if(transactionOutcomePanel.active)
         HidePanel(transactionOutcomePanel);
   }
   //SWAP
   public void ShowSwap(int itemId)
   {
      DisplayPanel(swapPanel);
      // The panel is activated first, and then its SwapFish component is launched with the item
      // id.
      swapPanel.GetComponent<SwapFish>().Launch(itemId);
   }

   public void ShowChartboostPanel()
   {
      DisplayPanel(chartboostPanel);
   }
   public void RemoveChartboostPanel()
   {
      if(chartboostPanel.active)
         HidePanel(chartboostPanel);
   }
   public void ShowGPGInitPanel()
   {
      DisplayPanel(gpgPanel);
   }
   public void RemoveGPGInitPanel()
   {
      if(gpgPanel.active)
         HidePanel(gpgPanel);
   }
   public void ShowGetFishPanel()
   {
      DisplayPanel(getFishPanel);
   }
   public void RemoveGetFishPanel()
   {
      if(getFishPanel.active)
         HidePanel(getFishPanel);
   }
   public void RemoveSwap()
   {
      if(swapPanel.active)
         HidePanel(swapPanel);
   }
   //NEWSFEED
   public void ShowNewsFeed()
   {
      DisplayPanel(newsFeedPanel);
   }
   public void RemoveNewsFeed()
   {
      if(newsFeedPanel.active)
         HidePanel(newsFeedPanel);
   }
   
   /// <summary>
   /// Checks ten numbered slots, 0 to 9, and skips any whose score is 0. If only slot 2 holds 500,
   /// the result is the header followed by one line of that slot's name, ": " and 500.
   /// </summary>
   private string GetHighScores()
   {
      string scoreText = "High Scores: ";
      for(int entry = 0; entry < 10; entry++)
      {
         if(GamePrefs.GetInt(entry + "HScore")!=0)
         {
            scoreText+='\n'+GamePrefs.GetString(entry + "HScoreName")+": "+GamePrefs.GetInt(entry + "HScore");
         }
      }
      return scoreText;
   }
   /// <summary>
   /// Hides the current top but keeps it in the stack, so Back can pop settings and show the top
   /// again.
   /// </summary>
   public void ShowSettings()
   {
      HidePanel(uiStack.Peek());
      DeactivateGameHud();
      DisplayPanel(settingsMenu);
      uiStack.Push(settingsMenu);
   }

   public void ShowNormalModeHud()
   {
      // An alpha of 2 gives the banner about two seconds of fading once it has fully grown, if
      // delta is in seconds.
      stayAliveColor.a = 2;
      stayAlive.color = stayAliveColor;
      stayAliveScale.Set(0,0,1);
      stayAliveTransform.localScale = stayAliveScale;
      ClearMenus();
      DisplayPanel(stayAlivePanel);
      DisplayPanel(gameHUD);

      // Only the HUD is pushed. The stay-alive panel is shown beside it and hides itself when its
      // animation ends.
      uiStack.Push(gameHUD);
      //Reset Coin/Bounus indicator
      hudMenu.Reset();

   }
   public bool IsHudActive()
   {
      // Peek throws when the stack is empty, so this is valid only after some panel has been
      // pushed.
      return (uiStack.Peek() == gameHUD);
   }

   public void DeactivateGameHud()
   {
      stayAlivePanel.SetActiveRecursively(false);
      gameHUD.SetActiveRecursively(false);
   }
   public void ShowMainMenu()
   {
      storeFromGameOver = false;
      ClearMenus();
      DeactivateGameHud();
      DisplayPanel(mainMenu);
      uiStack.Push(mainMenu);
      paused = false;
   }

   /// <summary>
   /// Acts only when the HUD or the pause menu is on top; every other screen ignores the menu key.
   /// </summary>
   public void MenuPressed()
   {
      if(uiStack.Peek() == gameHUD)
         main.PauseGame();
      else if(uiStack.Peek() == pauseMenu)
         main.ResumeGame();
   }

   public void ShowStore()
   {
      GameObject panel = uiStack.Peek();
      // Anything other than the main menu on top counts as coming from game over, both for this
      // flag and for the recorded event text.
      storeFromGameOver = panel == mainMenu ? false : true;

      string comingFrom = panel == mainMenu ? "main menu" : "game over";
      StatisticsTracker.RecordEvent("Store opened from " + comingFrom);

      // The store is reached only from menus, so it is never treated as a paused screen.
      paused = false;
      HidePanel(uiStack.Peek());
      DisplayPanel(storePanel);
      uiStack.Push(storePanel);
   }

   public void ShowAchievementPanel()
   {
      HidePanel(uiStack.Peek());
      DeactivateGameHud();
      DisplayPanel(achievementPanel);
      uiStack.Push(achievementPanel);
   }

   public void ShowInfoPanel()
   {
      HidePanel(uiStack.Peek());
      DisplayPanel(infoPanel);
      uiStack.Push(infoPanel);
   }

   public void Back()
   {
      // The order of branches matters. Open prompts close first, then the top of the stack
      // decides. The paused check comes before the game over check, so a paused game takes the
      // paused branch even when the game over menu is on top.
      GameObject previous = uiStack.Peek();

      if(getFishPanel.active)
         RemoveGetFishPanel();
      else if(transactionOutcomePanel.active)
         RemovetransactionOutcome();
      else if(previous == gameHUD)
      {
         main.PauseGame();
      }
      else if(previous == pauseMenu)
         main.ResumeGame();
      else if(previous == mainMenu)
      {
         Application.Quit();
      }
      else if(previous == storePanel)
      {
         main.CloseStore();
      }
      else if(paused)
      {
         // Reached while paused with a screen other than the pause menu on top, such as settings
         // opened from pause. The HUD is shown again underneath, settings is popped, and the pause
         // menu beneath it is shown again.
         DisplayPanel(gameHUD);
         DisplayPanel(stayAlivePanel);
         HidePanel(uiStack.Peek());
         uiStack.Pop();
         DisplayPanel(uiStack.Peek());
      }
      else if(previous == gameOverMenu)
         main.EndGame();
      //Standard nav killer code.
      else
      {
         // Generic back: hide and pop the top, then show the panel beneath. Doing this on the last
         // entry would make the following Peek throw.
         HidePanel(uiStack.Peek());
         uiStack.Pop();
         DisplayPanel(uiStack.Peek());
      }
   }
   
   private void DisplayPanel(GameObject panel)
   {
      // SetActiveRecursively switches the panel and all of its children together.
      panel.SetActiveRecursively(true);
   }

   private void HidePanel(GameObject panel)
   {
      panel.SetActiveRecursively(false);
   }

   /// <summary>
   /// Fades the counter and moves it down. With a delta of 0.02, the second colour loses 0.02 alpha
   /// and the first 0.01 per call, and the counter moves down 0.2 units. Starting from 2, it hides
   /// after just over 100 calls.
   /// </summary>
   private void UpdateLossGainCounter(float delta)
   {
      if(fishCounter.active)
      {
         // Reuses the shared scratch vector, overwriting whatever the constructor left in it.
         temp = fishCounter.transform.position;
         countColor2.a -= delta;
         countColor.a -= delta/2;
         temp.y -= delta*10;
         fishCounterText.color = countColor;
         fishCounterText.color2 = countColor2;
         fishCounterText.Commit();
         fishCounterTransform.position = temp;
         if(countColor2.a < 0)
            fishCounter.SetActiveRecursively(false);
      }
   }
   private void SetFishCounter(int lostFish, Vector3 position)
   {
      // The counter is moved to the new position only once the previous one has fully faded. While
      // it is still visible, new losses add to the same number at its current spot.
      if(countColor2.a <= 0)
      {
         // Keeps the text's own depth so the counter stays in the same z plane wherever the school
         // is.
         position.z = fishCounterText.transform.position.z;
         fishCounterTransform.position = position;
      }

      countColor = lossColor;
      countColor2 = lossColor2;

      // If the counter is already visible, lossCount keeps counting. Losing 2 and then 3 fish
      // before it fades shows 5.
      if(!fishCounter.active)
      {
         lossCount = 0;
         fishCounter.SetActiveRecursively(true);
      }
      lossCount += lostFish;
      // Resets the fade so each new loss restarts the roughly 2 units of delta needed to hide the
      // counter.
      countColor2.a = 2;
      countColor.a = .78f;
      fishCounterText.text = "" + lossCount;
      fishCounterText.color = countColor;
      fishCounterText.color2 = countColor2;
      fishCounterText.Commit();
   }

   public void Update(float delta)
   {
      // HUD values and the loss counter stop updating whenever the HUD is inactive, for example
      // while paused.
      if(gameHUD.active)
      {
         UpdateGameHud(delta);
         UpdateLossGainCounter(delta);
      }
   }
   #region GameHud

   private void UpdateGameHud(float delta)
   {
      int fishActive = world.activeSchool.fishies.Count;
      int bubbles = StatisticsTracker.bubbleChain;
      int coinCount = StatisticsTracker.bubbleCoins;

      // Update coin count
      if(coinCount != prevCoins)
      {
         prevCoins = coinCount;
         coins.text = "" + coinCount;
      }

      if(fishActive != prevFishCount)
      {
         // Only a drop triggers the floating loss counter; a gain just updates the label.
         if(fishActive < prevFishCount)
         {
            SetFishCounter(prevFishCount - fishActive, world.activeSchool.centre);
         }
         prevFishCount = fishActive;
         fishCount.text = "" + fishActive;
      }
      if(prevScore != Mode.score)
      {
         prevScore = Mode.score;
         score.text = "" + prevScore;
         // The displayed score is also copied into StatisticsTracker each time it changes.
         StatisticsTracker.score= Mode.score;
      }
      if(bubbles != prevBubbleCount)
      {
         prevBubbleCount = bubbles;
      }
      // "Trigger Anim" :: Stay Alive
      if(stayAlivePanel.active)
      {
         // Grows x by 345/15 = 23 and y by about 14.53 each call, so after 15 calls the scale
         // reaches 345 by about 218. From then on alpha drops by delta each call until it passes 0
         // and the panel hides.
         if(stayAliveScale.x < 345)
         {
            stayAliveScale.x += 345/15;
            stayAliveScale.y += 218f/15;
            stayAliveTransform.localScale = stayAliveScale;
         }
         else
         {
            stayAliveColor.a -= delta;
            stayAlive.color = stayAliveColor;
            if(stayAliveColor.a < 0)
               stayAlivePanel.SetActiveRecursively(false);
         }
      }
   }
   #endregion
}
