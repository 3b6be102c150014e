/*
 * Runs one level of a first-person mobile game. Awake reads the saved level from PlayerPrefs and
 * turns on that level's player, scene objects and touch controls, and sets its targets and time
 * limit. Each frame, Update counts the timer down, refreshes the HUD and checks the win and lose
 * conditions. A win goes to LevelComplete (fade, unlock, ad, win panel) and a loss goes to
 * GameOver (ad, game-over panel), where a rewarded video can restore time or health through
 * adReward. Buttons route by name through ClickEvents, and scene changes go through LoadingFun's
 * chain of slider coroutines; ShowPanel freezes time and HidePanels resumes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour 
{
    /// <summary>
    /// Placement name for the rewarded video; the Yes button checks readiness and shows the ad
    /// under this same name.
    /// </summary>
    const string placementID = "rewardedVideo";

	public Text   totalEnimies;
	public Text   timeText;
	public Text  	starText;
	public Text		bottleText;
	public  Text insText;
	public Slider healthSlider;

	public  float gameTarget;
	public  int targetCounter;

	public  FPSPlayer fpsPlayer;
	public  Radar     radar;

	public GameObject starPickupParticles;


	public RectTransform btnFire;
	public RectTransform btnRun;
	public RectTransform lookPad;
	public RectTransform jsWalk;
	public RectTransform btnJump;
	public RectTransform btnCrouch;
	public RectTransform btnPickup;
	public RectTransform btnClimb;
	public RectTransform btnCrawl;
    public GameObject healthLowWarninigsnd;
    /// <summary>
    /// Assigned in Awake, so it is only usable from Awake onward; a second GameManager in the scene
    /// would overwrite it.
    /// </summary>
    public static GameManager instance;



	// Game level values
	public int lvlIndex;
    /// <summary>
    /// Seconds left, counted down by Update; SetLevelValues replaces this initial value with the
    /// level's totalTime, and adReward sets it to 20 after a Time Up.
    /// </summary>
    public float timeLeft = 30f;
    public int totalStars = 3;
    public int totalBTarget = 10;
    /// <summary>
    /// starsNum and bottleCounter are compared each frame against totalStars and totalBTarget to
    /// decide a win.
    /// </summary>
    public int starsNum;
    public int bottleCounter;

	public float totalTime = 90;

	public GameObject insFalledApple;
	public GameObject insNotFalledApple;

    // Game panels
    public GameObject[] panels;

    // game Level objects
    public GameObject[] stars;
	public GameObject[] bottles;
    public GameObject[] players;
    public GameObject[] levels;

	public GameObject bottle;

	public Slider   LoadingSlider;
	public GameObject LoadingPanel;
	/// <summary>
	/// True from Start until EnumLoadingDelay starts the scene load; once it is false, LoadingFun
	/// and EnumLoadingDelay do nothing.
	/// </summary>
	public bool     Loading;
    /// <summary>
    /// Set by LevelComplete and never cleared here, so after a win GameOver has no effect for the
    /// rest of the scene.
    /// </summary>
    bool lvlComplete;


    // Sound for the Game
    public AudioSource audioSource;
    public AudioClip     sndBottleCrush;
    public AudioClip     sndButton;
    public AudioClip     sndHealthWarning;
    public AudioClip     sndMineBeep;
    public AudioClip     sndStarPick;
    /// <summary>
    /// Holds which lose condition fired last, "Time Up" or "Health", so adReward knows what to
    /// restore.
    /// </summary>
    string gameOverType;


    //String
    string formattedTime;
	// Indexes
	int levelCompleteCount;
    int index;
    int gameOverAdCount;
    int nextPressCount;
    int n;

    /// <summary>
    /// Set by the No button; from then on ShowPanel shows panels without freezing time.
    /// </summary>
    bool isNoClicked;
    private void Awake()
    {
        instance = this;
        // Runs in Awake so totalStars, totalTime and timeLeft are set before Start and the first
        // Update.
        SetLevelValues();
    }
    void Start () 
	{
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);

        GoogleMobileAdsDemoScript.instance.RequestInterstitial();
        Loading = true;
		// Replaces any FPSPlayer assigned in the inspector; if no object has this exact name, Find
		// returns null and GetComponent throws.
		fpsPlayer = GameObject.Find ("FPS Player").GetComponent<FPSPlayer>();
		targetCounter = 0;
        // HidePanels sets timeScale to 1 and shows panel 3. All bottles are then hidden before
        // BottlesManager reveals one.
        HidePanels();
        foreach (GameObject gameObject in bottles)
        {
            gameObject.SetActive(false);
        }
		BottlesManager ();

        // After 2 seconds panel 4 is shown and time freezes until a button such as Start sets it
        // back.
        StartCoroutine(ShowPanel(4, 2f));
        
		healthSlider.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Time.deltaTime is scaled, so the countdown stops while ShowPanel has set timeScale to 0.
        timeLeft -= Time.deltaTime;
		bottleText.text = bottleCounter.ToString () + "/" + totalBTarget.ToString ();
        // Example: timeLeft 125.7 gives (int)(2.095) = "02" and (int)(5.7) = "05", shown as
        // "02:05".
        formattedTime = ((int)(timeLeft / 60f)).ToString("00") + ":" + ((int)(timeLeft % 60f)).ToString("00");
		timeText.text = formattedTime;
		starText.text = starsNum.ToString () + "/" + totalStars.ToString ();
       

        // The star win counts only while time remains. With time at zero the Time Up branch runs
        // instead, and low health is checked only when neither of those applies.
        if (starsNum >= totalStars && timeLeft > 0)
        {
            LevelComplete();
        }
        else if (timeLeft <= 0)
        {
          
            // Reset to 0 on each frame this branch runs, so the stored value stays at zero while
            // the lose path repeats.
            timeLeft = 0;
          
            timeText.text = "Time Up!";
            gameOverType = "Time Up";
            GameOver();
        }
        else
        {
            // At 10 hit points or fewer the player is treated as dead for game-over purposes.
            if (this.fpsPlayer.hitPoints <= 10)
            {
                gameOverType = "Health";
                GameOver();

            }
           
        }

		// Checked outside the star and time branch, so this test also runs in frames where a lose
		// branch already ran.
		if (bottleCounter >= totalBTarget) 
		{
			LevelComplete();
		}
      
		// When no object tagged Glass exists, another bottle is activated; this repeats each frame
		// until one is found.
		if (!GameObject.FindGameObjectWithTag ("Glass")) 
		{
			BottlesManager ();
		}
		if (bottle) {
			// While bottle is assigned, its BreakableObject gets triggerBreak on every frame.
			bottle.GetComponent ("BreakableObject").SendMessage ("triggerBreak");
		}

		// Reapplied each frame, keeping the cursor unlocked.
		Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// Update calls this on every frame after a win condition is met. levelCompleteCount makes
    /// the fade, unlock, ad and win panel happen only once per scene.
    /// </summary>
    void LevelComplete()
    {
		healthLowWarninigsnd.SetActive(false);
        lvlComplete = true;
       
       
        if(levelCompleteCount == 0)
        {
                  
			// A new fade object is spawned from the player's prefab and faded to black over one
			// second.
			GameObject fadeobj = Instantiate(fpsPlayer.levelLoadFadeObj) ;
            fadeobj.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 1f, false);
        
            // Example: playing Level 2 with UnlockLevel 2 raises UnlockLevel to 3; replaying Level
            // 1 with UnlockLevel 3 leaves it unchanged.
            if (PlayerPrefs.GetInt("Level", 0) >= PlayerPrefs.GetInt("UnlockLevel", 0))
            {
                PlayerPrefs.SetInt("UnlockLevel", PlayerPrefs.GetInt("UnlockLevel", 0) + 1);
            }
            
            if (Advertisement.IsReady())
            { // if unity ad is not ready then the ads comes from admob
                Advertisement.Show();
            }
            else
            {
               GoogleMobileAdsDemoScript.instance.ShowInterstitial();
            }

            // The win panel appears after one second of scaled time, after which ShowPanel freezes
            // time.
            StartCoroutine(ShowPanel(1, 1f));
            levelCompleteCount++;
        }

    }

	public void BottlesManager (){
		// The int overload excludes the upper bound, so the index is 0 to Length-2; with 5 bottles
		// it is 0 to 3. A null entry activates nothing, and Update tries again the next frame.
		index = UnityEngine.Random.Range (0, bottles.Length - 1);
		if (bottles [index] != null) {
			bottles [index].SetActive (true);

		}
	}

    /// <summary>
    /// GameOver can be reached every frame while the lose condition holds. gameOverAdCount limits
    /// the ad to one showing, and the panel coroutine is started only while the panel is hidden.
    /// </summary>
    void GameOver()
    {
        if (!lvlComplete)
        {
            if(gameOverAdCount == 0)
            {
                if (Advertisement.IsReady())
                {// if unity ad is not ready then the ads comes from admob
                    Advertisement.Show();
                }
                else
                {
                    GoogleMobileAdsDemoScript.instance.ShowInterstitial();
                }
                gameOverAdCount++;
            }
			healthLowWarninigsnd.SetActive(false);
            if (!panels[2].activeSelf)
            {
                StartCoroutine(ShowPanel(2, 1f));
            }
        }

    }

    // to Show Panels
    public IEnumerator ShowPanel(int pIndex, float time)
    {
        // WaitForSeconds uses scaled time, so a call made while timeScale is 0 waits until time
        // resumes.
        yield return new WaitForSeconds(time);

        // Leaves only panels[pIndex] active; an index outside the array hides every panel.
        for (int i = 0; i < panels.Length; i++)
        {
            if (i == pIndex)
            {
                panels[i].SetActive(true);
            }
            else
            {
                panels[i].SetActive(false);
            }
        }
        // After No, time is left running.
        if (!isNoClicked)
        {Time.timeScale = 0;}
    }

    // to hide Panels
    public void HidePanels()
    {
        foreach (GameObject gameObject in panels)
        {
            gameObject.SetActive(false);
        }
        // Panel 3 is the one kept visible during play; setting timeScale to 1 undoes the freeze
        // from ShowPanel.
        panels[3].SetActive(true);
        Time.timeScale = 1;
    }

    // On Click Events
    public void ClickEvents(string btnName)
    {
        switch (btnName)
        {
            case "Pause":
                // With a zero delay the pause panel shows at once and freezes time; the ad is then
                // shown on top.
                StartCoroutine(ShowPanel(0, 0f));
                if (Advertisement.IsReady())
                {
                    Advertisement.Show();
                }
                else
                {
                    // In the fallback branch a new interstitial is requested straight after one is
                    // shown.
                    GoogleMobileAdsDemoScript.instance.ShowInterstitial();
                    GoogleMobileAdsDemoScript.instance.RequestInterstitial();
                }
                break;

            case "MainMenu":
                {
                    LoadingFun("MainMenu");
                    break;
                }

            case "Resume":
                {
                    HidePanels();
                    break;
                }
            case "Start":
                {
                    // Starts play: resets hit points, hunger and thirst and restarts the clock at
                    // totalTime.
                    Time.timeScale = 1;
                    HidePanels();

                    this.fpsPlayer.hitPoints = 100;
                    this.fpsPlayer.hungerPoints = 0;
                    this.fpsPlayer.thirstPoints = 0;
                    timeLeft = totalTime;

                    break;
                }
            case "Restart":
                {

                   
					// Reloads the active scene; Awake reads PlayerPrefs again, so the same level
					// is set up.
					LoadingFun(SceneManager.GetActiveScene().name);
                 
                    break;
                 }
		    case "Next":
                {
                    
                    // nextPressCount keeps repeated Next presses from advancing the saved level more
                    // than once before the scene reloads.
                    if(nextPressCount == 0)
                    {
                        PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level", 0) + 1);
                        if (PlayerPrefs.GetInt("Level", 0) > 5)
                        {
                            // Example: finishing Level 5 saves 6, which is over 5, so a random
                            // level from 1 to 4 is saved; the int Range excludes 5.
                            PlayerPrefs.SetInt("Level", UnityEngine.Random.Range(1, 5));
                        }
                        nextPressCount++;
                    }
					
					// The same scene is reloaded, and SetLevelValues picks up the new saved Level.
					LoadingFun(SceneManager.GetActiveScene().name);
                    break;
                }
            case "Yes":
                {
                    // Yes plays the rewarded video; HandleRewardedPanel gets how it ended.
                    if (Advertisement.IsReady(placementID))
                    {
                        Advertisement.Show(placementID, new ShowOptions { resultCallback = HandleRewardedPanel });
                    }
                    break;
                }
            case "No":
                {
                    // Time is unpaused and isNoClicked is set before GameOver, so the game-over
                    // panel leaves time running; the player object gets a Die message.
                    Time.timeScale = 1;
                    isNoClicked = true;
                    fpsPlayer.SendMessage("Die");
                    GameOver();
                    break;
                }
        }
    }

	public void LoadingFun (string name)
	{
		// The shown loading panel keeps a second button press from starting another load.
		if (Loading && !LoadingPanel.activeSelf) {
			// Unpauses time so the WaitForSeconds steps in EnumLoadingDelay can complete.
			Time.timeScale = 1f;
		LoadingPanel.SetActive (true);
		LoadingDelayEM(name);
		}
	}

	public void LoadingDelayEM (string name)
	{
		StartCoroutine ( EnumLoadingDelay(name));
	}

	/// <summary>
	/// Each pass waits 0.01 s, adds one frame's deltaTime to the slider and starts a new copy of
	/// itself through LoadingDelayEM, so progress is a chain of coroutines rather than a loop. Once
	/// the slider reaches maxValue, a pass loads the scene and clears Loading, which ends the
	/// chain.
	/// </summary>
	public IEnumerator EnumLoadingDelay (string name)
	{
		if (Loading)
		{ 
		if (LoadingSlider.value < LoadingSlider.maxValue) {

			// Drawn fresh each pass from 1 to 3. Example: rand 2 and a slider value of 2.03 add a
			// one-second wait, which shows as a brief stall in the bar.
			int rand = UnityEngine.Random.Range (1, 4);
		 
			yield return new WaitForSeconds (0.01f);
			LoadingSlider.value += Time.deltaTime;
				Debug.Log ("loading active");
			if (LoadingSlider.value >= rand && LoadingSlider.value <= rand+0.05f) {
				yield return new WaitForSeconds (1f);
			}

			LoadingDelayEM (name);

		} 
		if (LoadingSlider.value >= LoadingSlider.maxValue && !Application.isLoadingLevel && Loading)
		{
			IsLevelLoad (name);
			Loading = false;
		}
		}
	}

    public void HandleRewardedPanel(ShowResult result)
    {
        // Only a video watched to the end is rewarded; a skipped or failed one gives nothing.
        if (result == ShowResult.Finished)
        {
            adReward();
        }
    }
    public void IsLevelLoad(string name)
	{
		Application.LoadLevel (name);
	}

	// for selecting levels
	public void SetLevelValues ()
	{
		// lvlIndex indexes players and levels directly, so both arrays need an entry for every
		// saved Level value.
		lvlIndex = PlayerPrefs.GetInt ("Level", 0);
		foreach (GameObject gameobject in players) 
		{ 
			gameobject.SetActive (false);
		}
        foreach(GameObject level in levels)
        {
            level.SetActive(false);

        }

        players[lvlIndex].SetActive(true);

        levels[lvlIndex].SetActive(true);

		// Each case sets which touch controls show, whether the star or bottle counter is visible,
		// and the level's totals and instruction text; case 6 changes none of them.
		switch (lvlIndex) 
		{
            case 0:
                {
                    // Setting the values for level 1

                    btnFire.gameObject.SetActive(false);
                    btnRun.gameObject.SetActive(true);
                    btnPickup.gameObject.SetActive(false);
                    btnJump.gameObject.SetActive(true);
                    btnCrawl.gameObject.SetActive(false);
                    btnCrouch.gameObject.SetActive(false);
                    btnClimb.gameObject.SetActive(false);
                    lookPad.gameObject.SetActive(true);
                    jsWalk.gameObject.SetActive(true);
                    totalStars = 5;
                    starText.transform.parent.gameObject.SetActive(true);
                    bottleText.transform.parent.gameObject.SetActive(false);
                    radar.gameObject.SetActive(false);
                    totalTime = 90;
                    totalBTarget = 10;

                    insText.text = "Collect At least "+totalStars+"  stars in " + totalTime + "s by Jumping over hurdles.";

                    break;
                }
		    case 1:
                {
                    btnFire.gameObject.SetActive(false);
                    btnRun.gameObject.SetActive(true);
                    btnPickup.gameObject.SetActive(false);
                    btnJump.gameObject.SetActive(true);
                    btnCrawl.gameObject.SetActive(true);
                    btnCrouch.gameObject.SetActive(false);
                    btnClimb.gameObject.SetActive(false);
                    lookPad.gameObject.SetActive(true);
                    jsWalk.gameObject.SetActive(true);
                    totalStars = 5;
                    starText.transform.parent.gameObject.SetActive(true);
                    bottleText.transform.parent.gameObject.SetActive(false);
                    radar.gameObject.SetActive(false);
                    totalTime = 90;
                    totalBTarget = 10;

                    insText.text = "Collect At least " + totalStars + "  stars in " + totalTime + "s by Crawling And Jumping.";

                    break;
                }
            case 2:
                {
					btnFire.gameObject.SetActive(true);
					btnRun.gameObject.SetActive(false);
					btnPickup.gameObject.SetActive(false);
					btnJump.gameObject.SetActive(false);
					btnCrawl.gameObject.SetActive(false);
					btnCrouch.gameObject.SetActive(false);
					btnClimb.gameObject.SetActive(false);
					lookPad.gameObject.SetActive(true);
					jsWalk.gameObject.SetActive(false);
					// With the walk joystick hidden, the look pad's sizeDelta is set to 800 by 0.
					lookPad.sizeDelta =new Vector2(800,0);
					radar.gameObject.SetActive(false);
					starText.transform.parent.gameObject.SetActive(false);
					bottleText.transform.parent.gameObject.SetActive (true);
					totalTime = 270;
					// The target is one less than the bottle count; 8 bottles give a target of 7.
					totalBTarget = bottles.Length - 1;
					insText.text = "Shoot At least "+totalBTarget+"  Bottles in " + totalTime + " s.";
                    break;
                }
		    case 3:
                {
					btnFire.gameObject.SetActive(false);
					btnRun.gameObject.SetActive(true);
					btnPickup.gameObject.SetActive(false);
					btnJump.gameObject.SetActive(true);
					btnCrawl.gameObject.SetActive(false);
					btnCrouch.gameObject.SetActive(false);
					btnClimb.gameObject.SetActive(false);
					lookPad.gameObject.SetActive(true);
					jsWalk.gameObject.SetActive(true);
					radar.gameObject.SetActive(true);
					totalStars = 10;
					starText.transform.parent.gameObject.SetActive(true);
					bottleText.transform.parent.gameObject.SetActive(false);
					totalTime = 240;
					totalBTarget = bottles.Length - 1;
					insText.text = "Collect At least " + totalStars + "  stars in "+totalTime+"s. Be Aware From Mines. Find Bag of Apples to reduce hunger and thirst.";
                    break;

                }
		    case 4:
                {
					btnFire.gameObject.SetActive(true);
					btnRun.gameObject.SetActive(true);
					btnPickup.gameObject.SetActive(true);
					btnJump.gameObject.SetActive(true);
					btnCrawl.gameObject.SetActive(true);
					btnCrouch.gameObject.SetActive(true);
					btnClimb.gameObject.SetActive(true);
					lookPad.gameObject.SetActive(true);
					jsWalk.gameObject.SetActive(true);
					radar.gameObject.SetActive(true);
					totalStars = 10;
					starText.transform.parent.gameObject.SetActive(true);
					bottleText.transform.parent.gameObject.SetActive(true);
					totalTime = 240;
					totalBTarget = 10;
					insText.text = "Collect At least " + totalStars + "  stars in "+totalTime+"s. Be Aware From Mines. Get Apples from trees to reduce hunger and thirst.";
                    break;
                }
		    case 5:
                {
					btnFire.gameObject.SetActive(true);
					btnRun.gameObject.SetActive(true);
					btnPickup.gameObject.SetActive(true);
					btnJump.gameObject.SetActive(true);
					btnCrawl.gameObject.SetActive(true);
					btnCrouch.gameObject.SetActive(true);
					btnClimb.gameObject.SetActive(true);
					lookPad.gameObject.SetActive(true);
					jsWalk.gameObject.SetActive(true);
					radar.gameObject.SetActive(true);
					totalStars = 10;
					starText.transform.parent.gameObject.SetActive(true);
					bottleText.transform.parent.gameObject.SetActive(true);
					totalTime = 180;
					totalBTarget = 10;
					insText.text = "Survive Yourself Till " + totalTime + "seconds. Be Aware From Mines. Pick First Aid Bag to increase your health.";
                    break;

                }
		    case 6:
                {

                    break;

                }
        }
            // Applies to every case; for case 6, totalTime keeps whatever value it held before
            // this call.
            timeLeft = totalTime;
    
	}


    // THis function is called when the user watch reward ads
    void adReward()
    {
        // Ends the ShowPanel(2, 1f) calls that GameOver left waiting, so the game-over panel does
        // not come back once play goes on.
        StopAllCoroutines();

        switch (gameOverType)
        {
            //this is for time meaning player can watch reward ad  to continue the game
            case "Time Up":
                {
                    // Gives twenty more seconds; HidePanels unfreezes time and restores the play
                    // panel.
                    timeLeft = 20f;
                   
                    HidePanels();
                    break;
                }
            // this is when player health reduce from 100 to 0 the player can watch the reward ad to reset health
            case "Health":
                {
                    // Health goes to 40 and hunger and thirst are capped at 70, so the player
                    // resumes above the 10-point lose threshold in Update.
                    fpsPlayer.hitPoints = 40;
                    if(fpsPlayer.thirstPoints > 70)
                    {
                        fpsPlayer.thirstPoints = 70;
                    }
                    if (fpsPlayer.hungerPoints > 70)
                    {
                        fpsPlayer.hungerPoints = 70;
                    }
                    HidePanels();
                    break;
                }
        }
    }
}
