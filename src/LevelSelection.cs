/*
 * Runs both the main menu and the level-selection screen, and branches on the loaded scene's name.
 * On start it sets up ads. On the selection screen it builds a carousel of level buttons, moved
 * with iTween and unlocked from the "UnlockLevel" pref. Scene changes go through LoadLevel, then
 * LoadingFun, then a self-restarting loading-bar coroutine, and end in IsLevelLoad. The "Sound"
 * pref is read every frame and applied by muting or unmuting every AudioSource.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class LevelSelection : MonoBehaviour
{
    /// <summary>
    /// The carousel reads these by bIndex (0 to 5), and Start unlocks them by index.
    /// </summary>
    public Button[] levels;
    public int UnlockLevelNum;
    public GameObject LoadingPanel;

    public GameObject pExit;

    #region MainMenu_Action
    public string shareLink;
    public string moreLink;
    public string privacylink;
    public Scrollbar scrollBar;
    public AudioSource audioSource;
    public AudioClip btnClickSnd;
    public GameObject soundOn;
    public GameObject soundOff;
    public GameObject btnLeft;
    public GameObject btnRight;
    public Animator anim;

    private Camera camera;
    #endregion

    public Slider LoadingSlider;
    /// <summary>
    /// Gates the loading bar; it is cleared once a scene load is triggered, so at most one load
    /// starts.
    /// </summary>
    public bool Loading;
    public RectTransform center;

    /// <summary>
    /// Index of the level button in the centre slot, kept between 0 and 5 by hiding the arrow at
    /// each end.
    /// </summary>
    public int bIndex;

    /// <summary>
    /// leftSlideCount and rightSlideCount let only one Left or Right slide start per half second;
    /// Refresh clears them.
    /// </summary>
    private int leftSlideCount;
    private int rightSlideCount;

    private void Start()
    {
        bIndex = 0;

        #region Unity_AD
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        GoogleMobileAdsDemoScript.instance.RequestBanner();
        GoogleMobileAdsDemoScript.instance.RequestInterstitial();

        // Polls once per frame until an ad is ready, then shows it once.
        StartCoroutine(ShowAdWhenReady());
        #endregion

        #region Loading Bar
        Loading = true;

        CheckSound();
        if (Application.loadedLevelName == "LevelSelection")
        {
            // Slides the first button into the centre slot, local (-142, 5, 0), which RightAndLeft
            // also uses.
            iTween.MoveTo(levels[bIndex].gameObject, iTween.Hash("position", new Vector3(-142, 5, 0), "islocal", true,
                "time", 1, "easeType", iTween.EaseType.spring, "loopType", "once"));
            btnRight.SetActive(true);
            btnLeft.SetActive(false);
            // Locks every button first, so only the ones unlocked below can be pressed.
            foreach (Button go in levels)
            {
                go.enabled = true;
                go.interactable = false;
            }
            // The pref reads 0 when unset, so the first level is always open; a stored 2 enables
            // buttons 0, 1 and 2.
            UnlockLevelNum = PlayerPrefs.GetInt ("UnlockLevel");
        for (int i = 0; i <= UnlockLevelNum; i++) {
            levels [i].interactable = true;
        }

          
  
        }
        #endregion

       

    }
    IEnumerator ShowAdWhenReady()
    {
        while (!Advertisement.IsReady())
        {
            yield return null;
        }

        Advertisement.Show();
    }
    private void Update()
    {
        // Reapplying this every frame also catches AudioSources that appear later; an unset
        // "Sound" reads 0, so audio stays muted until OnSoundOn stores 1.
        if (PlayerPrefs.GetInt("Sound") == 0)
        {
            muteSound();
        }
        else
        {
            UnMuteSound();
        }
        Time.timeScale = 1;
        if (Application.loadedLevelName == "LevelSelection")
        {
             
            // Sets arrow visibility from bIndex: at 3 both arrows show, at 0 only Right shows, at
            // 5 only Left shows.
            if (bIndex < 5 && bIndex > 0)
            {

                btnLeft.SetActive(true);
                btnRight.SetActive(true);
            }
            if (bIndex <= 0)
            {
                btnLeft.SetActive(false);
                btnRight.SetActive(true);
            }
            if (bIndex >= 5)
            {
                btnLeft.SetActive(true);
                btnRight.SetActive(false);
            }

        }
        Cursor.lockState = CursorLockMode.None;
    }


    #region Loading Bar
    public void LoadingFun(string levelName)
    {
        
        // The interstitial is shown only on the way into the "Level" scene.
        if (levelName == "Level")
        {
            GoogleMobileAdsDemoScript.instance.ShowInterstitial();

        }

        // Once the loading panel shows, later calls never open it again or restart the bar.
        if (Loading && !LoadingPanel.activeSelf)
        {
            LoadingPanel.SetActive(true);
            LoadingDelayEM(levelName);

        }
    }
    public void LoadingDelayEM(string levelName)
    {
        StartCoroutine(EnumLoadingDelay(levelName));
    }
    /// <summary>
    /// Each run waits about a frame, adds twice the frame time to the bar, and starts a fresh copy
    /// of itself instead of looping. At 60 fps that is about 0.033 per step. rand is 1, 2 or 3 and
    /// is redrawn each step, so the 0.4 s stall happens only when the value lands inside that
    /// 0.03-wide window.
    /// </summary>
    public IEnumerator EnumLoadingDelay(string levelName)
    {
        if (Loading)
        {
            if (LoadingSlider.value < LoadingSlider.maxValue)
            {
                int rand = UnityEngine.Random.Range(1, 4);

                yield return new WaitForSeconds(0.001f);
                LoadingSlider.value +=  Time.deltaTime * 2f;
                Debug.Log("loading active");

                if (LoadingSlider.value >= rand && LoadingSlider.value <= rand + 0.03f)
                {
                    yield return new WaitForSeconds(0.4f);
                }
                LoadingDelayEM(levelName);
            }

            // Older copies also reach this check after starting the next one; clearing Loading
            // stops them from loading again.
            if (LoadingSlider.value >= LoadingSlider.maxValue && !Application.isLoadingLevel && Loading)
            {
                IsLevelLoad(levelName);
                Loading = false;
            }
        }
    }
    public void IsLevelLoad(string leveName)
    {
        Application.LoadLevel(leveName);
    }
    #endregion

    #region LevelSelect
    /// <summary>
    /// Buttons "1" to "6" store a zero-based index under "Level" and then load the "Level" scene;
    /// for example "3" stores 2.
    /// </summary>
    public void ButtonEvents(string btnName)
    {

        switch (btnName)
        {
            case "1":
                PlayerPrefs.SetInt("Level", 0);
                StartCoroutine(LoadLevel("Level"));
                Debug.Log("Selected Level" + PlayerPrefs.GetInt("Level"));
                break;
            case "2":

                PlayerPrefs.SetInt("Level", 1);
                StartCoroutine(LoadLevel("Level"));
                Debug.Log("Selected Level" + PlayerPrefs.GetInt("Level"));
                break;
            case "3":
                PlayerPrefs.SetInt("Level", 2);
                StartCoroutine(LoadLevel("Level"));
                Debug.Log("Selected Level" + PlayerPrefs.GetInt("Level"));
                break;
            case "4":
                PlayerPrefs.SetInt("Level", 3);
                StartCoroutine(LoadLevel("Level"));
                break;
            case "5":
                PlayerPrefs.SetInt("Level", 4);
                StartCoroutine(LoadLevel("Level"));
                break;
            case "6":
                PlayerPrefs.SetInt("Level", 5);
                StartCoroutine(LoadLevel("Level"));
                break;

            // Left passes 1 to RightAndLeft, which steps bIndex back; the counter blocks a second
            // slide until Refresh runs.
            case "Left":
                if (leftSlideCount == 0)
                {
                    StartCoroutine(RightAndLeft(1));
                    leftSlideCount++;
                }
                // Both arrows clear the slide lock after half a second, even when no slide started.
                Invoke("Refresh", 0.5f);
                break;

            case "Right":
                if (rightSlideCount == 0)
                {
                    StartCoroutine(RightAndLeft(0));
                    rightSlideCount++;
                }
                Invoke("Refresh", 0.5f);
                break;
            case "Back":
                StartCoroutine(LoadLevel("MainMenu"));
                break;
        }
        // The click sound plays for every name, including names no case matches.
        audioSource.PlayOneShot(btnClickSnd);
    }
    private void Refresh()
    {
        leftSlideCount = 0;
        rightSlideCount = 0;
    }
    /// <summary>
    /// Direction 0 moves forward, and any other value moves back. After 0.25 s it sends the current
    /// button 742 units off the centre, changes bIndex, and springs the new button into the centre
    /// slot. It does not clamp bIndex, so the range depends on the ends' arrows being hidden.
    /// </summary>
    IEnumerator RightAndLeft(int i)
    {
        yield return new WaitForSeconds(0.25f);
        if (i == 0)
        {
            iTween.MoveTo(levels[bIndex].gameObject, iTween.Hash("position",
                new Vector3(center.anchoredPosition.x - 742, 0, 0), "islocal", true,
                "time", 1, "easeType", iTween.EaseType.spring, "loopType", "once"));
            bIndex++;
            if (bIndex >= 5)
            {
                btnRight.SetActive(false);
            }
            iTween.MoveTo(levels[bIndex].gameObject, iTween.Hash("position", new Vector3(-142, 5, 0), "islocal", true,
                "time", 1, "easeType", iTween.EaseType.spring, "loopType", "once"));
        }
        else
        {
            iTween.MoveTo(levels[bIndex].gameObject, iTween.Hash("position",
                new Vector3(center.anchoredPosition.x + 742, 0, 0), "islocal", true,
                "time", 1, "easeType", iTween.EaseType.spring, "loopType", "once"));
            bIndex--;
            if (bIndex <= 0)
            {
                btnLeft.SetActive(false);
            }
            else
            {
                btnLeft.SetActive(true);
            }
            iTween.MoveTo(levels[bIndex].gameObject, iTween.Hash("position", new Vector3(-142, 5, 0), "islocal", true,
                "time", 1, "easeType", iTween.EaseType.spring, "loopType", "once"));
        }
    }
    #endregion

    #region Main_Menu
    /// <summary>
    /// "Exit" only opens the confirm panel; "Yes" closes it and quits, and "No" just closes it.
    /// </summary>
    public void MainMenuButtonEvents(string btnName)
    {
        switch (btnName)
        {
            case "Play":
                StartCoroutine(LoadLevel("LevelSelection"));
                break;
            case "Share":
                Application.OpenURL(shareLink);
                break;
            case "More":
                Application.OpenURL(moreLink);
                break;
            case "privacy":
                Application.OpenURL(privacylink);
                break;
            case "Exit":
                pExit.SetActive(true);
                break;
            case "Yes":
                pExit.SetActive(false);
                Application.Quit();
                break;
            case "No":
                pExit.SetActive(false);
                break;
        }
        audioSource.PlayOneShot(btnClickSnd);
    }
    /// <summary>
    /// Syncs the on/off icons with the stored setting, and does so only in the MainMenu scene.
    /// </summary>
    void CheckSound()
    {
        if (Application.loadedLevelName == "MainMenu")
        {
            if (PlayerPrefs.GetInt("Sound") == 0)
            {
                soundOn.SetActive(false);
                soundOff.SetActive(true);
                muteSound();
            }
            else
            {
                soundOn.SetActive(true);
                soundOff.SetActive(false);
                UnMuteSound();
            }
        }
    }
    /// <summary>
    /// LoadingFun runs synchronously before the first yield, so the coroutine adds only a one-frame
    /// tail.
    /// </summary>
    IEnumerator LoadLevel(string levelName)
    {
        LoadingFun(levelName);
        yield return null;
    }

    #endregion

    #region  Sound
    /// <summary>
    /// Only stores the flag and swaps icons; Update unmutes the audio on the next frame.
    /// </summary>
    public void OnSoundOn()
    {
        soundOn.SetActive(true);
        soundOff.SetActive(false);
        PlayerPrefs.SetInt("Sound", 1);

        print(PlayerPrefs.GetInt("Sound"));
    }
    public void OnSoundOff()
    {
        soundOn.SetActive(false);
        soundOff.SetActive(true);
        PlayerPrefs.SetInt("Sound", 0);
    }
    #endregion            

    #region Scrool
    public void OnPointerDrag()
    {
        // The Scrollbar clamps its value to 0–1, so repeated calls stop at the end.
        scrollBar.value += 0.2f;
    }
    #endregion

    #region AudioMute
    /// <summary>
    /// Mutes and zeroes the volume of every AudioSource that FindObjectsOfType returns.
    /// </summary>
    void muteSound()
    {
        AudioSource[] allAudio = FindObjectsOfType<AudioSource>();
        foreach (AudioSource audioS in allAudio)
        {
            audioS.mute = true;
            audioS.volume = 0;
        }
    }
    /// <summary>
    /// Resets every source to volume 1, so any other per-source volume is lost.
    /// </summary>
    void UnMuteSound()
    {
        AudioSource[] allAudio = FindObjectsOfType<AudioSource>();
        foreach (AudioSource audioS in allAudio)
        {
            audioS.mute = false;
            audioS.volume = 1;
        }

    }
    #endregion AudioMute

}
