/*
 * Runs the level select screen. Start restores the scroll position, writes each row's star
 * requirement label, shows a coin unlock button on the first locked row, draws the fuel meter and
 * localized labels, and starts a fuel timer that ticks once a second. Taps are raycast from the
 * HUD camera: level icons go to OpenThisLevel, which checks fuel, sets LevelNumber and LevelMode
 * from the static tables and hands off to LoadThisScene. Locked icons open either the
 * not-enough-stars popup or the video unlock popup, and rewarded videos call back by method name.
 * Static fields keep their values across scene loads, so flags set before this scene loads are
 * acted on and cleared in Start.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using UnityEngine.SceneManagement;
using SmartLocalization;
using System.Collections.Generic;

public class LevelSelectScreen : MonoBehaviour
{
    public GameObject CCTCrossPromotion;
    public Camera HUDCam;
    /// <summary>
    /// Index 2 is faded out on the first game. Indices 0 and 1 are faded on a fresh game and hidden
    /// every frame once the level unlock is purchased.
    /// </summary>
    public tk2dSprite[] LevelLocks;
    public GameObject WatchVideoPopup, LoadingBG, NoFuelPopup, NotEnoughStarsPopup, NotEnoughCoinsPopup, UnlockPrecisionPopUp, BuyLevelsWithCoinsPopup, AllLevelIcons;
    /// <summary>
    /// Set when a locked icon opens the not-enough-stars popup. AfterVideoForLevelUnlock reads its
    /// name, so that callback depends on such a tap having happened first.
    /// </summary>
    private GameObject LockedLevelClicked;
    /// <summary>
    /// UpdateFuelMeter indexes FuelBar 0 to 19, so it needs at least 20 entries. RowUnlockButtons
    /// runs parallel to RowsStarsText, with entry i-1 for row i.
    /// </summary>
    public GameObject[] FuelBar, RowUnlockButtons;
    public GameObject precisionText;
    public tk2dSprite precisionLock;
    public tk2dTextMesh StarsTxt, CoinsTxt, PercentageLoadedTxt, FuelTimer, UnlockusingCoinsText;
    /// <summary>
    /// Entry i-1 of each row array belongs to row i. Start writes LocalizedTexts 0 to 10, so that
    /// array needs at least 11 entries.
    /// </summary>
    public tk2dTextMesh[] RowsStarsText, RowsStarsTextPrecision, LocalizedTexts;
    public BoxCollider Level2Col, Level3Col;
    public tk2dSprite Fade;
    public tk2dSlicedSprite LoadingBar;

    /// <summary>
    /// The level suffix of the tapped icon whose number matched IsVideoAdUnlockable. It is opened
    /// once the video finishes.
    /// </summary>
    private string VideoUnlockLevel;
    /// <summary>
    /// MinStarsRequired holds the shortfall of the first locked row and is reset before the
    /// precision pass. UnlockRowNumber and UnlockRowCoins are parsed by UnlockRowLevel and spent by
    /// YesUnlockLevel.
    /// </summary>
    private int MinStarsRequired, UnlockRowNumber, UnlockRowCoins;

    /// <summary>
    /// An empty string means "not resolved yet". Start resets it, and OpenThisLevel sets it to
    /// Cars, Ambulances, Buses, Trucks or Trailers.
    /// </summary>
    public static string LevelMode;
    /// <summary>
    /// Written by OpenThisLevel. Start reads it on return so the list scrolls back near the last
    /// level played.
    /// </summary>
    public static int LevelNumber;
    public static int[] AmbulanceLevel, BusLevel, CarsLevel, TrailersLevel, TrucksLevel, BusPrecision, CarsPrecision, TrailersPrecision, TrucksPrecision;

    /// <summary>
    /// Each normal level 1-100 stands in one of the five sets and each precision level 1-30 in one
    /// of the four; the truck levels are the ones StartLevel loads cargo for.
    /// </summary>
    static LevelSelectScreen()
    {
        // OpenThisLevel searches these arrays linearly. A number found in none of them leaves
        // LevelMode empty.
        AmbulanceLevel = new int[] { 5, 12, 20, 26, 33, 41, 48, 57, 64, 72, 78, 87, 97 };
        BusLevel = new int[] { 4, 11, 16, 24, 30, 37, 45, 52, 59, 67, 74, 82, 88, 93, 99 };
        CarsLevel = new int[] { 1, 2, 7, 13, 17, 21, 25, 27, 29, 32, 34, 36, 38, 42, 43, 46, 49, 51, 53, 56, 58, 60, 62, 65, 68, 69, 73, 76, 77, 81, 83, 84, 89, 91, 92, 94, 98, 100 };
        TrailersLevel = new int[] { 9, 15, 23, 31, 40, 47, 54, 63, 71, 79, 86, 96 };
        TrucksLevel = new int[] { 3, 6, 8, 10, 14, 18, 19, 22, 28, 35, 39, 44, 50, 55, 61, 66, 70, 75, 80, 85, 90, 95 };
        BusPrecision = new int[] { 3, 9, 14, 20, 26, 29 };
        CarsPrecision = new int[] { 1, 2, 5, 8, 11, 13, 16, 19, 22, 25, 28 };
        TrailersPrecision = new int[] { 6, 7, 12, 15, 18, 21, 24, 30 };
        TrucksPrecision = new int[] { 4, 10, 17, 23, 27 };
    }

    /// <summary>
    /// IsCoinUnlockable lets only the first still-locked row show its coin button. IsBackPressed
    /// makes Escape start the title screen load only once.
    /// </summary>
    private bool IsCoinUnlockable, IsBackPressed;
    public static bool IsLevelSelectDone, NotEnoughStars, ShowFuelEmpty, IsPlayingLockedLevel, FuelIsEmpty, CanUnlockLevelWithCoin, IsFromTitleScreen;

    private AudioSource AudSrc;
    public AudioClip[] Sounds;
    public Transform ScrollArea;

    void Awake()
    {
        // Awake runs before Start, so the text lookups in Start already use the chosen language.
        LanguageManager.Instance.ChangeLanguage(GameConstants.CurrentLanguage);
    }
    void Start()
    {
        AdMobAds.AdMobRef.RequestBanner();
        IsFromTitleScreen = false;
        IsCoinUnlockable = true;

        // Nothing here clears this flag, and it is static, so once set it stays true for the rest
        // of the run.
        if (!GameConstants.IsFreshGame)
        {
            CanUnlockLevelWithCoin = true;
        }

        if (FuelIsEmpty)
        {
            NoFuelPopup.SetActive(true);
        }
        // Precision mode opens once normal level 10 has a score or the level unlock was purchased.
        if (GameConstants.GetLevelScore(10) > 0 || GameConstants.IsLevelUnlockPurchased)
        {
            precisionLock.gameObject.SetActive(false);
        }
        else
        {
            precisionText.SetActive(true);
            precisionLock.gameObject.SetActive(true);
        }
        AudSrc = GetComponent<AudioSource>();
        IsLevelSelectDone = true;
        LevelMode = "";
        StarsTxt.text = GameConstants.GameTotalStars.ToString("000") + "/500";
        CoinsTxt.text = GameConstants.GameTotalCoins.ToString("000");
        StartCoroutine("FadingScreen");
        MinStarsRequired = 0;
        IsPlayingLockedLevel = false;

        if (LevelNumber > 2)
        {
            // Integer division groups levels by three, then shifts 0.7 per group. For example,
            // level 10 gives 10/3 = 3, so y = (3-1)*0.7 = 1.4. Level 3 gives 0, and levels 1 and 2
            // keep the scene's position.
            ScrollArea.transform.localPosition = new Vector3(0, ((LevelNumber / 3) - 1) * 0.7f, 0);
        }
        CameraTouchOrbit.CurrentVehicleIndex = 0;

        // The fuel popup wins over the star pulse. Each flag is cleared after use so it fires only
        // once.
        if (ShowFuelEmpty)
        {
            ShowFuelPopup();
            ShowFuelEmpty = false;
        }
        else if (NotEnoughStars)
        {
            // Yoyo with 4 loops scales the star counter up to 2x and back twice, over 2 s in all.
            HOTween.To(StarsTxt.transform.parent.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f)).Loops(4, LoopType.Yoyo).Ease(EaseType.Linear));
            NotEnoughStars = false;
        }

        // The shortfall for row i is its star requirement minus the normal star total. For
        // example, a requirement of 60 with 45 stars gives 15, and both numbers go into the label.
        // A row counts as unlocked when the shortfall is 0 or less, or when levels were purchased.
        for (int i = 1; i <= RowsStarsText.Length; i++)
        {
            int remStars = GameConstants.GetLevelRowStarsReq(i) - GameConstants.GameTotalStars;
            if (remStars > 0 && !GameConstants.IsLevelUnlockPurchased)
            {
                if (MinStarsRequired == 0)
                {
                    MinStarsRequired = remStars;
                }
                RowsStarsText[i - 1].text = string.Format(LanguageManager.Instance.GetTextValue("RequireStars"), GameConstants.GetLevelRowStarsReq(i), remStars);
                // After the first locked row takes the button, IsCoinUnlockable turns false, so
                // every later locked row hides its button.
                if (CanUnlockLevelWithCoin && IsCoinUnlockable)
                {
                    RowUnlockButtons[i - 1].SetActive(true);
                    IsCoinUnlockable = false;
                }
                else
                {
                    RowUnlockButtons[i - 1].SetActive(false);
                }
            }
            else
            {
                RowsStarsText[i - 1].text = "Unlocked";
                if (GameConstants.GetVideoUnlockedRow(i) == false)
                {
                    // Runs once per row, the first time that row is seen unlocked. It marks the
                    // level number (i+1)*3+1 as video-unlockable, so row 1 gives 7 and row 2 gives
                    // 10. Rows are checked in order, so if several rows are new, the highest one
                    // wins. Taps on locked icons compare their suffix with this value.
                    GameConstants.IsVideoAdUnlockable = ((i + 1) * 3) + 1;
                    GameConstants.SetVideoUnlockedRow(i, true);
                }
            }
        }

        MinStarsRequired = 0;
        // The precision rows use the same per-row requirements, but measured against the precision
        // star total. They get no coin buttons and no video rows.
        for (int i = 1; i <= RowsStarsTextPrecision.Length; i++)
        {
            int remStars = GameConstants.GetLevelRowStarsReq(i) - GameConstants.GameTotalStarsPrecision;
            if (remStars > 0 && !GameConstants.IsLevelUnlockPurchased)
            {
                if (MinStarsRequired == 0)
                {
                    MinStarsRequired = remStars;
                }
                RowsStarsTextPrecision[i - 1].text = string.Format(LanguageManager.Instance.GetTextValue("RequireStars"), GameConstants.GetLevelRowStarsReq(i), remStars);
            }
            else
            {
                RowsStarsTextPrecision[i - 1].text = "Unlocked";
            }
        }

        UpdateFuelMeter();
        // The first call runs at once, then once a second for as long as the screen lives.
        InvokeRepeating("UpdateFuelTimer", 0f, 1f);

        LocalizedTexts[0].text = LanguageManager.Instance.GetTextValue("FillSlotsNow");
        LocalizedTexts[1].text = LanguageManager.Instance.GetTextValue("Wait5minutes");
        // Entries 2 and 4 share the same "Watch" text.
        LocalizedTexts[2].text = LocalizedTexts[4].text = LanguageManager.Instance.GetTextValue("Watch");
        LocalizedTexts[3].text = LanguageManager.Instance.GetTextValue("UnlockThisLevel");
        LocalizedTexts[5].text = LanguageManager.Instance.GetTextValue("NotEnoughStars");
        LocalizedTexts[6].text = LanguageManager.Instance.GetTextValue("NotEnoughCoins");
        LocalizedTexts[7].text = string.Format(LanguageManager.Instance.GetTextValue("UnlockLlevels"), 1000);
        LocalizedTexts[8].text = LanguageManager.Instance.GetTextValue("Yes");
        LocalizedTexts[9].text = LanguageManager.Instance.GetTextValue("FuelMeter");
        LocalizedTexts[10].text = LanguageManager.Instance.GetTextValue("LevelSelect");

        // The panel stays hidden for good once its app was installed from it.
        if (GameConstants.IsAppInstalled)
        {
            CCTCrossPromotion.SetActive(false);
        }
    }//end of Start()

    /// <summary>
    /// Called with a button name. "Install" opens the store page, hides the panel and records the
    /// install so Start keeps it hidden from then on. "Close" only hides it, and other names are
    /// ignored.
    /// </summary>
    public void CrossPromotionDisplay(string name)
    {
        switch (name)
        {
            case "Install":
                Application.OpenURL("market://details?id=com.example.crosspromo");
                CCTCrossPromotion.SetActive(false);
                GameConstants.IsAppInstalled = true;
                break;
            case "Close":
                CCTCrossPromotion.SetActive(false);
                break;
            default:
                break;
        }
    }
    void UpdateFuelTimer()
    {
        // Below a full tank of 20, shows the seconds value plus 300 as minutes and seconds, e.g.
        // -35 gives 265 s, "4:25 min". The value counts down a second a call; at -300 one fuel
        // unit comes back and the next 300 s start.
        if (GameConstants.CurrentFuelLevel < 20)
        {
            if (--GameConstants.TimeTillNextFuelFill <= -300)
            {
                GameConstants.TimeTillNextFuelFill = 0;
                GameConstants.CurrentFuelLevel++;
                UpdateFuelMeter();
            }

            // Mathf.Floor turns the minutes into a whole number. For example, 265 s gives
            // floor(265/60) = 4 and 265 % 60 = 25.
            FuelTimer.text = string.Format("{0:0}:{1:00} min", Mathf.Floor((GameConstants.TimeTillNextFuelFill + 300) / 60), (GameConstants.TimeTillNextFuelFill + 300) % 60);
        }
        else
        {
            FuelTimer.text = "00 : 00";
        }
    }
    /// <summary>
    /// Bar i is shown when i is below the fuel level, so a level of 7 shows bars 0 to 6. A level of
    /// 0 hides them all.
    /// </summary>
    void UpdateFuelMeter()
    {
        for (int i = 0; i < 20; i++)
        {
            FuelBar[i].SetActive(i < GameConstants.CurrentFuelLevel);
        }
    }
    /// <summary>
    /// Subscribing on enable and unsubscribing on disable stops an inactive or destroyed screen
    /// from handling taps.
    /// </summary>
    void OnEnable()
    {
        Gesture.onShortTapE += Gesture_onShortTapE;
    }

    private void OnDisable()
    {
        Gesture.onShortTapE -= Gesture_onShortTapE;
    }

    private void Gesture_onShortTapE(Vector2 pos)
    {
        RaycastHit hit;
        if (Physics.Raycast(HUDCam.ScreenPointToRay(pos), out hit, 100))
        {
            if (hit.collider.gameObject.CompareTag("LevelIcon"))
            {
                if (GameConstants.IsSoundEnabled)
                {
                    AudSrc.PlayOneShot(Sounds[0]);
                }

                // Icon names carry a prefix: 6 characters in normal mode and 10 in precision mode.
                // What remains is a level number, "intro" or "garage", so every icon name must be
                // at least as long as its prefix.
                if (SplashScreen.isNormalLevel)
                {
                    StartCoroutine("OpenThisLevel", hit.collider.gameObject.name.Substring(6));
                }
                else
                {
                    StartCoroutine("OpenThisLevel", hit.collider.gameObject.name.Substring(10));
                }
            }
            else if (hit.collider.gameObject.CompareTag("LevelLocked"))
            {
                // On a fresh game, taps on locked icons are ignored.
                if (GameConstants.IsFreshGame) return;

                // Only the locked icon whose suffix equals IsVideoAdUnlockable offers a video
                // unlock. Any other shows the stars popup and remembers the icon for
                // AfterVideoForLevelUnlock.
                if (hit.collider.gameObject.name.Substring(6) != GameConstants.IsVideoAdUnlockable.ToString())
                {
                    NotEnoughStarsPopup.SetActive(true);
                    LockedLevelClicked = hit.collider.gameObject;
                }
                else
                {
                    VideoUnlockLevel = hit.collider.gameObject.name.Substring(6);
                    WatchVideoPopup.SetActive(true);
                }
            }
        }
    }//end of Gesture_onShortTapE()

    void Update()
    {
        // Escape closes only the first open popup in this order. When none is open, it starts the
        // title screen load once.
        if (Input.GetKeyDown(KeyCode.Escape) && IsBackPressed == false)
        {
            if (NoFuelPopup.activeSelf)
            {
                NoFuelPopup.SetActive(false);
            }
            else if (NotEnoughStarsPopup.activeSelf)
            {
                NotEnoughStarsPopup.SetActive(false);
            }
            else if (BuyLevelsWithCoinsPopup.activeSelf)
            {
                BuyLevelsWithCoinsPopup.SetActive(false);
            }
            else if (NotEnoughCoinsPopup.activeSelf)
            {
                NotEnoughCoinsPopup.SetActive(false);
            }
            else if (WatchVideoPopup.activeSelf)
            {
                WatchVideoPopup.SetActive(false);
            }
            else
            {
                IsBackPressed = true;
                StartCoroutine("LoadThisScene", "2_TitleScreen");
            }
        }

        // Checked every frame, so a purchase made while this screen is open hides the two locks
        // right away.
        if (GameConstants.IsLevelUnlockPurchased)
        {
            LevelLocks[0].gameObject.SetActive(false);
            LevelLocks[1].gameObject.SetActive(false);
        }

    }//end of Update()

    /// <summary>
    /// The fade runs alpha from 1 down to 0 in 0.01 steps, about 100 steps, each waiting at least
    /// 0.01 s. The first-game or fresh-game lock fades run only after the screen has cleared.
    /// </summary>
    IEnumerator FadingScreen()
    {
        Fade.gameObject.SetActive(true);
        for (float f = 1f; f > 0f; f -= 0.01f)
        {
            Fade.color = new Color(0, 0, 0, f);
            yield return new WaitForSeconds(0.01f);
        }

        if (SplashScreen.isNormalLevel && GameConstants.IsFirstGameStarted)
        {
            Debug.Log("first game started");

            HOTween.To(LevelLocks[2].transform, 1f, new TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f)).Ease(EaseType.Linear));
            // The alpha steps down from 255 by 3. Since 255 is a multiple of 3, it hits exactly 0
            // after 85 steps and the loop stops without the byte wrapping around.
            for (byte i = 255; i > 0; i -= 3)
            {
                LevelLocks[2].color = new Color32(255, 255, 255, i);

                yield return new WaitForSeconds(0.01f);
                GameConstants.IsFirstGameStarted = false;
            }
        }


        if (SplashScreen.isNormalLevel)
        {
            if (GameConstants.GetLevelScore(1) > 0)
            {
                Debug.Log("Level score is greater than 1");

                // When level 1 has a score on a fresh game, locks 0 and 1 grow and fade out.
                // Clearing IsFreshGame lets later visits enable coin unlocks and taps on locked
                // icons.
                if (GameConstants.IsFreshGame)
                {
                    HOTween.To(LevelLocks[0].transform, 1f, new TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f)).Ease(EaseType.Linear));
                    Debug.Log(gameObject.name + " level icon");
                    HOTween.To(LevelLocks[1].transform, 1f, new TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f)).Ease(EaseType.Linear));
                    for (byte i = 255; i > 0; i -= 3)
                    {
                        LevelLocks[0].color = new Color32(255, 255, 255, i);

                        LevelLocks[1].color = new Color32(255, 255, 255, i);

                        yield return new WaitForSeconds(0.01f);
                        GameConstants.IsFreshGame = false;
                    }
                }
            }
        }
        else
        {
            // Precision mode does the same, but checks the precision score of level 1.
            if (GameConstants.GetLevelScorePrecision(1) > 0 && GameConstants.IsFreshGame)
            {

                HOTween.To(LevelLocks[0].transform, 1f, new TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f)).Ease(EaseType.Linear));

                HOTween.To(LevelLocks[1].transform, 1f, new TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f)).Ease(EaseType.Linear));
                for (byte i = 255; i > 0; i -= 3)
                {
                    LevelLocks[0].color = new Color32(255, 255, 255, i);
                    LevelLocks[1].color = new Color32(255, 255, 255, i);

                    yield return new WaitForSeconds(0.01f);
                    GameConstants.IsFreshGame = false;
                }
            }
        }
    }//end of fadingScreen()

    /// <summary>
    /// Called by button name and plays the click sound first. Names that aren't listed only play
    /// the click.
    /// </summary>
    void ButtonActions(string actn)
    {
        if (GameConstants.IsSoundEnabled)
        {
            AudSrc.PlayOneShot(Sounds[0]);
        }

        switch (actn)
        {
            case "CloseFuelPopup":
                NoFuelPopup.SetActive(false);
                break;
            case "CloseNotEnoughStars":
                NotEnoughStarsPopup.SetActive(false);
                break;
            case "CloseWatchVideoPopup":
                WatchVideoPopup.SetActive(false);
                break;
            case "ClosePrecisionPopUp":
                UnlockPrecisionPopUp.SetActive(false);
                break;
            case "CloseBuyWithCoinsPopup":
                BuyLevelsWithCoinsPopup.SetActive(false);
                break;
            case "GoToStore":
                // Store reads the tab and the previous scene once the Garage scene loads, so both
                // must be set before the load starts.
                Store.OpenThisTab = "Coins";
                NotEnoughCoinsPopup.SetActive(false);
                LoadingBG.SetActive(true);
                Store.PreviousScreen = SceneManager.GetActiveScene().name;
                StartCoroutine("LoadThisScene", "Garage");
                break;
            // Each rewarded video sends its reward message back to this screen once watched.
            case "ShowVideoAd":
                AdMobAds.AdMobRef.ShowRewardedVideo(gameObject, "AfterShowVideoAd");
                break;
            case "WatchVideoForLevelUnlock":
                AdMobAds.AdMobRef.ShowRewardedVideo(gameObject, "AfterVideoForLevelUnlock");
                break;
            case "WatchVideoToUnlockLevel":
                AdMobAds.AdMobRef.ShowRewardedVideo(gameObject, "AfterWatchVideoUnlockLevel");
                break;
            case "UnlockPrecision":
                UnlockPrecisionPopUp.SetActive(true);
                break;
            default:
                break;
        }
    }//end of ButtonActions()

    void AfterShowVideoAd()
    {
        // Adds 2 fuel, capped at a full tank. For example, 19 becomes 21 and is then clamped to
        // 20.
        GameConstants.CurrentFuelLevel += 2;
        if (GameConstants.CurrentFuelLevel > 20)
            GameConstants.CurrentFuelLevel = 20;
        UpdateFuelMeter();
    }//end of AfterShowVideoAd()

    /// <summary>
    /// Records the video unlock for the current unlockable level and moves on to the next number.
    /// VideoUnlockLevel equals the old value, because the popup only opens when the suffix matches.
    /// </summary>
    void AfterWatchVideoUnlockLevel()
    {
        GameConstants.SetVideoUnlockedLevel(GameConstants.IsVideoAdUnlockable, true);
        GameConstants.IsVideoAdUnlockable++;
        StartCoroutine("OpenThisLevel", VideoUnlockLevel);
    }//end of AfterWatchVideoUnlockLevel()

    /// <summary>
    /// Lets the player play the remembered locked level without unlocking it, and marks this with
    /// IsPlayingLockedLevel. The prefix length depends on the mode, as in the tap handler.
    /// </summary>
    void AfterVideoForLevelUnlock()
    {
        NotEnoughStarsPopup.SetActive(false);
        IsPlayingLockedLevel = true;
        StartCoroutine("OpenThisLevel", LockedLevelClicked.name.Substring(SplashScreen.isNormalLevel ? 6 : 10));
    }//end of AfterVideoForLevelUnlock()

    void ShowFuelPopup()
    {
        NoFuelPopup.SetActive(true);
    }
    void HideFuelPopup()
    {
        NoFuelPopup.SetActive(false);
    }

    void YesUnlockLevel()
    {
        BuyLevelsWithCoinsPopup.SetActive(false);

        // Equal coins are enough: 500 coins against a cost of 500 leaves 0. Reloading the scene
        // reruns Start, so the row labels and buttons reflect the new requirement.
        if (GameConstants.GameTotalCoins >= UnlockRowCoins)
        {
            GameConstants.GameTotalCoins -= UnlockRowCoins;
            GameConstants.ChangeLevelRowStarReq(UnlockRowNumber);
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            NotEnoughCoinsPopup.SetActive(true);
        }
    }//end of YesUnlockLevel()


    /// <summary>
    /// Shows a progress bar driven by random values, not by real load progress. Random.Range(30,
    /// 55) gives 30 to 54, times 4, so the bar is 120 to 216 wide and the label shows 30 to 54 %.
    /// The second step shows 65 to 89 %. The scene loads synchronously after waits totalling
    /// roughly 2.1 to 5.1 s.
    /// </summary>
    IEnumerator LoadThisScene(string SceneName)
    {
        AdMobAds.AdMobRef.HideBannerBottom();
        AdMobAds.AdMobRef.RequestBannerRectangle();

        LoadingBG.SetActive(true);
        LoadingBar.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        int randomProgress = Random.Range(30, 55) * 4;
        PercentageLoadedTxt.text = LanguageManager.Instance.GetTextValue("Loading") + "   " + (randomProgress / 4) + " %";
        LoadingBar.dimensions = new Vector2(randomProgress, 15f);
        yield return new WaitForSeconds(Random.Range(1f, 3f));

        randomProgress = Random.Range(65, 90) * 4;
        PercentageLoadedTxt.text = LanguageManager.Instance.GetTextValue("Loading") + "   " + (randomProgress / 4) + " %";
        LoadingBar.dimensions = new Vector2(randomProgress, 15f);
        yield return new WaitForSeconds(Random.Range(1f, 2f));
        AdMobAds.AdMobRef.HideBannerCentre();

        SceneManager.LoadScene(SceneName);
    }

    private AsyncOperation async = null;

    /// <summary>
    /// Maps load progress from 0 to 1 onto a percentage and 4 units of bar width per percent. For
    /// example, 0.5 gives 50 % and a width of 200.
    /// </summary>
    void CalculateProgress()
    {
        int progress = Mathf.FloorToInt(async.progress * 100);

        PercentageLoadedTxt.text = LanguageManager.Instance.GetTextValue("Loading") + "   " + progress + " %";
        LoadingBar.dimensions = new Vector2(progress * 4, 15f);
    }

    /// <summary>
    /// "intro" and "garage" fade to black and then load their scenes. Any other value needs at
    /// least 1 fuel and must parse as an integer. This method does not spend fuel.
    /// </summary>
    IEnumerator OpenThisLevel(string lvlNumber)
    {
        if (GameConstants.IsSoundEnabled)
        {
            AudSrc.PlayOneShot(Sounds[0]);
        }
        if (lvlNumber == "intro")
        {
            LoadingBG.SetActive(true);
            for (float f = 0f; f < 1f; f += 0.1f)
            {
                Fade.color = new Color(0, 0, 0, f);
                yield return new WaitForSeconds(0.01f);
            }
            StartCoroutine("LoadThisScene", "2_TitleScreen");
        }
        else if (lvlNumber == "garage")
        {
            LoadingBG.SetActive(true);
            for (float f = 0f; f < 1f; f += 0.1f)
            {
                Fade.color = new Color(0, 0, 0, f);
                yield return new WaitForSeconds(0.01f);
            }
            StartCoroutine("LoadThisScene", "Garage");
        }
        else
        {
            if (GameConstants.CurrentFuelLevel >= 1)
            {
                LevelNumber = int.Parse(lvlNumber);
                LoadingBG.SetActive(true);

                // Checks Cars, Ambulances, Buses and Trucks in turn, then Trailers. For example, 5
                // resolves to Ambulances and 9 to Trailers. Start resets LevelMode, so each visit
                // starts from empty.
                if (SplashScreen.isNormalLevel)
                {
                    if (LevelMode == "")
                    {
                        for (int i = 0; i < CarsLevel.Length; i++)
                        {
                            if (CarsLevel[i] == LevelNumber)
                            {
                                LevelMode = "Cars";
                                break;
                            }
                        }
                    }
                    if (LevelMode == "")
                    {
                        for (int i = 0; i < AmbulanceLevel.Length; i++)
                        {
                            if (AmbulanceLevel[i] == LevelNumber)
                            {
                                LevelMode = "Ambulances";
                                break;
                            }
                        }
                    }
                    if (LevelMode == "")
                    {
                        for (int i = 0; i < BusLevel.Length; i++)
                        {
                            if (BusLevel[i] == LevelNumber)
                            {
                                LevelMode = "Buses";
                                break;
                            }
                        }
                    }
                    if (LevelMode == "")
                    {
                        for (int i = 0; i < TrucksLevel.Length; i++)
                        {
                            if (TrucksLevel[i] == LevelNumber)
                            {
                                LevelMode = "Trucks";
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < TrailersLevel.Length; i++)
                    {
                        if (TrailersLevel[i] == LevelNumber)
                        {
                            LevelMode = "Trailers";
                            break;
                        }
                    }
                }
                else
                {
                    // Precision levels use their own tables. For example, 7 resolves to Trailers
                    // and 4 to Trucks.
                    if (LevelMode == "")
                    {
						for (int i = 0; i < CarsPrecision.Length; i++)
                        {
							if (CarsPrecision[i] == LevelNumber)
                            {
								LevelMode = "Cars";
                                break;
                            }
                        }
                    }
                    if (LevelMode == "")
                    {
						for (int i = 0; i < BusPrecision.Length; i++)
                        {
							if (BusPrecision[i] == LevelNumber)
                            {
								LevelMode = "Buses";
                                break;
                            }
                        }
                    }
                    if (LevelMode == "")
                    {
						for (int i = 0; i < TrucksPrecision.Length; i++)
                        {
							if (TrucksPrecision[i] == LevelNumber)
                            {
								LevelMode = "Trucks";
                                break;
                            }
                        }
                    }
                    if (LevelMode == "")
                    {
						for (int i = 0; i < TrailersPrecision.Length; i++)
                        {
							if (TrailersPrecision[i] == LevelNumber)
                            {
								LevelMode = "Trailers";
                                break;
                            }
                        }
                    }
                }
                // Fades to black in 10 steps of 0.1 before the Level scene loads.
                for (float f = 0f; f < 1f; f += 0.1f)
                {
                    Fade.color = new Color(0, 0, 0, f);
                    yield return new WaitForSeconds(0.01f);
                }
                StartCoroutine("LoadThisScene", "Level");
            }
            else
            {//if out of fuel, then show poup
                NoFuelPopup.SetActive(true);
            }
        }
    }//end of OpenThisLevel()

    /// <summary>
    /// Takes a row and a cost in one string: the first two characters are the row number, the third
    /// is skipped, and the rest is the coin cost. For example, "02:750" gives row 2 and 750 coins.
    /// </summary>
    void UnlockRowLevel(string rowCoins)
    {
        UnlockRowNumber = int.Parse(rowCoins.Substring(0, 2));
        UnlockRowCoins = int.Parse(rowCoins.Substring(3));
        UnlockusingCoinsText.text = string.Format(LanguageManager.Instance.GetTextValue("UnlockLlevels"), UnlockRowCoins);
        BuyLevelsWithCoinsPopup.SetActive(true);
    }
}//end of classs
