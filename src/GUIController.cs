/*
 * Runs the game's whole screen layer as a single Unity component, switching panels for the main
 * menu, in-game HUD, pause menu, save-me prompt, summary, shop, login, special offer and
 * tournament results. Panels are never enabled or disabled to switch screens; each is shown by
 * setting its local position to zero and hidden by moving it 100 units to the right. Awake caches
 * every child node by path, subscribes to static events from GameController, UserProfile,
 * ShopController, LeaderboardsController and the ad banner controller, then runs each Initialize
 * step. Each screen method also rebinds controller and keyboard buttons through
 * ButtonInputListener and records the active screen in the static subMenuState. The save-me flow
 * chains a camera zoom coroutine, a countdown coroutine and native-alert purchase callbacks, all
 * sharing currentSaveMeIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Script contains all GUI controller functionalities
/// </summary>

public class GUIController : MonoBehaviour
{
    #region variables
    /// <summary>
    /// Labels passed to ButtonInputListener alongside a button binding, so the on-screen hint for
    /// that button reads PLAY, MENU, DISMISS and so on.
    /// </summary>
    public const string PLAY = "PLAY";
    public const string PLAY_AGAIN = "PLAY AGAIN";
    public const string RESUME = "RESUME";
    public const string MENU = "MENU";
    public const string SETTINGS = "SETTINGS";
    public const string DISMISS = "DISMISS";
    public const string SAVE_ME = "SAVE ME";
    public const string SET_SPEED = "SET SPEED";
    public const string SENSITIVITY = "SENSITIVITY";
    public const string OK = "OK";
    public const string YES = "YES";
    public const string NO = "NO";

    public string LeaderboardTimeoutTxt = "H:14 M:34 s:23";
    public string LeaderboardTimeoutDisabledTxt = "INACTIVE";
    public string TutorialText = "Drag to steer";

    /// <summary>
    /// Assigned in Awake from MainMenu/Center/WeeklyFrame/WeeklyTimeout. It shows either the time
    /// left in the weekly tournament or LeaderboardTimeoutDisabledTxt while the chosen speed is
    /// locked.
    /// </summary>
    [HideInInspector]
    public SpriteText LeaderboardTimeout;
    private SpriteText leaderboardTimeoutInInfo;

    /// <summary>
    /// Reference to singletone instance
    /// </summary>
    public static GUIController instance;

    private Transform hud;

    private Transform mainMenu;

    private Transform ingameMenu;

    private Transform lockedPanel;

    private Transform leaderboardPanel;

    private Transform settingsPopup;

    private GameController gc;

    private SpriteText startingSpeed;

    private SpriteText lockedSpeedText;

    private SpriteText lockedPanelGoBackText;

    // for speed buttons
    private SpriteText speedText;

    private UIButton btnSlower;

    private UIButton btnFaster;

    private UIButton btnPlay;

    private SpriteText coinAmountMainMenu;

    private SpriteText coinAmountSaveMe;

    private SpriteText coinAmountGainedSummary;

    private SpriteText shipCounter;

    private SpriteText shipPlayCounter;

    private SpriteText shipSummaryPlayCounter;

    private GameObject shipCounterNode;

    private GameObject shipCounterPlayNode;

    private GameObject shipCounterReplayNode;

    private SpriteText saveMeCoinCost;

    private UIRadioBtn radioButtonLives;

    private UIRadioBtn radioButtonShop;

    private UIRadioBtn radioButtonCoins;

    private Color activeTextColor;

    /// <summary>
    /// Static so the currentSubmenuState property can report the active screen without an instance.
    /// Every screen method overwrites it, and SetSpeedLocked reads it to decide whether to rebind
    /// the main-menu buttons.
    /// </summary>
    private static SubMenuState subMenuState;

    private LeaderboardGUI leaderboardGui;

    private SpriteText leaderboardMyAndTopScoreText;

    /// <summary>
    /// True while the leaderboard widget shows the player's own score, in which case the toggle
    /// button reads "TOP"; MainMenu resets it to true on every visit.
    /// </summary>
    private bool showingMyScore = true;

    /// <summary>
    /// Raised at the end of MainMenu's panel and counter setup, each time the main menu is entered.
    /// </summary>
    public delegate void MainMenuEnteredHandler();
    public static event MainMenuEnteredHandler OnMainMenuEntered;

    public delegate void SetFasterTappedHandler();
    public static event SetFasterTappedHandler OnSetFasterTapped;

    /// <summary>
    /// Is bool that indicates that the Summary screen was already accessed this game-run
    /// </summary>
    private bool summaryScreenVisited;

    /// <summary>
    /// Current index of Speed threshold in max unlocked
    /// </summary>
    private int currentSpeedThresholdIndex;
    #endregion

    #region saveMeVariables

    /// <summary>
    /// Seconds the save-me countdown runs before the game ends; ProceedSaveMe also divides by it so
    /// the progress circle drains from 1 to 0 over exactly this time.
    /// </summary>
    public static float saveMeTimeout = 1f;

    /// <summary>
    /// Upper bound on save-me prompts in one run. ShowSaveMePopup ends the game once the
    /// incremented index minus one equals this value, so with 8 the ninth death goes straight to
    /// game over.
    /// </summary>
    public static int maxSaveMeIndex = 8;

    /// <summary>
    /// Length in seconds of the camera field-of-view widening that plays while the save-me popup is
    /// up.
    /// </summary>
    private const float saveMeTransitionDuration = 1f;

    /// <summary>
    /// Defines how does often the add appears (2 = each 2nd time)
    /// </summary>
    public static int saveMeWithAdInterval = 2;

    /// <summary>
    /// Backing flag for SaveMeUsingAd. ProceedSaveMe, OnSaveMeCostPaid and DismissSaveMe read it to
    /// tell listeners whether this prompt offered an ad or a coin payment.
    /// </summary>
    private bool saveMeUsingAd = false;
    /// <summary>
    /// Setting this also swaps the repair button's visuals, showing the AdsVersion child for true
    /// and the CoinsVersion child for false, so the flag and the button art always agree.
    /// </summary>
    public bool SaveMeUsingAd
    {
        get
        {
            return saveMeUsingAd;
        }
        set
        {
            saveMeUsingAd = value;
            adsVersion.SetActive(value);
            coinsVersion.SetActive(!value);
        }
    }

    public static event SaveMeTimedOutHandler OnSaveMeTimedOut;

    public delegate void SaveMeUsedHandler(int saveMeLevel);
    public static event SaveMeUsedHandler OnSaveMeUsed;

    public delegate void SaveMeWithAdUsedHandler(int saveMeLevel);
    public static event SaveMeWithAdUsedHandler OnSaveMeWithAdUsed;

    public static event SaveMeDismissedHandler OnSaveMeDismissed;

    public static event SaveMeCoinPackCanceledHandler OnSaveMeCoinPackCanceled;

    public static event SaveMeCoinPackPurchaseSuccessHandler OnSaveMeCoinPackPurchasedSuccess;

    public static event SaveMeCoinPackPurchaseFailedHandler OnSaveMeCoinPackPurchaseFailed;

    public delegate void SaveMeCoinPackCanceledHandler(int saveMeLevel);

    public delegate void SaveMeCoinPackPurchaseSuccessHandler(int saveMeLevel);

    public delegate void SaveMeCoinPackPurchaseFailedHandler(int saveMeLevel);

    public delegate void SaveMeDismissedHandler(int saveMeLevel, SaveMeType type);

    public delegate void SaveMeTimedOutHandler(int saveMeLevel, SaveMeType type);

    private Transform saveMe;

    private ProgressCircle progressCircle;

    private UIButton saveMeButton;

    private UIProgressBar saveMeProgressBar;

    private GameObject adsVersion;

    private GameObject coinsVersion;

    private SpriteText currentSaveMeLabel;

    private SpriteText maxSaveMeLabel;

    private int currentSaveMeIndex;

    /// <summary>
    /// Global switch for ad-based saves; ShowSaveMePopup combines it with ad availability and
    /// saveMeWithAdInterval before offering an ad.
    /// </summary>
    public static bool saveMeWithAdAllowed = false;

    /// <summary>
    /// Elapsed time of the current SaveMeTransition. OnSaveMeStarted zeroes it before starting the
    /// coroutine so each save-me zoom starts from the base field of view.
    /// </summary>
    private float saveMeTransitionTimer = 0f;

    public static event SummaryScreenToMainMenuHandeler OnSummaryScreenToMainMenuTransition;

    public delegate void SummaryScreenToMainMenuHandeler();
    #endregion

    #region audioSettingsVariables

    private Renderer sfxOffSign;

    private Renderer sfxInGame;

    private Renderer musicOffSign;

    private Renderer musicInGame;

    private GameObject soundsHolder;

    private GameObject counters;

    #endregion

    #region SpecialOfferPopup

    public static event SpecialOfferDismissedHandler OnSpecialOfferDismissed;

    public delegate void SpecialOfferDismissedHandler(SpecialOfferType offerType);

    public bool inSpecialOffer = false;

    public SpecialOfferType offerType;

    #endregion

    #region quitGame

    private Transform quitGamePanel;

    #endregion

    #region SpeedChanging
    // for speed changing
    private SpriteText speedValueText;

    private SpriteText speedInfoText;
    #endregion

    #region SensitivityBarsVariables
    /// <summary>
    /// Static because the static GetSavedSensitivity writes all three. They are only set by
    /// InitializeSensitivityBars, so GetSavedSensitivity can run only after Awake.
    /// </summary>
    private static UISlider sensitivitySlider;
    private static UISlider settingsSensitivitySlider;
    private static UISlider summaryScreenSensitivitySlider;
    #endregion

    #region shopVariables

    private Transform shop;

    private Transform coinsPanel;

    private Transform shipsPanel;

    private Transform shopPanel;

    #endregion

    #region SummaryScreenVariables
    /// <summary>
    /// Pointer to Summary screen
    /// </summary>
    private Transform summaryScreen;

    /// <summary>
    /// Pointer to lower part of Summary screen window (moves away when showing Hiscore)
    /// </summary>
    private Transform lowerPart;

    /// <summary>
    /// Pointer to container with Hiscore info
    /// </summary>
    private Transform hiscorePanel;

    /// <summary>
    /// Label for "You unlocked higher speed"
    /// </summary>
    private SpriteText unlockedSpeedInfo;

    // for tutorial
    private SpriteText textPosition;

    private TubeGenerator tube;
    #endregion

    #region shipRestored
    private SpriteText speedValue;

    #endregion

    #region LoginPopupVariables

    private Transform loginPopup;

    private UIButton loginButton;

    private UITextField nickField;

    /// <summary>
    /// Guards against starting a second BlinkCaret coroutine when focus events repeat.
    /// </summary>
    private bool m_blinkCarretRunning = false;
    /// <summary>
    /// Set when the nick field commits or loses focus; the next OnFocus then clears the text so the
    /// player starts typing into an empty field.
    /// </summary>
    private bool m_comitted = false;

    #endregion

    #region Sliding hud variables
    private Transform loadingScreen;

    private Transform speedCounter;

    private Transform downLeftSide;

    private UIProgressBar competitionBar;

    #endregion

    #region InfoPanel

    private Transform lbInfoPanel;

    #endregion

    #region SpecialOfferPopupVariables

    private Transform specialOfferPopup;

    private SpriteText specialOfferTitle;

    private Animation specialOfferAnim;

    public Material goldenFontMaterial;

    #endregion

    #region TournamentResults
    private Transform tournamentResultsPanel;

    private Transform[] tournamentResultsRows;

    private SpriteText weeklyBonusMain;

    private SpriteText weeklyBonus01;

    private SpriteText weeklyBonus02;

    private SpriteText weeklyBonus03;

    private SpriteText weeklyBonus04;

    #endregion

    #region xmlVersion
    private static SpriteText xmlVersionLabel;
    #endregion

    #region SignIn
    private Transform achievBut;
    private Transform leaderBut;
    private Transform signinBut;
    #endregion

    /// <summary>
    /// Getter for singletone instance
    /// </summary>
    /// <returns>Instance</returns>
    public static GUIController Instance()
    {
        return instance;
    }

    public static SubMenuState currentSubmenuState
    {
        get
        {
            return subMenuState;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Keeps the first GUIController as the static instance; a later one still initialises
        // itself but only logs a warning and does not replace the reference.
        if (instance == null)
            instance = this;
        else
            Debug.LogWarning("GUIController.Awake(): multiple instances of GUIController exists or GUIController.Awake() was called multiple times!)");

        // InitializeHUD must run first because MainMenu, Play and ShowShop move the hud transform
        // it assigns.
        InitializeHUD();
        mainMenu = transform.Find("MainMenu");
        ingameMenu = transform.Find("InGameMenu");
        startingSpeed = transform.Find("MainMenu/Center/StartingSpeed").GetComponent<SpriteText>();
        btnSlower = transform.Find("MainMenu/Center/But_Slower").GetComponent<UIButton>();
        btnFaster = transform.Find("MainMenu/Center/But_Faster").GetComponent<UIButton>();
        btnPlay = transform.Find("MainMenu/Center/But_Play").GetComponent<UIButton>();

        lockedPanel = transform.Find("MainMenu/Center/LockedPanel");
        lockedPanelGoBackText = lockedPanel.Find("LeftFrame/GoBack/Text").GetComponent<SpriteText>();
        leaderboardPanel = transform.Find("MainMenu/Center/Leaderboard");
        leaderboardGui = leaderboardPanel.GetComponent<LeaderboardGUI>();
        leaderboardMyAndTopScoreText = mainMenu.Find("Center/But_MyAndTopScore/Info").GetComponent<SpriteText>();

        LeaderboardTimeout = transform.Find("MainMenu/Center/WeeklyFrame/WeeklyTimeout").GetComponent<SpriteText>();
        leaderboardTimeoutInInfo = transform.Find("LBInfoPanel/WeeklyFrame/WeeklyTimeout").GetComponent<SpriteText>();
        lockedSpeedText = lockedPanel.transform.Find("Locked").GetComponent<SpriteText>();
        speedText = transform.Find("MainMenu/Center/StartingSpeed").GetComponent<SpriteText>();

        coinAmountMainMenu = transform.Find("Counters/CoinsCounter/CoinsCounter").GetComponent<SpriteText>();
        coinAmountGainedSummary = transform.Find("SummaryScreen/WindowUpper/Coins/CoinsCounter").GetComponent<SpriteText>();
        coinAmountSaveMe = transform.Find("SaveMe/Coins").GetComponent<SpriteText>();

        shipCounter = transform.Find("Counters/ShipsCounter/ShipsCounter").GetComponent<SpriteText>();
        shipPlayCounter = transform.Find("MainMenu/Center/But_Play/Lives/LivesCounter").GetComponent<SpriteText>();
        shipSummaryPlayCounter = transform.Find("SummaryScreen/But_PlayAgain/Lives/LivesCounter").GetComponent<SpriteText>();
        saveMeCoinCost = transform.Find("SaveMe/Frame/But_Repair/CoinsVersion/price").GetComponent<SpriteText>();

        shipCounterNode = transform.Find("Counters/ShipsCounter").gameObject;
        shipCounterPlayNode = transform.Find("MainMenu/Center/But_Play/Lives").gameObject;
        shipCounterReplayNode = transform.Find("SummaryScreen/But_PlayAgain/Lives").gameObject;

        activeTextColor = speedText.Color;

        // GameController sits on the same GameObject; every game-state change in this class
        // (StartGame, EndGame, TogglePause, ContinueAfterSaveMe) goes through this reference.
        gc = GetComponent<GameController>(); // creating reference on GameController script object

        // MainMenu is registered as a download callback, so finishing the download refreshes and
        // shows the main menu; OnDataDownloaded then starts the tournament countdown.
        DownloadManager.AddDownloadCallback(MainMenu);
        DownloadManager.AddDownloadCallback(OnDataDownloaded);
        GameController.OnGameExited += MainMenu;   // adding callback on gameExited event
        GameController.OnGamePaused += PauseMenu;  // adding callback on gamePaused event
        UserProfile.OnCoinAmountChanged += RefreshCoinCounters; // adding callback on coinAmountChanged event
        UserProfile.OnLivesAmountChanged += RefreshShipCounters; // adding callback on lifeAmountChanged event
        ShopController.OnDisableLivesBought += DisableLives;
        ShopController.OnUnlockerBought += OnUnlockerBought;

        // Order matters: InitializeSettingPopup assigns settingsPopup before
        // InitializeSensitivityBars, SetSignInButtons and InitializeFullscreenToggle look up
        // children under it, and InitializeSummaryScreen assigns summaryScreen before DisableLives
        // may touch it below.
        InitializeMainMenu();    // call function to initialize all Main menu features
        InitializeSummaryScreen();
        InitializeSettingPopup();
        InitializeSensitivityBars();
        InitializeSaveMePopup();
        InitializeLogin();
        InitializeShop();
        InitializeAudioSettings();
        InitializeSpeedChanging();
        InitializeLoading();
        InitializeHudMoving();
        InitializeInfoPanel();
        InitializeSpecialOfferPopup();
        InitTournamentResults();
        NativeAlert.Configure();
        SetSignInButtons();
        InitializeSignInButtons();
        InitializeFullscreenToggle();

        // If lives were turned off earlier, the ship counters are hidden straight away instead of
        // waiting for the next RefreshShipCounters.
        if (UserProfile.GetLivesDisabled())
        {
            DisableLives();
        }
    }

    void OnDestroy()
    {
        // Every event subscribed to in Awake and in the Initialize methods is static, so each is
        // removed here; otherwise the static delegates would keep calling into this destroyed
        // component.
        GameController.OnGameExited -= MainMenu;
        GameController.OnGamePaused -= PauseMenu;
        UserProfile.OnCoinAmountChanged -= RefreshCoinCounters;
        UserProfile.OnLivesAmountChanged -= RefreshShipCounters;
        ShopController.OnDisableLivesBought -= DisableLives;
        ShopController.OnUnlockerBought -= OnUnlockerBought;
        GameController.OnSaveMeStarted -= OnSaveMeStarted;
        UserProfile.OnNewSpeedUnlocked -= SpeedUnlocked;
        GameController.OnGameOver -= SummaryScreen;
        GameController.OnGameStarted -= ClearUnlockedSpeedInfo;
        UserProfile.OnNewSpeedUnlocked -= UnlockedSpeedInfo;
        GameController.OnDeserializationFinished -= HideLoading;
        AdMobBannerController.OnAdBannerShown -= MoveHud;
        AdMobBannerController.OnAdBannerHidden -= MoveHud;
        LeaderboardsController.OnTournamentRewardsDownloaded -= HandleOnTournamentRewardsDownloaded;
        LeaderboardsController.OnTournamentResultsDownloaded -= HandleOnTournamentResultsDownloaded;
    }

    void InitializeHUD()
    {
        hud = transform.Find("HUD");
        // The pause button is removed from the HUD; pausing is reached only through the Start and
        // Esc bindings set by Play and PauseMenu.
        Destroy(hud.Find("TopRight/Pause").gameObject);
    }


    void InitializeSettingPopup()
    {
        settingsPopup = transform.Find("SettingsPopup");
        // Unity's Destroy takes effect at the end of the frame, so these settings buttons still
        // exist while the rest of Awake runs its lookups.
        Destroy(settingsPopup.Find("But_RestorePur").gameObject);
        Destroy(settingsPopup.Find("But_SignIn").gameObject);
        Destroy(settingsPopup.Find("Controller").gameObject);
        Destroy(settingsPopup.Find("WindowLower").gameObject);
    }

    void OnDataDownloaded()
    {
        // Started by name so it can be found by the string-based coroutine API; it loops forever,
        // refreshing the weekly countdown once per second.
        StartCoroutine("CRUpdateTimeToTournamentEnd");
    }

    public void Replay ()
    {
        ReplayController.ShareReplay();
    }

    public void ReplayHUB()
    {
        ReplayController.ShowReplayHUB();
    }

    #region SaveMeMethods
    void InitializeSaveMePopup()
    {
        saveMe = transform.Find("SaveMe");

        // GameController raises OnSaveMeStarted when the player crashes and a save may be offered;
        // this drives the whole save-me flow below.
        GameController.OnSaveMeStarted += OnSaveMeStarted;
        
        progressCircle = saveMe.Find("Frame/ProgressCircle/VanishingCake").GetComponent<ProgressCircle>();
        saveMeButton = saveMe.Find("Frame/But_Repair").GetComponent<UIButton>();
        adsVersion = saveMeButton.transform.Find("AdsVersion").gameObject;
        coinsVersion = saveMeButton.transform.Find("CoinsVersion").gameObject;
        currentSaveMeLabel = saveMe.Find("Frame/CurrentLabel").GetComponent<SpriteText>();
        maxSaveMeLabel = saveMe.transform.Find("Frame/MaxLabel").GetComponent<SpriteText>();
        saveMeProgressBar = saveMe.Find("Frame/ProgressBar").GetComponent<UIProgressBar>();
        // Starts the repair button in its coin look; ShowSaveMePopup switches to the ad look per
        // prompt.
        SaveMeUsingAd = false;
    }

    public void OnSaveMeStarted()
    {
        // Zeroing the timer first makes the zoom restart from 120 even if an earlier transition
        // stopped partway through.
        saveMeTransitionTimer = 0;
        StartCoroutine("SaveMeTransition");
        ShowSaveMePopup();        
    }

    public IEnumerator SaveMeTransition()
    {
        // Widens the camera field of view from 120 to 160 over saveMeTransitionDuration. Each path
        // that leaves the save-me screen stops this coroutine and sets the field of view back to
        // 120.
        while (saveMeTransitionTimer < saveMeTransitionDuration)
        {
            yield return 0;
            saveMeTransitionTimer += Time.deltaTime;
            float factor = saveMeTransitionTimer / saveMeTransitionDuration;
            // The 0.3 exponent front-loads the zoom: halfway through, 0.5 to the power 0.3 is
            // about 0.81, so the field of view is already about 152.5 of the final 160.
            factor = Mathf.Pow(factor, 0.3f);
            Camera.main.fieldOfView = 120 + 40 * factor;
        }
    }

    public void ShowSaveMePopup()
    {   
        // B and Esc dismiss and A buys the save; these bindings replace the in-game pause bindings
        // while the prompt is open.
        ButtonInputListener.SetButtonDelegate(DismissSaveMe, BtnType.B, DISMISS);
        ButtonInputListener.SetButtonDelegate(DismissSaveMe, BtnType.Esc);
        ButtonInputListener.SetButtonDelegate(SaveMe, BtnType.A, SAVE_ME);

        // The index counts save-me prompts in this run; Play resets it to zero, so the first
        // prompt of a run is 1 and uses saveMeCosts[0].
        currentSaveMeIndex++;
        bool adAvailable = AdColonyController.HasAd();

        // An ad is offered only when ads are allowed and one is loaded, and then either on every
        // prompt (interval below 2) or on prompts divisible by the interval; with interval 2 that
        // is prompts 2, 4, 6 and 8.
        bool showAd = saveMeWithAdAllowed && adAvailable 
               && (saveMeWithAdInterval < 2 || currentSaveMeIndex % saveMeWithAdInterval == 0);

        // When the cost list has no entry for this prompt, the large default makes canSaveByCoin
        // false for any smaller balance.
        int saveMeCost = 100000000;
        if (currentSaveMeIndex-1 < GameController.instance.saveMeCosts.Count)
        {
            saveMeCost = GameController.instance.saveMeCosts[currentSaveMeIndex - 1];
        }
        bool canSaveByCoin = saveMeCost <= UserProfile.GetCoins();

        // The game ends at once when the prompt limit is passed, or when no ad, no shop and not
        // enough coins leave the player any way to pay. In that case the zoom is cancelled here,
        // because ProceedSaveMe never starts.
        if (currentSaveMeIndex - 1 == maxSaveMeIndex || (!showAd && !ShopController.Instance.ShopAvailable && !canSaveByCoin))
        {
            StopCoroutine("SaveMeTransition");
            Camera.main.fieldOfView = 120;
            gc.EndGame();
            return;
        }

        // Past this point the prompt really is shown, so the state, the ad/coin visuals and the
        // labels are set.
        subMenuState = SubMenuState.SaveMe;
        SaveMeUsingAd = showAd;

        maxSaveMeLabel.Text = "/" + maxSaveMeIndex;
        // Shows prompt usage as a fraction of the limit, e.g. prompt 3 of 8 fills the bar to
        // 0.375.
        saveMeProgressBar.Value = (float)currentSaveMeIndex / maxSaveMeIndex;
        currentSaveMeLabel.Text = currentSaveMeIndex.ToString();

        saveMeButton.controlIsEnabled = true;
        saveMe.localPosition = Vector3.zero;

        RefreshCoinCounters();
        RefreshSaveMeCost();

        // Starts the countdown by name so SaveMe, DismissSaveMe and the purchase callbacks can
        // stop it with the same string.
        StartCoroutine("ProceedSaveMe", saveMeTimeout);
        ToggleCursor(true);
    }

    private IEnumerator ProceedSaveMe(float timeout)
    {
        // The circle starts full and loses deltaTime/saveMeTimeout each frame, so it reaches about
        // zero as the local timeout runs out. Restarting the coroutine after a purchase dialog
        // refills it and gives the full timeout again.
        progressCircle.progress = 1f;
        while (timeout > 0)
        {
            timeout -= Time.deltaTime;
            progressCircle.progress -= Time.deltaTime / saveMeTimeout;
            yield return 0;
        }
        // Reached only when nobody stopped the coroutine first, i.e. the player neither paid,
        // watched an ad nor dismissed before time ran out.
        if (OnSaveMeTimedOut != null)
        {
            SaveMeType saveMeType = saveMeUsingAd ? SaveMeType.Advertisment : SaveMeType.Coins;
            OnSaveMeTimedOut(currentSaveMeIndex, saveMeType);
        }
        // Hides the prompt, disables the repair button and resets the zoom before ending the game,
        // the same cleanup DismissSaveMe does.
        ButtonInputListener.RemoveButtonDelegate(BtnType.B);
        saveMe.localPosition = Vector3.right * 100;
        saveMeButton.controlIsEnabled = false;

        StopCoroutine("SaveMeTransition");
        Camera.main.fieldOfView = 120;

        gc.EndGame();
    }

    public void RefreshSaveMeCost()
    {
        // The label is updated only when saveMeCosts has an entry for the current prompt;
        // otherwise the previous text stays.
        bool allowSaveMe = GameController.instance.saveMeCosts.Count > currentSaveMeIndex - 1;
        if (allowSaveMe)
        {
            int saveMeCost = GameController.instance.saveMeCosts[currentSaveMeIndex - 1];
            saveMeCoinCost.Text = string.Format("{0}", saveMeCost);
        }
    }

    public void SaveMe()
    {        
        // Ad path: the countdown is halted while the ad plays; the result of the ad is handled
        // outside this class.
        if (SaveMeUsingAd)
        {
            StopCoroutine("ProceedSaveMe"); // pause cor
            AdColonyController.SaveMeForAd();
            AdColonyController.PlayAd();
        }
        else
        {
            // Coin path: pay straight away if the balance covers the cost, otherwise offer a coin
            // pack. If neither succeeds the countdown keeps running.
            bool allowSaveMe = GameController.instance.saveMeCosts.Count > currentSaveMeIndex - 1;
            if (allowSaveMe)
            {
                int saveMeCost = GameController.instance.saveMeCosts[currentSaveMeIndex - 1];      
                // PayCoins both checks and deducts; on success the countdown stops and
                // OnSaveMeCostPaid resumes the game.
                if (UserProfile.PayCoins(saveMeCost))
                {
                    StopCoroutine("ProceedSaveMe"); // pause cor
                    OnSaveMeCostPaid();
                }
                else if (ShopController.Instance.ShopAvailable)
                {
                    StopCoroutine("ProceedSaveMe"); // pause cor
                    // purchase coins shop item if possible
                    int missingCoins = saveMeCost - UserProfile.GetCoins();
                    // Asks the shop for a coin item whose reward covers the shortfall, e.g. cost
                    // 300 with 120 coins on hand searches for at least 180 coins.
                    ShopController.ShopItemData itemData = ShopController.Instance.FindShopItemWithReward("coin", missingCoins);

                    // The item is held as pending so StartSaveMeTimerCoroutine can either cancel
                    // it or process it after the alert closes.
                    ShopController.Instance.SetPendingPurchase(itemData);

                    // The countdown stays stopped while the alert is open; the dismiss handler
                    // restarts it on Cancel or starts the purchase on Buy.
                    NativeAlert.OnAlertViewDidDismissWithButtonIndex += StartSaveMeTimerCoroutine;
                    NativeAlert.Show("Out of coins", "Do you want to buy " + itemData.shopDescription + " (" + itemData.rewardAmount + " coins)?", "Cancel", "Buy");
                }
            }
        }
        // All save-me bindings are cleared and only Start stays bound to Pause, so button presses
        // cannot trigger a second save while an ad or purchase is pending.
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(Pause, BtnType.Start);
       ToggleCursor(false);
    }

    public void OnSaveMeCostPaid()
    {
        // Listeners learn whether the save was paid by ad or by coins, with the prompt number,
        // before the game resumes.
        if (saveMeUsingAd)
        {
            if (OnSaveMeWithAdUsed != null)
                OnSaveMeWithAdUsed(currentSaveMeIndex);
        }
        else
        {
            if (OnSaveMeUsed != null)
                OnSaveMeUsed(currentSaveMeIndex);
        }
        // Moves the prompt off screen and restores the Pause bindings for Start and Esc before the
        // game continues.
        saveMe.localPosition = Vector3.right * 100;
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(Pause, BtnType.Start);
        ButtonInputListener.SetButtonDelegate(Pause, BtnType.Esc);
        StopCoroutine("SaveMeTransition");
        Camera.main.fieldOfView = 120;
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(Pause, BtnType.Start);
        ButtonInputListener.SetButtonDelegate(Pause, BtnType.Esc);
        // Hands control back to GameController to resume the run from the crash.
        gc.ContinueAfterSaveMe();
    }
        
    public void DismissSaveMe()
    {
        // Dismiss tells listeners which kind of save was turned down, then stops both coroutines
        // and ends the game right away instead of waiting for the timeout.
        if (OnSaveMeDismissed != null)
        {
            SaveMeType saveMeType = saveMeUsingAd ? SaveMeType.Advertisment : SaveMeType.Coins;
            OnSaveMeDismissed(currentSaveMeIndex, saveMeType);
        }
        StopCoroutine("ProceedSaveMe");
        saveMe.localPosition = Vector3.right * 100;
        StopCoroutine("SaveMeTransition");
        Camera.main.fieldOfView = 120;
        gc.EndGame();
    }

    private void StartSaveMeTimerCoroutine(NativeAlert.ButtonClicked button)
    {
        Debug.Log("StartSaveMeTimerCoroutine");
        // Left is Cancel and any other button is treated as Buy, matching the "Cancel", "Buy"
        // order passed to NativeAlert.Show in SaveMe.
        switch (button)
        {
            case NativeAlert.ButtonClicked.LeftButtonClicked:
                // On Cancel the pending coin pack is dropped and the countdown restarts with the
                // full timeout.
                ShopController.Instance.CancelPendingPurchase();
                StartCoroutine("ProceedSaveMe", saveMeTimeout);
                if (OnSaveMeCoinPackCanceled != null)
                {
                    OnSaveMeCoinPackCanceled(currentSaveMeIndex);
                }
                return;
            default:
                // The purchase handlers are attached only for this purchase and detached again in
                // whichever result handler runs.
                ShopController.OnSuccessfulPurchase += OnSuccessfulPurchase;
                ShopController.OnFailedPurchase += OnFailedPurchase;
                ShopController.Instance.ProcessPendingPurchase();
                return;
        }
    }

    private void OnSuccessfulPurchase()
    {
        if (OnSaveMeCoinPackPurchasedSuccess != null)
        {
            OnSaveMeCoinPackPurchasedSuccess(currentSaveMeIndex);
        }

        // Both handlers are removed together so a later shop purchase outside save-me cannot
        // trigger this flow again.
        ShopController.OnSuccessfulPurchase -= OnSuccessfulPurchase;
        ShopController.OnFailedPurchase -= OnFailedPurchase;

        int saveMeCost = GameController.instance.saveMeCosts[currentSaveMeIndex - 1];
        // The purchased coins are spent on the save right away; if the pack still leaves the
        // balance short, the countdown restarts and the player can dismiss or let it run out.
        if (UserProfile.PayCoins(saveMeCost))
        {
            StopCoroutine("ProceedSaveMe"); // pause cor
            OnSaveMeCostPaid();
        }
        else
        {
            StartCoroutine("ProceedSaveMe", saveMeTimeout);
        }
    }

    private void OnFailedPurchase()
    {
        if (OnSaveMeCoinPackPurchaseFailed != null)
        {
            OnSaveMeCoinPackPurchaseFailed(currentSaveMeIndex);
        }

        // As on success, both handlers are detached, and the countdown restarts so the prompt can
        // still time out.
        ShopController.OnSuccessfulPurchase -= OnSuccessfulPurchase;
        ShopController.OnFailedPurchase -= OnFailedPurchase;

        StartCoroutine("ProceedSaveMe", saveMeTimeout);
    }

    #endregion

    #region AudioSettingsMethods
    void InitializeAudioSettings()
    {
        // Sound effects live under the camera's SoundParent object; turning that object off
        // silences every effect at once.
        soundsHolder = GameObject.Find("Main Camera/SoundParent");

        sfxOffSign = transform.Find("SettingsPopup/But_Sounds/OffSign").renderer;
        sfxInGame = transform.Find("InGameMenu/WindowUpper/But_Sounds/OffSign").renderer;
        bool soundEnabled = UserProfile.IsSoundEnabled();
        sfxOffSign.enabled = !soundEnabled;
        sfxInGame.enabled = !soundEnabled;
        soundsHolder.SetActive(soundEnabled);


        musicOffSign = transform.Find("SettingsPopup/But_Music/OffSign").renderer;
        musicInGame = transform.Find("InGameMenu/WindowUpper/But_Music/OffSign").renderer;
        bool musicEnabled = UserProfile.IsMusicEnabled();
        // Music plays from the main camera's AudioSource, so its enabled state follows the stored
        // preference; the off-sign renderers in settings and the pause menu show the opposite.
        Camera.main.audio.enabled = musicEnabled;
        musicOffSign.enabled = !musicEnabled;
        musicInGame.enabled = !musicEnabled;
    }

    public void MusicToggle()
    {
        UserProfile.ToggleMusic();
        bool musicEnabled = UserProfile.IsMusicEnabled();

        musicOffSign.enabled = !musicEnabled;
        musicInGame.enabled = !musicEnabled;

        Camera.main.audio.enabled = musicEnabled;

        // Enabling the AudioSource alone does not restart the track, so it is played explicitly
        // when music comes back on.
        if (musicEnabled)
            Camera.main.audio.Play();
    }

    public void SoundToggle()
    {
        UserProfile.ToggleSound();
        bool soundEnabled = UserProfile.IsSoundEnabled();

        sfxOffSign.enabled = !soundEnabled;
        sfxInGame.enabled = !soundEnabled;
        soundsHolder.SetActive(soundEnabled);
    }
    #endregion

    #region MainMenu
    void InitializeMainMenu()
    {
        // Counters holds the coin and ship counters; MainMenu shows it and Play hides it during a
        // run.
        counters = transform.Find("Counters").gameObject;
        GameObject achievementsButton = transform.Find("SettingsPopup/But_Achievements").gameObject;
        GameObject leaderboardsButton = transform.Find("SettingsPopup/But_Leaderboards").gameObject;
        quitGamePanel = transform.Find("QuitConfirmation");

      
        // Destroy shop button
        Destroy(transform.Find("MainMenu/Center/But_Shop").gameObject);
        Destroy(transform.Find("MainMenu/Center/But_Replay").gameObject);

        // Destroy coin counter button in counter
        Destroy(counters.transform.Find("CoinsCounter/But_Coins").gameObject);

        // Destroy right frame in locked panel
        Destroy(transform.Find("MainMenu/Center/LockedPanel/RightFrame").gameObject);

        // Move left frame to center
        Transform leftFrame = transform.Find("MainMenu/Center/LockedPanel/LeftFrame");
        // With the right frame destroyed, the left frame is centred by zeroing its x while keeping
        // y and z.
        leftFrame.localPosition = new Vector3(0, leftFrame.localPosition.y, leftFrame.localPosition.z);
    }

    public void MainMenu()
    {
        // Menu bindings are set only once a nick exists; before that, SetNick installs the same
        // set when the login popup closes.
        if (UserProfile.IsPlayerLogged())
        {
            ButtonInputListener.SetButtonDelegate(Play, BtnType.A, PLAY);
            ButtonInputListener.SetButtonDelegate(SetSlower, BtnType.LB, SET_SPEED);
            ButtonInputListener.SetButtonDelegate(SetFaster, BtnType.RB);
            ButtonInputListener.SetButtonDelegate(Settings, BtnType.X, SETTINGS);
            ButtonInputListener.SetButtonDelegate(QuitApplication, BtnType.Esc);
            ButtonInputListener.SetButtonDelegate(QuitApplication, BtnType.Start);
            ButtonInputListener.RemoveButtonDelegate(BtnType.B);
        }

        // Every other top-level panel is pushed off screen, so MainMenu can be called from any
        // screen, including the download callback and GameController.OnGameExited.
        subMenuState = SubMenuState.Main;
        Camera.main.GetComponent<Pilot>().ResetControls();
        hud.localPosition = Vector3.right * 100;
        mainMenu.localPosition = Vector3.zero;
        ingameMenu.localPosition = Vector3.right * 100;
        settingsPopup.localPosition = Vector3.right * 100;
        summaryScreen.localPosition = Vector3.right * 100;
        shop.localPosition = Vector3.right * 100;
        lbInfoPanel.localPosition = Vector3.right * 100;
        quitGamePanel.localPosition = Vector3.right * 100;

        // Re-reads the saved speed choice and runs it through RefreshStartingSpeed, which also
        // applies the locked or unlocked layout.
        currentSpeedThresholdIndex = UserProfile.SelectedSpeedIndex();
        RefreshStartingSpeed();
        RefreshCoinCounters();
        RefreshShipCounters();

        hiscorePanel.animation.Stop();
        counters.SetActive(true);
        specialOfferPopup.localPosition = Vector3.right * 100;
        specialOfferAnim.Stop();

        // The faster button pulses when a higher speed has been unlocked than the player has ever
        // selected.
        AnimateSpeedChangingButtonIfNeeded();
        AdMobInterstitialController.ShowInterstitial();

        tournamentResultsPanel.localPosition = Vector3.right * 100;
        // Results are first hidden, then shown again if new ones wait;
        // ShowTournamentResultsIfAvailable also rebinds A and Esc to return here.
        ShowTournamentResultsIfAvailable();

        if (OnMainMenuEntered != null)
        {
            OnMainMenuEntered();
        }

        // The special-offer flag is set outside this class; leaving to the main menu closes the
        // offer and reports its type once.
        if (inSpecialOffer)
        {
            OnSpecialOfferDismissed(offerType);
            inSpecialOffer = false;
        }

        // The transition event fires only on the first main-menu entry after a summary screen,
        // because the flag is cleared here.
        if (summaryScreenVisited && OnSummaryScreenToMainMenuTransition != null)
        {
            summaryScreenVisited = false;
            OnSummaryScreenToMainMenuTransition();
        }

        // The leaderboard toggle is reset to show the player's own score, labelled with the
        // opposite choice "TOP".
        showingMyScore = true;
        leaderboardMyAndTopScoreText.Text = "TOP";
        ToggleCursor(true);
    }

    public void QuitApplication()
    {
        // The confirmation replaces every binding: Esc and B return to the menu, A and Return
        // quit.
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.Esc);
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.B, NO);
        ButtonInputListener.SetButtonDelegate(ApplicationKill, BtnType.A, YES);
        ButtonInputListener.SetButtonDelegate(ApplicationKill, BtnType.Return);
        quitGamePanel.localPosition = Vector3.zero;
    }

    private void ApplicationKill(NativeAlert.ButtonClicked button)
    {
        // Handler for a native alert with Cancel on the left; only the right button quits.
        switch (button)
        {
            case NativeAlert.ButtonClicked.LeftButtonClicked:
                return;
            case NativeAlert.ButtonClicked.RightButtonClicked:
                Application.Quit();
                return;
        }
    }

    public void ApplicationKill()
    {
        // Steam is shut down before Application.Quit ends the process.
        SteamController.SteamShutdown();
        Application.Quit();
    }

    public void Play()
    {
        subMenuState = SubMenuState.None;
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(Pause, BtnType.Start);
        ButtonInputListener.SetButtonDelegate(Pause, BtnType.Esc);
        RefreshShipCounters();
        // A DebugItems object must exist in the scene; its flag lets a run start even when
        // SpendLife fails.
        bool ignoreLives = GameObject.Find("DebugItems").GetComponent<DebugItems>().ignoreZeroLives;
        // SpendLife takes one ship and returns false when none are left, in which case the shop
        // opens on the ships tab instead of starting the run.
        if (UserProfile.SpendLife() || ignoreLives)
        {
            mainMenu.localPosition = Vector3.right * 100;
            hud.localPosition = Vector3.zero;
            StopCoroutine("SaveMeTransition");
            Camera.main.fieldOfView = 120;
            // The start index is clamped to the highest unlocked speed, e.g. selected 5 with 3
            // unlocked starts at 3.
            gc.StartGame(Mathf.Min(currentSpeedThresholdIndex, UserProfile.MaxUnlockedSpeedIndex()));
            summaryScreen.localPosition = Vector3.right * 100;
            currentSaveMeIndex = 0;
            counters.SetActive(false);

            // The tutorial hint is shown on the first run only and at half animation speed; later
            // runs show the starting speed.
            if (UserProfile.WasTutorialSeen())
            {
                SpeedInfoText("STARTED AT SPEED",
                    UserProfile.SpeedDisplayValueForIndex(currentSpeedThresholdIndex).ToString(), 1f);
            }
            else
            {
                // The hint text comes from the public TutorialText field with an empty info line.
                SpeedInfoText(string.Empty, TutorialText, 0.5f);
                UserProfile.TutorialSeen();
            }
        }
        else
        {
            // Out of ships: show the shop with the ships panel and its radio button selected.
            ShowShop();
            ShipsPanel();
            radioButtonLives.Value = true;
        }
        ToggleCursor(false);
    }

    public void SpeedInfoText(string info, string speedValue, float animSpeed = 1f)
    {
        // Both labels sit on the HUD's NewSpeedInfo node, whose NewSpeedInfo animation is replayed
        // each call; animSpeed scales how fast it plays.
        speedValueText.Text = speedValue;
        speedInfoText.Text = info;
        // The clip's speed is set before playing, so a value of 0.5 makes it run half as fast.
        speedValueText.animation["NewSpeedInfo"].speed = animSpeed;
        speedValueText.animation.Play();
    }

    public void PauseMenu(bool show)
    {
        // Opening the pause menu: B, Esc and Start resume via Pause, A quits to the menu, and the
        // shoulder buttons change sensitivity.
        if (show)
        {
            ButtonInputListener.RemoveButtonDelegate();
            ButtonInputListener.SetButtonDelegate(Pause, BtnType.B, RESUME);
            ButtonInputListener.SetButtonDelegate(Pause, BtnType.Esc);
            ButtonInputListener.SetButtonDelegate(Pause, BtnType.Start);
            ButtonInputListener.SetButtonDelegate(Quit, BtnType.A, MENU);
            ButtonInputListener.SetButtonDelegate(DecreaseSensitivity, BtnType.LB, SENSITIVITY);
            ButtonInputListener.SetButtonDelegate(IncreaseSensitivity, BtnType.RB);
            ingameMenu.localPosition = Vector3.zero;
            ToggleCursor(true);
        }
        else
        {
            // Closing it restores the in-game bindings where only Start and Esc pause.
            ingameMenu.localPosition = Vector3.right * 100;
            ButtonInputListener.RemoveButtonDelegate();
            ButtonInputListener.SetButtonDelegate(Pause, BtnType.Start);
            ButtonInputListener.SetButtonDelegate(Pause, BtnType.Esc);
            ToggleCursor(false);
        }
    }

    public void Quit()
    {
        // Clears all bindings and resets the zoom before GameController quits the run.
        ButtonInputListener.RemoveButtonDelegate();
        StopCoroutine("SaveMeTransition");
        Camera.main.fieldOfView = 120;
        gc.QuitGame();
    }

    private void IncreaseSensitivity()
    {
        // Sensitivity is stored normalised from 0 to 1 and moves in steps of 0.1, clamped at 1;
        // GetSavedSensitivity then pushes the value to all sliders and the pilot.
        float newSensitivity = UserProfile.GetSavedSensitivity();
        newSensitivity += 0.1f;
        newSensitivity = Mathf.Min(newSensitivity, 1.0f);
        UserProfile.SetSensitivity(newSensitivity);
        GetSavedSensitivity();
    }

    private void DecreaseSensitivity()
    {
        float newSensitivity = UserProfile.GetSavedSensitivity();
        newSensitivity -= 0.1f;
        // Clamped at 0 for the lower end of the normalised range.
        newSensitivity = Mathf.Max(0.0f, newSensitivity);
        UserProfile.SetSensitivity(newSensitivity);
        GetSavedSensitivity();
    }

    public void Settings()
    {
        // The value on opening is captured so B or Esc can undo slider changes, while A keeps
        // them.
        float currentSensitivity = UserProfile.GetSavedSensitivity();
        ButtonInputListener.SetButtonDelegate(delegate()
        {
            UserProfile.SetSensitivity(currentSensitivity);
            GetSavedSensitivity();
            MainMenu();
        }, BtnType.B, DISMISS);
        ButtonInputListener.SetButtonDelegate(delegate()
        {
            UserProfile.SetSensitivity(currentSensitivity);
            GetSavedSensitivity();
            MainMenu();
        }, BtnType.Esc);
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.A, OK);
        // X is unbound so Settings cannot be reopened while the popup is already up.
        ButtonInputListener.RemoveButtonDelegate(BtnType.X);
        ButtonInputListener.SetButtonDelegate(DecreaseSensitivity, BtnType.LB, SENSITIVITY);
        ButtonInputListener.SetButtonDelegate(IncreaseSensitivity, BtnType.RB);
        subMenuState = SubMenuState.Settings;
        // This popup is shown slightly below centre rather than at zero like the other panels.
        settingsPopup.localPosition = Vector3.down * 1.25f;
        
    }

    public void Pause()
    {
        gc.TogglePause();
    }

    void OnApplicationPause(bool isApplicationInBackground)
    {
        // The flag is false when the app comes back to the foreground; a run that was in progress
        // is paused then so the player does not resume straight into play.
        if(!isApplicationInBackground)
        {
            if (gc.gameState == GameState.InGame)
                gc.PauseGame();
        }
    }

    private void InitializeSpeedChanging()
    {
        speedValueText = transform.Find("HUD/Center/NewSpeedInfo").GetComponent<SpriteText>();
        speedInfoText = speedValueText.transform.Find("speed").GetComponent<SpriteText>();
        // When UserProfile unlocks a new speed during a run, the HUD announces it through
        // SpeedUnlocked.
        UserProfile.OnNewSpeedUnlocked += SpeedUnlocked;
    }

    private void RefreshStartingSpeed()
    {
        // The index is saved and passed to GameController every time, so the selection survives
        // and the next run uses it.
        UserProfile.SetSelectedSpeed(currentSpeedThresholdIndex);
        GameController.ChangeStartingSpeed(currentSpeedThresholdIndex);
        float displaySpeed = UserProfile.SpeedDisplayValueForIndex(currentSpeedThresholdIndex);
        startingSpeed.Text = string.Format("{0}", (int)displaySpeed);

        // Slower and Faster are disabled at the ends of the full speed range, which may reach past
        // the unlocked speeds.
        btnSlower.controlIsEnabled = currentSpeedThresholdIndex - 1 >= UserProfile.MinSpeedIndex();
        btnFaster.controlIsEnabled = currentSpeedThresholdIndex + 1 <= UserProfile.MaxSpeedIndex();

        // An index above the highest unlocked one switches the menu to the locked layout, e.g. 4
        // with max unlocked 3 is locked.
        if (currentSpeedThresholdIndex >= UserProfile.MaxUnlockedSpeedIndex() + 1)
        {
            SetSpeedLocked(true);
        }
        else
        {
            SetSpeedLocked(false);
        }
        RefreshShipCounters();
    }

    public void SetSpeedLocked(bool isLocked)
    {
        if (isLocked)
        {
            // Locked layout: the leaderboard gives way to the locked panel, Play is greyed and
            // disabled, and the weekly frame is greyed with the disabled text.
            subMenuState = SubMenuState.ToFastForYou;

            lockedPanel.localPosition = Vector3.zero;
            leaderboardPanel.localPosition = Vector3.right * 100;
            btnPlay.Color = Color.grey;
            btnPlay.controlIsEnabled = false;
            btnPlay.transform.GetChild(0).gameObject.SetActive(false);

            // CRUpdateTimeToTournamentEnd skips updating while the speed is locked, so this text
            // stays until the lock lifts.
            LeaderboardTimeout.Text = LeaderboardTimeoutDisabledTxt;

            SetColorsToSprites(LeaderboardTimeout.transform.parent.GetComponentsInChildren<SpriteRoot>(), Color.grey);
            SetColorsToSpriteText(LeaderboardTimeout.transform.parent.GetComponentsInChildren<SpriteText>(), Color.grey);
            speedText.Color = Color.grey;

            lockedSpeedText.Text = UserProfile.SpeedDisplayValueForIndex(currentSpeedThresholdIndex) + " LOCKED";

            lockedPanelGoBackText.Text = "GO BACK TO\nSPEED " + UserProfile.SpeedDisplayValueForIndex(UserProfile.MaxUnlockedSpeedIndex());

            // A can no longer start a run; Esc jumps back to the highest unlocked speed instead of
            // opening the quit prompt.
            ButtonInputListener.RemoveButtonDelegate(BtnType.A);
            ButtonInputListener.SetButtonDelegate(GoBackToMaxUnlockedTreshold, BtnType.Esc);
        }
        else
        {
            lockedPanel.localPosition = Vector3.right * 100;
            leaderboardPanel.localPosition = Vector3.zero;
            btnPlay.Color = Color.white;
            btnPlay.controlIsEnabled = true;
            btnPlay.transform.GetChild(0).gameObject.SetActive(true);

            LeaderboardTimeout.Text = UserProfile.StringToEndOfWeek();
            LeaderboardTimeout.Color = Color.white;

            SetColorsToSprites(LeaderboardTimeout.transform.parent.GetComponentsInChildren<SpriteRoot>(), Color.white);
            SetColorsToSpriteText(LeaderboardTimeout.transform.parent.GetComponentsInChildren<SpriteText>(), Color.white);
            speedText.Color = activeTextColor;
            

            // Leaving the locked state returns to the plain main-menu state only when the lock was
            // what changed it.
            if (subMenuState == SubMenuState.ToFastForYou)
            {
                subMenuState = SubMenuState.Main;
            }

            // A and Esc are rebound only on the main menu; when RefreshStartingSpeed runs under
            // another screen, such as the summary, those bindings are left alone.
            if (UserProfile.IsPlayerLogged() && subMenuState == SubMenuState.Main)
            {
                ButtonInputListener.SetButtonDelegate(Play, BtnType.A, PLAY);
                ButtonInputListener.SetButtonDelegate(QuitApplication, BtnType.Esc);
            }
        }
    }

    public void GoBackToMaxUnlockedTreshold()
    {
        // Selects the highest unlocked speed; RefreshStartingSpeed then clears the lock.
        currentSpeedThresholdIndex = UserProfile.MaxUnlockedSpeedIndex();
        RefreshStartingSpeed();
    }

    public void SetFaster()
    {
        // The index may pass the unlocked limit, since the locked layout handles that case.
        if (currentSpeedThresholdIndex + 1 <= UserProfile.MaxSpeedIndex())
        {
            currentSpeedThresholdIndex++;
            // The highest speed ever chosen is recorded; once it reaches the max unlocked index
            // the faster button stops pulsing.
            UserProfile.SetMaxTresholdEverSet(currentSpeedThresholdIndex);
            if (UserProfile.GetMaxTresholdEverSet() == UserProfile.MaxUnlockedSpeedIndex())
            {
                btnFaster.animation.Stop();
            }
        }
        RefreshStartingSpeed();

        // Raised after the refresh, even when the index was already at the top.
        if(OnSetFasterTapped != null)
            OnSetFasterTapped();
    }

    public void SetSlower()
    {
        if (currentSpeedThresholdIndex - 1 >= UserProfile.MinSpeedIndex())
        {
            currentSpeedThresholdIndex--;
        }
        RefreshStartingSpeed();
    }

    private void SpeedUnlocked(int speed)
    {
        SpeedInfoText("NEW SPEED UNLOCKED",
            UserProfile.MaxUnlockedSpeedDisplayValue().ToString(), 1f);
    }

    public void AnimateSpeedChangingButtonIfNeeded()
    {
        // Pulse only while an unlocked speed has not yet been chosen; SetFaster stops it.
        if (UserProfile.MaxUnlockedSpeedIndex() > UserProfile.GetMaxTresholdEverSet())
        {
            btnFaster.animation.Play();
        }
    }

    private void SetColorsToSprites(SpriteRoot[] sprites, Color color)
    {
        foreach (SpriteRoot sr in sprites)
        {
            sr.Color = color;
        }
    }

    private void SetColorsToSpriteText(SpriteText[] txt, Color color)
    {
        foreach (SpriteText sr in txt)
        {
            sr.Color = color;
        }
    }
    #endregion    

    #region SensitivityBars

    void InitializeSensitivityBars()
    {
        sensitivitySlider = transform.Find("InGameMenu/WindowLower/Slider").GetComponent<UISlider>();
        settingsSensitivitySlider = settingsPopup.Find("Slider").GetComponent<UISlider>();
        summaryScreenSensitivitySlider = transform.Find("SummaryScreen/WindowLower/Slider").GetComponent<UISlider>();

        // All three sliders share one handler, so a change from any screen is saved and mirrored
        // to the other two.
        sensitivitySlider.AddInputDelegate(InputDelegate);
        settingsSensitivitySlider.AddInputDelegate(InputDelegate);
        summaryScreenSensitivitySlider.AddInputDelegate(InputDelegate);
    }

    void InputDelegate(ref POINTER_INFO info)
    {
        // The value is stored only when the knob is released, either on or off the control, not on
        // every drag step.
        if (info.evt == POINTER_INFO.INPUT_EVENT.RELEASE || info.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            // Input events come from the slider's knob, which is cast to UIScrollKnob to reach its
            // slider.
            UIScrollKnob knob = (UIScrollKnob)info.targetObj;
            UISlider slider = knob.GetSlider();
            UserProfile.SetSensitivity(slider.Value);
            GetSavedSensitivity();
        }
    }

    public static void GetSavedSensitivity()
    {
        // Syncs all three sliders to the stored value and converts it to the pilot's actual
        // sensitivity.
        float savedSensitivity = UserProfile.GetSavedSensitivity();
        sensitivitySlider.Value = savedSensitivity;
        settingsSensitivitySlider.Value = savedSensitivity;
        summaryScreenSensitivitySlider.Value = savedSensitivity;
        // Linear map from 0..1 onto Pilot.sensitivityRange, e.g. range (1, 5) and a saved 0.5 give
        // 3.
        Pilot.sensitivity = savedSensitivity * (Pilot.sensitivityRange.y - Pilot.sensitivityRange.x) + Pilot.sensitivityRange.x;
    }

    public static float CountDefaultSensitivity(Vector2 range, float rawSensitivity)
    {
        // Inverse of the mapping in GetSavedSensitivity: range (1, 5) and raw 3 give (3 - 1) / (5
        // - 1) = 0.5.
        return (rawSensitivity - range.x) / (range.y - range.x);
    }
    #endregion

    #region shopMethods

    void InitializeShop()
    {
        shop = transform.Find("Shop");
        coinsPanel = shop.Find("CoinsPanel");
        shipsPanel = shop.Find("ShipsPanel");
        shopPanel = shop.Find("ShopPanel");
        radioButtonLives = shop.Find("Radiobuttons/Ships").GetComponent<UIRadioBtn>();
        radioButtonShop = shop.Find("Radiobuttons/Shop").GetComponent<UIRadioBtn>();
        radioButtonCoins = shop.Find("Radiobuttons/Coins").GetComponent<UIRadioBtn>();

        // Premium players lose the ships and shop tabs, both hidden and made unclickable, and the
        // coin and shop panel buttons swap world positions.
        if (AdSettings.isPremium)
        {
            radioButtonLives.renderer.enabled = false;
            radioButtonLives.collider.enabled = false;
            radioButtonShop.renderer.enabled = false;
            radioButtonShop.collider.enabled = false;
            // swap shop and coin panels
            Transform coinsPanelButton = transform.Find("Shop/CoinsPanel/Button");
            Transform shopPanelButton = transform.Find("Shop/ShopPanel/Button");
            // Swaps positions through a temporary copy because position is a value type.
            Vector3 storedPosition = coinsPanelButton.position;
            coinsPanelButton.position = shopPanelButton.position;
            shopPanelButton.position = storedPosition;
        }
    }

    public void ShowShop()
    {
        // Entering the shop clears every binding and leaves only Esc, which returns to the main
        // menu.
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.Esc);
        subMenuState = SubMenuState.Shop;
        shop.localPosition = Vector3.zero;
        mainMenu.localPosition = Vector3.right * 100;
        hud.localPosition = Vector3.right * 100;
        summaryScreen.localPosition = Vector3.right * 100;
    }

    public void CoinsPanel()
    {
        coinsPanel.localPosition = Vector3.zero;
        shipsPanel.localPosition = Vector3.right * 100;
        shopPanel.localPosition = Vector3.right * 100;
    }

    public void ShipsPanel()
    {
        shipsPanel.localPosition = Vector3.zero;
        coinsPanel.localPosition = Vector3.right * 100;
        shopPanel.localPosition = Vector3.right * 100;
    }

    public void ShopPanel()
    {
        shopPanel.localPosition = Vector3.zero;
        coinsPanel.localPosition = Vector3.right * 100;
        shipsPanel.localPosition = Vector3.right * 100;
    }

    public void FreeCoins(string nothing)
    {
        FreeCoins();
    }

    public void FreeCoins()
    {
        // Each call adds the handler to NativeAlert's dismiss event before showing the alert.
        NativeAlert.OnAlertViewDidDismissWithButtonIndex += FreeCoinsCallback;
        string coinsWord = "coins";
        // Picks the singular word when the reward is exactly one coin, e.g. "receive 1 free coin".
        if (AdSettings.freeCoinsAmount == 1)
            coinsWord = "coin";

        NativeAlert.Show("Get free coins",
                          "Watch ad and recieve " + AdSettings.freeCoinsAmount + " free " + coinsWord,
                          "Cancel", "Watch Ad");
    }

    private void FreeCoinsCallback(NativeAlert.ButtonClicked button)
    {
        switch (button)
        {
            case NativeAlert.ButtonClicked.LeftButtonClicked:
                return;
            case NativeAlert.ButtonClicked.RightButtonClicked:
                // The ad is requested only if one is loaded; otherwise pressing Watch Ad does
                // nothing.
                if (AdColonyController.HasAd())
                {
                    AdColonyController.FreeCoinsForAd();
                    AdColonyController.PlayAd();
                }
                return;
            default:
                return;
        }
    }

    public void FreeShips(string nothing)
    {
        FreeShips();
    }

    public void FreeShips()
    {
        NativeAlert.OnAlertViewDidDismissWithButtonIndex += FreeShipsCallback;
        string shipsWord = "ships";
        if (AdSettings.freeLivesAmount == 1)
            shipsWord = "ship";

        NativeAlert.Show("Get free ships",
                          "Watch ad and recieve " + AdSettings.freeLivesAmount + " free " + shipsWord,
                          "Cancel", "Watch Ad");
    }

    private void FreeShipsCallback(NativeAlert.ButtonClicked button)
    {
        switch (button)
        {
            case NativeAlert.ButtonClicked.LeftButtonClicked:
                return;
            case NativeAlert.ButtonClicked.RightButtonClicked:
                if (AdColonyController.HasAd())
                {
                    AdColonyController.FreeLivesForAd();
                    AdColonyController.PlayAd();
                }
                return;
            default:
                return;
        }
    }

    public void BuyUnlock()
    {
        ShopController.Instance.BuyUnlocker();
    }

    public void AddCoins()
    {
        OpenShopOnTab(ShopTab.Coins);
    }

    public void AddShips()
    {
        OpenShopOnTab(ShopTab.Ship);
    }

    public void OpenShopOnTab(ShopTab shopTab)
    {
        // The panel and its radio button are set first, then ShowShop brings the whole shop on
        // screen.
        switch (shopTab)
        {
            case ShopTab.Coins:
                CoinsPanel();
                radioButtonCoins.Value = true;
                break;
            case ShopTab.Ship:
                ShipsPanel();
                radioButtonLives.Value = true;
                break;
            case ShopTab.Shop:
                ShopPanel();
                radioButtonShop.Value = true;
                break;
            default:
                break;
        }
        ShowShop();
    }

    public void GoldenFont()
    {
        NativeAlert.Show("Buy Golden Font", "This purchase will ensure that every player will see you in the leaderboards. Your nick will appear golden in everyone's game!", 
            "Cancel", "Buy");
        // The handler is added after Show; the Buy result goes to ShopController.
        NativeAlert.OnAlertViewDidDismissWithButtonIndex += OnBuyGoldenFontPopupDismissed;
    }

    void OnBuyGoldenFontPopupDismissed(NativeAlert.ButtonClicked button)
    {
        switch (button)
        {
            case NativeAlert.ButtonClicked.LeftButtonClicked:
                return;
            case NativeAlert.ButtonClicked.RightButtonClicked:
                ShopController.Instance.BuyGoldenFont();
                return;
            default:
                return;
        }
    }
    void OnUnlockerBought()
    {
        Debug.Log("Unlocker Bought " + (GameController.instance.thresholds.Count - 1));
        // Unlocks the last threshold, the highest speed, and refreshes the menu so the lock
        // clears.
        UserProfile.SpeedThresholdUnlocked(GameController.instance.thresholds.Count - 1);
        RefreshStartingSpeed();
    }

    public void RestorePurchases()
    {
        ShopController.Instance.RestorePurchases();
    }
    #endregion

    #region SummaryScreenMethods

    void InitializeSummaryScreen()
    {
        // The Tube's TubeGenerator holds the speed reached in the run, compared against the stored
        // best on game over.
        tube = GameObject.Find("Tube").GetComponent<TubeGenerator>();
        summaryScreen = transform.Find("SummaryScreen");
        lowerPart = summaryScreen.Find("WindowUpper/LowerPart");
        hiscorePanel = summaryScreen.Find("WindowUpper/HidePart_ifNoHiscore");
        speedValue = lowerPart.Find("SpeedValue").GetComponent<SpriteText>();
        unlockedSpeedInfo = lowerPart.Find("UnlockInfo").GetComponent<SpriteText>();

        // SummaryScreen runs on game over; the unlock label is cleared at each run start and
        // filled when a new speed unlocks mid-run.
        GameController.OnGameOver += SummaryScreen;    // adding callback on gameOver event
        GameController.OnGameStarted += ClearUnlockedSpeedInfo;
        UserProfile.OnNewSpeedUnlocked += UnlockedSpeedInfo;

        // The hiscore panel's label is overwritten here, and the replay button with its background
        // is removed, centring the menu button.
        hiscorePanel.Find("ShipsRestored").GetComponent<SpriteText>().Text = "NEW HISCORE";
        Destroy(summaryScreen.Find("But_Replay").gameObject);
        Destroy(summaryScreen.Find("ReplayButtonBackground").gameObject);
        summaryScreen.Find("But_Menu").localPosition = new Vector3(0, -2.35f, -0.1f);
    }

    public void SummaryScreen()
    {
        ToggleCursor(true);
        ButtonInputListener.SetButtonDelegate(Play, BtnType.A, PLAY_AGAIN);
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.B, MENU);
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.Esc);
        ButtonInputListener.SetButtonDelegate(DecreaseSensitivity, BtnType.LB, SENSITIVITY);
        ButtonInputListener.SetButtonDelegate(IncreaseSensitivity, BtnType.RB);

        // The comparison must come before SaveSpeedReached, which stores the new speed and would
        // make the check fail.
        bool newHighscore = tube.displaySpeed > UserProfile.MaxReachedSpeed();
        UserProfile.SaveSpeedReached(tube.displaySpeed);

        summaryScreen.localPosition = Vector3.zero;
        speedValue.Text = SpeedCounter.fakedSpeed;

        if (newHighscore)
        {
            hiscorePanel.gameObject.SetActive(true);
            hiscorePanel.animation.Play();
            // A new hiscore refills the player's lives.
            UserProfile.ResetLives();
        }
        else
        {
            hiscorePanel.gameObject.SetActive(false);
        }

        // Re-applies the saved speed choice so the summary's play-again uses the current lock
        // state.
        currentSpeedThresholdIndex = UserProfile.SelectedSpeedIndex();
        RefreshStartingSpeed();
        // Shows coins gained in this run, then zeroes the run counter so the next run starts from
        // nothing.
        coinAmountGainedSummary.Text = string.Format("{0}", UserProfile.GetIngameCoinCounter());
        UserProfile.ResetIngameCoinCounter();

        // MainMenu reads this flag to fire OnSummaryScreenToMainMenuTransition once.
        summaryScreenVisited = true;
        subMenuState = SubMenuState.Summary;
    }

    private void UnlockedSpeedInfo(int nothing)
    {
        // The label shows the new highest unlocked speed and stays visible until
        // ClearUnlockedSpeedInfo runs at the next start.
        unlockedSpeedInfo.gameObject.SetActive(true);
        unlockedSpeedInfo.Text = UserProfile.MaxUnlockedSpeedDisplayValue().ToString();
    }

    private void ClearUnlockedSpeedInfo(int nothing)
    {
        unlockedSpeedInfo.gameObject.SetActive(false);
    }
    #endregion

    #region Login
    void InitializeLogin()
    {
        loginPopup = transform.Find("Login");
        loginButton = loginPopup.Find("But_OK").GetComponent<UIButton>();
        Destroy(loginPopup.Find("androidLogin").gameObject);
        nickField = loginPopup.Find("iOS_login/TextField").GetComponent<UITextField>();
        // Validation filters each edit, focus starts the caret, and both commit and focus loss
        // stop it.
        nickField.AddValidationDelegate(ValidateNick);
        nickField.AddFocusDelegate(OnFocus);
        nickField.AddCommitDelegate(OnDefocus);
        nickField.OnFocusLost += OnDefocus;

        if (!UserProfile.IsPlayerLogged())
        {
            // Without a nick the login popup is shown at start and its OK button moved and
            // disabled until ValidateNick accepts at least three characters.
            loginPopup.localPosition = new Vector3(0, -2.5f, 0);
            loginButton.transform.localPosition = new Vector3(0, 1.5f, -1.25f);
            loginButton.controlIsEnabled = false;
        }
    }

    public string ValidateNick(UITextField field, string text, ref int insertion)
    {
        // Any character outside letters, digits, space, dot, underscore and # becomes #, e.g.
        // "a@b" turns into "a#b".
        text = Regex.Replace(text, @"[^A-Za-z0-9 ._#]", "#");
        // Three or more characters enable OK and bind Return to SetNick.
        if (text.Length > 2)
        {
            loginButton.controlIsEnabled = true;
            ButtonInputListener.SetButtonDelegate(SetNick, BtnType.Return);
        }
        else
        {
            loginButton.controlIsEnabled = false;
        }
        return text;
    }

    public void SetNick()
    {
        loginPopup.localPosition = Vector3.right * 100;
        // The nick is taken from the field's content as filtered by ValidateNick.
        UserProfile.SetNick(nickField.Content);

        StopCoroutine("BlinkCaret");
        LeaderboardsController.instance.SetEnabled(true);
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(Play, BtnType.A, PLAY);
        ButtonInputListener.SetButtonDelegate(SetSlower, BtnType.LB, SET_SPEED);
        ButtonInputListener.SetButtonDelegate(SetFaster, BtnType.RB);
        ButtonInputListener.SetButtonDelegate(Settings, BtnType.X, SETTINGS);
        ButtonInputListener.SetButtonDelegate(QuitApplication, BtnType.Esc);
        ButtonInputListener.SetButtonDelegate(QuitApplication, BtnType.Start);
    }

    private void OnFocus(UITextField field)
    {
        // After a commit, the next focus clears the field before typing.
        if (m_comitted)
        {
            int insertion = 0;
            field.SetInputText(String.Empty, ref insertion);
            m_comitted = false;
        }
        // Coroutines have to be started from a MonoBehaviour, so the caret blink runs on this
        // component for the field's transform.
        if (!m_blinkCarretRunning)
        {
            // MUST start coroutines from MonoBehaviour
            StartCoroutine("BlinkCaret", field.transform);
            m_blinkCarretRunning = true;
        }
    }

    private void OnDefocus(IKeyFocusable field)
    {
        StopCoroutine("BlinkCaret");
        m_blinkCarretRunning = false;
        // The caret stops and the next focus will clear the field.
        m_comitted = true;
    }

    private IEnumerator BlinkCaret(Transform field)
    {
        // Toggles the caret renderer every half second until OnDefocus or SetNick stops the
        // coroutine by name.
        Transform caret = field.Find("TextField - caret");
        while (true)
        {
            caret.renderer.enabled = !caret.renderer.enabled;
            yield return new WaitForSeconds(0.5f);
        }
    }
    #endregion

    #region lives
    private void DisableLives()
    {
        // Hides every ship counter on the menus, summary and counters bar and tells LifeCountdown
        // to stop its ships display.
        shipCounterNode.SetActive(false);
        shipCounterPlayNode.SetActive(false);
        shipCounterReplayNode.SetActive(false);
        shipCounter.gameObject.SetActive(false);
        shipPlayCounter.gameObject.SetActive(false);
        shipSummaryPlayCounter.gameObject.SetActive(false);
        GetComponent<LifeCountdown>().DisableShipsCounter();
        summaryScreen.Find("Lives").gameObject.SetActive(false);
    }
    #endregion

    #region RefreshCounters

    public void RefreshCoinCounters()
    {
        RefreshCoinCounters(UserProfile.GetCoins());
    }

    public void RefreshCoinCounters(int new_coin_amount)
    {
        coinAmountMainMenu.Text = string.Format("{0}", new_coin_amount);
        coinAmountSaveMe.Text = string.Format("{0}", new_coin_amount);
    }

    public void RefreshShipCounters()
    {
        RefreshShipCounters(UserProfile.GetLives());
    }

    public void RefreshShipCounters(int new_ship_amount)
    {
        // While lives are disabled, any refresh hides the counters instead of writing a number.
        if (UserProfile.GetLivesDisabled())
        {
            DisableLives();
            return;
        }
        shipCounter.Text = string.Format("{0}", new_ship_amount);
        // The text contains an inline RGBA token between the number and "left", e.g. 3 gives "3
        // RGBA(0.65,0.65,0.65,1) left".
        shipPlayCounter.Text = string.Format("{0} RGBA(0.65,0.65,0.65,1) left", new_ship_amount);
        shipSummaryPlayCounter.Text = string.Format("{0} RGBA(0.65,0.65,0.65,1) left", new_ship_amount);
    }
    #endregion
    #region Loading screen methods
    void InitializeLoading()
    {
        loadingScreen = transform.Find("Shortbreak");
        // The loading screen is destroyed, not just moved, once GameController finishes
        // deserialising.
        GameController.OnDeserializationFinished += HideLoading;
    }

    private void HideLoading()
    {
        Destroy(loadingScreen.gameObject);
    }
    #endregion
    #region Sliding hud
    void InitializeHudMoving()
    {
        speedCounter = transform.Find("HUD/Center/BackgroundParent/Background");
        downLeftSide = transform.Find("HUD/Left/Down");
        competitionBar = downLeftSide.Find("CompetitionProgressBar").GetComponent<UIProgressBar>();
        AdMobBannerController.OnAdBannerShown += MoveHud;
        AdMobBannerController.OnAdBannerHidden += MoveHud;
    }

    private void MoveHud(float width, float height)
    {
        // Banner height is a fraction of screen height; times the camera's full orthographic
        // height it gives world units, e.g. size 5 and 0.1 give 1.0.
        float newPosVert = NormalizedPixelsToWorld(height);
        speedCounter.localPosition = Vector3.up * newPosVert;
        downLeftSide.localPosition = Vector3.up * newPosVert;
        // The bar shrinks by the same amount the HUD rises, e.g. a rise of 1.0 leaves width 8.
        competitionBar.width = 9.0f - newPosVert;
    }

    private float NormalizedPixelsToWorld(float normalizedPixels)
    {
        // The camera here is the one on this GameObject; twice its orthographic size is the
        // visible height in world units.
        return 2.0f * camera.orthographicSize * normalizedPixels;
    }

    private void MoveHud()
    {
        MoveHud(0.0f, 0.0f);
        // With no banner the HUD returns to zero and the bar to its full width of 9.
        competitionBar.width = 9.0f;
    }
    #endregion

    #region InfoPanel
    void InitializeInfoPanel()
    {
        lbInfoPanel = transform.Find("LBInfoPanel");
    }

    public void ShowLeaderboardInfoPanel()
    {
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.Esc);
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.B, MENU);

        subMenuState = SubMenuState.TournamentInfo;
        mainMenu.localPosition = Vector3.right * 100;
        // Only the main menu is moved off; the info panel is shown on top, and Esc or B return.
        lbInfoPanel.localPosition = Vector3.zero;
    }

    public void ToggleMyAndTopScore()
    {
        // The button label names the other view, so "TOP" shows while my score is visible and "ME"
        // while top scores are.
        showingMyScore = !showingMyScore;
        if (showingMyScore)
        {
            leaderboardGui.ShowMyScore();
            leaderboardMyAndTopScoreText.Text = "TOP";
        }
        else
        {
            leaderboardGui.ShowTopScores();
            leaderboardMyAndTopScoreText.Text = "ME";
        }
    }
    #endregion

    #region SpecialOffer
    void InitializeSpecialOfferPopup()
    {
        specialOfferPopup = transform.Find("SpecialOffer");
        specialOfferTitle = specialOfferPopup.Find("PopupTitle").GetComponent<SpriteText>();
        specialOfferAnim = specialOfferPopup.Find("Glow").animation;
    }

    public void ShowSpecialOffer()
    {
        ButtonInputListener.RemoveButtonDelegate();
        ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.Esc);

        subMenuState = SubMenuState.SpecOff;
        specialOfferPopup.localPosition = Vector3.zero;
        // The nick follows an inline RGBA colour token, so it appears in a different colour from
        // the first line.
        specialOfferTitle.Text = "SPECIAL OFFER\nFOR YOU RGBA(1.0,0.76,0.0,1.0)" + 
            UserProfile.GetNick() + "!";
        specialOfferAnim.Play();
    }

    public void GoldenFont(SpriteText st)
    {
        // Assigns goldenFontMaterial to the given text's renderer.
        st.renderer.material = goldenFontMaterial;
    }
    #endregion

    #region TournamentResults
    private void InitTournamentResults()
    {
        // Rewards feed the weekly bonus labels; results show the popup if the main menu is
        // visible.
        LeaderboardsController.OnTournamentRewardsDownloaded += HandleOnTournamentRewardsDownloaded;
        LeaderboardsController.OnTournamentResultsDownloaded += HandleOnTournamentResultsDownloaded;

        weeklyBonusMain = transform.Find("MainMenu/Center/WeeklyFrame/WeeklyBonus").GetComponent<SpriteText>();
        weeklyBonus01 = transform.Find("LBInfoPanel/frame/WeeklyBonus_01").GetComponent<SpriteText>();
        weeklyBonus02 = transform.Find("LBInfoPanel/frame/WeeklyBonus_02").GetComponent<SpriteText>();
        weeklyBonus03 = transform.Find("LBInfoPanel/frame/WeeklyBonus_03").GetComponent<SpriteText>();
        weeklyBonus04 = transform.Find("LBInfoPanel/frame/WeeklyBonus_04").GetComponent<SpriteText>();

        tournamentResultsPanel = transform.Find("LBRewadsPanel");

        // The rewards panel may be absent; the ten row transforms are looked up only when it
        // exists.
        if (tournamentResultsPanel != null)
        {
            tournamentResultsRows = new Transform[]
            {
                tournamentResultsPanel.Find("Position_01"),
                tournamentResultsPanel.Find("Position_02"),
                tournamentResultsPanel.Find("Position_03"),
                tournamentResultsPanel.Find("Position_04"),
                tournamentResultsPanel.Find("Position_05"),
                tournamentResultsPanel.Find("Position_06"),
                tournamentResultsPanel.Find("Position_07"),
                tournamentResultsPanel.Find("Position_08"),
                tournamentResultsPanel.Find("Position_09"),
                tournamentResultsPanel.Find("Position_10")
            };
        }
    }

    void HandleOnTournamentResultsDownloaded()
    {
        // Results arriving mid-run or on another screen are held; MainMenu shows them on the next
        // visit.
        if (GameController.instance.gameState == GameState.MainMenu && mainMenu.localPosition == Vector3.zero)
        {
            ShowTournamentResultsIfAvailable();
        }
    }

    void HandleOnTournamentRewardsDownloaded()
    {
        ArrayList rewards = LeaderboardsController.instance.GetTournamentRewards();
        // Four values are needed to fill the four ranked bonus labels; fewer logs an error and
        // leaves all labels unchanged.
        if (rewards.Count < 4)
        {
            Debug.LogError("Downloaded tournament rewards contain too few values (found " + rewards.Count + ")");
            return;
        }

        // The main-menu label and the first info label both show the first-place reward.
        weeklyBonusMain.Text = string.Format("+{0}", rewards[0]);
        weeklyBonus01.Text = string.Format("+{0}", rewards[0]);
        weeklyBonus02.Text = string.Format("+{0}", rewards[1]);
        weeklyBonus03.Text = string.Format("+{0}", rewards[2]);
        weeklyBonus04.Text = string.Format("+{0}", rewards[3]);
    }

    private void ShowTournamentResultsIfAvailable()
    {
        if (LeaderboardsController.instance.HasNewTournamentResults())
        {
            ArrayList rewards = LeaderboardsController.instance.GetTournamentRewards();
            ArrayList results = LeaderboardsController.instance.GetTournamentResults();
            // Both lists must be non-empty before any row is filled.
            if (rewards != null && results != null && results.Count > 0 && rewards.Count > 0)
            {
                for (int i = 0; i < results.Count; ++i)
                {
                    int reward = 0;
                    // Positions beyond the rewards list reuse the last reward, e.g. rewards [500,
                    // 300] give 300 to every place from second on.
                    if (rewards.Count > i)
                    {
                        reward = (int)rewards[i];
                    }
                    else
                    {
                        // The (int) cast expects boxed ints in the rewards list.
                        reward = (int)rewards[rewards.Count-1];
                    }
                    SetTournamentResultsRowContents(tournamentResultsRows[i], (Score)results[i], i, reward);
                }

                ButtonInputListener.RemoveButtonDelegate();
                ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.A, OK);
                ButtonInputListener.SetButtonDelegate(MainMenu, BtnType.Esc);

                subMenuState = SubMenuState.TournamentResult;
                tournamentResultsPanel.localPosition = Vector3.zero;
                // Results are granted and cleared right after display, so the same results are not
                // shown again.
                LeaderboardsController.instance.GrantAndClearTournamentResults();
            }
        }
    }

    private void SetTournamentResultsRowContents(Transform row, Score score, int position, int reward)
    {
        // Only one platform icon is visible per row, matching the score's platform.
        row.Find("And").gameObject.SetActive(score.platform == Leaderboard.Platform.Android);
        row.Find("App").gameObject.SetActive(score.platform == Leaderboard.Platform.IOS);

        // Position is zero-based, so the first row shows 1.
        row.Find("Index").GetComponent<SpriteText>().Text = string.Format("{0}", position + 1);

        row.Find("MeFrame").gameObject.SetActive(score.playerId == UserProfile.GetPlayerId());
        row.Find("Name").GetComponent<SpriteText>().Text = score.name;
        row.Find("Score").GetComponent<SpriteText>().Text = string.Format("{0}", score.score);
        // Rows with a reward of zero or less keep the Reward text they already had.
        if (reward > 0)
        {
            // Color.ToString yields an RGBA(...) token of the kind used as an inline colour
            // elsewhere; positions 0 to 2 get the gold-like colour and the rest white.
            row.Find("Reward").GetComponent<SpriteText>().Text = "" +
                ((position <= 2) ? new Color(254.0f / 255.0f, 198.0f / 255.0f, 1.0f / 255.0f) : Color.white) +
                string.Format("+{0}", reward);
        }
    }
    #endregion

    private IEnumerator CRUpdateTimeToTournamentEnd()
    {
        while (true)
        {
            // The countdown text is updated only while the chosen speed is unlocked, so the locked
            // layout keeps its disabled text.
            if (currentSpeedThresholdIndex <= UserProfile.MaxUnlockedSpeedIndex())
            {
                string txt = UserProfile.StringToEndOfWeek();
                LeaderboardTimeout.Text = txt;
                leaderboardTimeoutInInfo.Text = txt;
            }
            // Once a second, which is enough for a countdown shown in whole seconds.
            yield return new WaitForSeconds(1.0f);
        }
    }

    #region xmlVersion
    private void XmlVersionInit()
    {
    }

    public static void ShowXmlVersion(string version)
    {
        // The label is written only if it has been assigned.
        if (xmlVersionLabel != null)
        {
            xmlVersionLabel.Text = version;
        }
    }
    #endregion

    #region Helper methods
    public static void SwitchRenderersAndColliders(Transform parent, bool enable)
    {
        // Sets the renderer and collider on the parent, then recurses into each child, so every
        // descendant ends up with the same state.
        if (parent.renderer != null)
            parent.renderer.enabled = enable;
        if (parent.collider != null)
            parent.collider.enabled = enable;

        foreach (Transform t in parent)
        {
            if (t.renderer != null)
                t.renderer.enabled = enable;
            if (t.collider != null)
                t.collider.enabled = enable;
            // The recursive call handles the child's own children; each descendant is set again
            // there, with the same result.
            SwitchRenderersAndColliders(t, enable);
        }
    }
    #endregion

    #region SignIn
    void SetSignInButtons()
    {
        achievBut = settingsPopup.Find("But_Achievements");
        leaderBut = settingsPopup.Find("But_Leaderboards");
        signinBut = settingsPopup.Find("But_SignIn");
    }

    public void InitializeSignInButtons(bool overwrite = false, bool enable = true)
    {
        // Without overwrite the state follows SocialPlatformController: signed in shows
        // achievements and leaderboards and hides sign-in, otherwise the reverse.
        if (!overwrite)
        {
            if (GetComponent<SocialPlatformController>().IsSignedIn())
            {
                SwitchRenderersAndColliders(achievBut, true);
                SwitchRenderersAndColliders(leaderBut, true);
                SwitchRenderersAndColliders(signinBut, false);
            }
            else
            {
                SwitchRenderersAndColliders(achievBut, false);
                SwitchRenderersAndColliders(leaderBut, false);
                SwitchRenderersAndColliders(signinBut, true);
            }
        }
        else
        {
            // With overwrite the caller's flag decides, and sign-in always takes the opposite
            // state.
            SwitchRenderersAndColliders(achievBut, enable);
            SwitchRenderersAndColliders(leaderBut, enable);
            SwitchRenderersAndColliders(signinBut, !enable);
        }
    }
    #endregion

    private void Update()
    {
        // Any mouse button release during a run locks and hides the cursor again, so a click back
        // into the window restores in-game control.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
        {
            if (GameController.instance.gameState == GameState.InGame)
            {
                ToggleCursor(false);
            }
        }

        // In a window, the aspect ratio is kept within 2:1 either way by shrinking the longer
        // side.
        if (!Screen.fullScreen)
        {
            // Too wide: width becomes twice the height, e.g. 2000x800 becomes 1600x800.
            if (Screen.width > Screen.height * 2)
            {
                Screen.SetResolution(Screen.height * 2, Screen.height, false);
            }
            else if (Screen.width * 2 < Screen.height)
            {
                Screen.SetResolution(Screen.width, Screen.width * 2, false);
            }
        }
    }

    private void ToggleCursor(bool show)
    {
        // The cursor is locked whenever it is hidden and freed whenever it is shown, so menus get
        // a free pointer and runs a captured one.
        Screen.lockCursor = !show;
        Screen.showCursor = show;
    }

    private SpriteText fullscreen_toggle_button_label;
    private void InitializeFullscreenToggle()
    {
        fullscreen_toggle_button_label = settingsPopup.Find("But_ToggleFullscreen/title").GetComponent<SpriteText>();
    }
    public void ToggleFullscreen()
    {
        if (Screen.fullScreen == false)
        {
            Resolution[] resolutions = Screen.resolutions;
            // Going fullscreen uses the last entry of Screen.resolutions.
            Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, true);
            fullscreen_toggle_button_label.Text = "FULLSCREEN ON";
        }
        else
        {
            // Leaving fullscreen always returns to a fixed 960x640 window, whatever size was used
            // before.
            Screen.SetResolution(960, 640, false);
            fullscreen_toggle_button_label.Text = "FULLSCREEN OFF";
        }
    }
}
