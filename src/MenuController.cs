/*
 * Drives the main menu scene of a bike racing game, where seven screens, each a canvas plus an
 * array of menu items, are switched by one state machine keyed on Status. Every screen change
 * takes the same path: ButtonClicked snaps all items back to the positions saved in Awake and
 * slides the pressed item 400 units off. When that tween finishes, OnAnimationComplete shows the
 * canvas for the new Status, and BringMenus slides that screen's items in. Purchases are routed
 * through the PurchaseMode field: BuyProduct checks the price and opens a confirm dialog, and the
 * dialog callback deducts cash, sets the unlock flag and saves. All progress lives on the
 * SharedObject found in Start, which must load its data before any label, lock icon or audio
 * setting reads it.
 */
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using zalvelio.autoracer;

public class MenuController : MonoBehaviour {
    /// <summary>
    /// Current screen. It picks the Escape mapping in Update, the button meaning in ButtonClicked,
    /// the canvas in OnAnimationComplete and the slide-in in BringMenus.
    /// </summary>
    private MenuScreenStates Status;
    /// <summary>
    /// Screen that the free cash back button returns to. It is written only when a screen opens
    /// free cash, and until then it holds LAUNCH, the enum's first value.
    /// </summary>
    private MenuScreenStates LastStatus;
    /// <summary>
    /// Item being bought. It is set just before BuyProduct and read again in
    /// OnPurchaseDialogComplete, so the confirm callback acts on whichever purchase was started
    /// last.
    /// </summary>
    private EconomyPurchaseMode PurchaseMode;

    /// <summary>
    /// Menu items per screen. In every array except LaunchMenus the last element is the back
    /// button: BringMenus slides it in from the left while the other items come in from the right.
    /// </summary>
    public GameObject[] LaunchMenus;
    public GameObject[] SettingsMenus;
    public GameObject[] GarageMenus;
    public GameObject[] ModeMenus;
    public GameObject[] FreeCashMenus;
    public GameObject[] WheelMenus;
    public GameObject[] TimeTrialMenus;

    /// <summary>
    /// Resting local positions of the matching menu items, index for index, captured in Awake.
    /// Every slide targets these values, so they must be taken before anything is moved.
    /// </summary>
    private Vector3[] LaunchMenuPositions;
    private Vector3[] SettingsMenuPositions;
    private Vector3[] GarageMenuPositions;
    private Vector3[] ModeMenuPositions;
    private Vector3[] FreeCashMenuPositions;
    private Vector3[] WheelMenuPositions;
    private Vector3[] TimeTrialMenuPositions;

    public Transform LaunchCanvas;
    public Transform SettingsCanvas;
    public Transform GarageCanvas;
    public Transform ModeCanvas;
    public Transform FreeCashCanvas;
    public Transform WheelsCanvas;
    public Transform TimeTrialCanvas;

    public Text SteeringTypeText;
    public Text MusicText;
    public Text SoundText;
    public GameObject SteeringButton;
    public GameObject MusicButton;
    public GameObject SoundButton;
    /// <summary>
    /// Shift mode toggles shown on several screens; SetBikeShiftMode gives all of them the same
    /// sprite.
    /// </summary>
    public Image[] BikeShiftModeButtonImages;

    /// <summary>
    /// Garage bike models indexed by CurrentBikeIndex. The index wraps over 0 to 4, so at least
    /// five entries are needed.
    /// </summary>
    public GameObject[] BikeObjects;
    public Image BikeDetailBanner;
    public Text BikeEngineCCText;
    public Text BikeTopSpeedText;
    public Text BikeHandlingText;
    /// <summary>
    /// Detail banner tint for each bike, indexed like BikeObjects.
    /// </summary>
    public Color[] BikeColors;
    /// <summary>
    /// Bike shown in the garage. The previous and next buttons keep it within 0 to 4.
    /// </summary>
    private int CurrentBikeIndex;

    public Sprite SteeringTilt;
    public Sprite SteeringControl;
    public Sprite MusicOn;
    public Sprite MusicOff;
    public Sprite SoundOn;
    public Sprite SoundOff;
    public Sprite BikeShiftModeOn;
    public Sprite BikeShiftModeOff;

    /// <summary>
    /// Every label that shows total cash; SetCashTexts writes all of them.
    /// </summary>
    public Text[] CashTexts;
    /// <summary>
    /// Needs at least eight entries, since SetHighscoreTexts writes indexes 0 to 7.
    /// </summary>
    public Text[] HighScoreTexts;

    private SharedObject SharedObject;
    /// <summary>
    /// Filled in Awake from this object's AudioSource components. Index 0 plays menu clips and
    /// follows the sound setting; index 1 follows the music setting.
    /// </summary>
    private AudioSource[] AudioManagers;
    public AudioClip[] MenuSounds;

    public Transform BikeLockIcon;
    public Transform TimeTrialModeLockIcon;
    public Transform PoliceChaseModeLockIcon;
    /// <summary>
    /// Entries 0 to 3 cover wheels 2 to 5, matching IsWheel2Unlocked through IsWheel5Unlocked.
    /// </summary>
    public Transform[] WheelsLockIcons;
    public Transform[] BikeShiftControlLockIcons;

    /// <summary>
    /// Each of these labels shows TotalFreeCashAvailability, written by SetFreecashCount.
    /// </summary>
    public Text[] FreeCashTexts;
    /// <summary>
    /// SetFreeCashTexts hides element 1 of this array, and of the three arrays that follow, once
    /// the matching offer has been claimed.
    /// </summary>
    public Text[] FacebookTexts;
    public Text[] TwitterTexts;
    public Text[] GooglePlusTexts;
    public Text[] RatingTexts;

    /// <summary>
    /// Created in Start. It is destroyed only when a play button loads the game scene.
    /// </summary>
    private BannerView AdBanner;
    /// <summary>
    /// Requested the first time the free cash screen opens and kept for the rest of the scene, so
    /// the watch-ad reward is available once per load of this scene.
    /// </summary>
    private InterstitialAd AdView;
    /// <summary>
    /// Set when the interstitial is shown or closed. Only RequestInterstitials clears it, and that
    /// runs at most once because AdView is non-null afterwards.
    /// </summary>
    private bool HasAdShown;

    /// <summary>
    /// Stays false until the connectivity check started in Start finishes, and is never rechecked.
    /// Reward buttons use it to choose between opening a page and showing a network notice.
    /// </summary>
    private bool IsConnectionAvailable;

    /// <summary>
    /// Scene props toggled by BringMenus: the first shows only on the launch screen, the second
    /// only in the garage.
    /// </summary>
    public GameObject YamahaR3OnLaunchScene;
    public GameObject BikesOnGarageScene;

    /// <summary>
    /// Everything that can be bought with in-game cash. BuyProduct holds each item's price, and
    /// OnPurchaseDialogComplete holds the matching deduction and unlock flag.
    /// </summary>
    public enum EconomyPurchaseMode {
        BIKE_SHIFT_MODE,
        BIKE_2,
        BIKE_3,
        BIKE_4,
        BIKE_5,
        TIME_TRIAL,
        POLICE_CHASE,
        WHEELS_2,
        WHEELS_3,
        WHEELS_4,
        WHEELS_5
    }

    /// <summary>
    /// Menu screens. Each has a canvas, a menu array and a case in Update, BringMenus,
    /// OnAnimationComplete and ButtonClicked.
    /// </summary>
    public enum MenuScreenStates {
        LAUNCH,
        SETTINGS,
        GARAGE,
        MODE,
        FREE_CASH,
        WHEELS,
        TIME_TRAIL
    }

    /// <summary>
    /// Records every menu item's resting position before Start's BringMenus offsets them, since all
    /// later slides return items to these values.
    /// </summary>
    private void Awake() {
        AudioManagers = GetComponents<AudioSource>();

        LaunchMenuPositions = new Vector3[LaunchMenus.Length];
        SavePositions(LaunchMenuPositions, LaunchMenus);

        SettingsMenuPositions = new Vector3[SettingsMenus.Length];
        SavePositions(SettingsMenuPositions, SettingsMenus);

        GarageMenuPositions = new Vector3[GarageMenus.Length];
        SavePositions(GarageMenuPositions, GarageMenus);

        ModeMenuPositions = new Vector3[ModeMenus.Length];
        SavePositions(ModeMenuPositions, ModeMenus);

        FreeCashMenuPositions = new Vector3[FreeCashMenus.Length];
        SavePositions(FreeCashMenuPositions, FreeCashMenus);

        WheelMenuPositions = new Vector3[WheelMenus.Length];
        SavePositions(WheelMenuPositions, WheelMenus);

        TimeTrialMenuPositions = new Vector3[TimeTrialMenus.Length];
        SavePositions(TimeTrialMenuPositions, TimeTrialMenus);
    }

    /// <summary>
    /// Order matters here: SharedObject.LoadGameData must run before the lock icons, labels, audio
    /// mutes and rate prompt read GameData.
    /// </summary>
    private void Start() {
        AdBanner = new BannerView("ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_AD_UNIT_ID", AdSize.SmartBanner, AdPosition.Top);
        AdRequest AdReq = new AdRequest.Builder().Build();
        AdBanner.LoadAd(AdReq);
        // The check runs asynchronously, and IsConnectionAvailable keeps its default of false
        // until the callback fires.
        StartCoroutine(CheckInternetConnection((bool IsConnected) => {
            IsConnectionAvailable = IsConnected;
        }));

        // The rest of the class reads and writes progress only through this object, so it must
        // exist in the scene.
        SharedObject = FindObjectOfType<SharedObject>();
        SharedObject.LoadGameData();

        Status = MenuScreenStates.LAUNCH;
        // All bikes start hidden. A garage bike appears only when OnAnimationComplete or
        // SetBikeValues activates it.
        foreach (GameObject Bike in BikeObjects) {
            Bike.SetActive(false);
        }
        LaunchCanvas.gameObject.SetActive(true);
        SettingsCanvas.gameObject.SetActive(false);
        GarageCanvas.gameObject.SetActive(false);
        BikeObjects[0].SetActive(false);
        ModeCanvas.gameObject.SetActive(false);
        FreeCashCanvas.gameObject.SetActive(false);
        WheelsCanvas.gameObject.SetActive(false);
        TimeTrialCanvas.gameObject.SetActive(false);
        // Status is LAUNCH here, so this slides the launch items in from 400 units to the right.
        BringMenus();

        // Sets every cash, score, offer and lock label from the loaded data.
        UpdateHighscoresAndCash();
        SetFreeCashTexts();
        SetBikeShiftLockIcons();
        SetWheelsLockIcons();
        SetModeLockIcons();

        // The prompt appears only when SharedObject allows it; OnRatePopupClose records the
        // answer.
        if (SharedObject.CanShowRateNowPopupNow()) {
            CallForRatingTheApp();
        }

        // Source 0 carries sound effects and source 1 carries music, each muted by its saved flag.
        AudioManagers[0].mute = !SharedObject.GameData.IsSoundOn;
        AudioManagers[1].mute = !SharedObject.GameData.IsMusicOn;

        // The client must be initialised before Activate, and Activate must come before
        // LoginIntoGPGS so that Social.localUser.Authenticate goes through Play Games.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        LoginIntoGPGS();
    }

    /// <summary>
    /// Loads a fresh interstitial and clears HasAdShown. HandleAdClosed sets the flag again when
    /// the ad is dismissed.
    /// </summary>
    private void RequestInterstitials() {
        HasAdShown = false;
        AdView = new InterstitialAd("ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_AD_UNIT_ID");
        AdRequest AdReq = new AdRequest.Builder().Build();
        AdView.LoadAd(AdReq);
        AdView.OnAdClosed += HandleAdClosed;
    }

    /// <summary>
    /// Counts the connection as present when a plain web request completes with no error string.
    /// Any failure, including having no network at all, reports false through the callback.
    /// </summary>
    private IEnumerator CheckInternetConnection(System.Action<bool> Action) {
        WWW CheckerRequester = new WWW("http://google.com");
        yield return CheckerRequester;
        if (CheckerRequester.error != null) {
            Action(false);
        } else {
            Action(true);
        }
    }

    /// <summary>
    /// Close handler for the interstitial; it marks the ad reward as used even if the show path has
    /// already done so.
    /// </summary>
    public void HandleAdClosed(object Sender, System.EventArgs Args) {
        HasAdShown = true;
    }

    /// <summary>
    /// The interstitial is a native object like the banner, so it goes when this scene does.
    /// </summary>
    private void OnDestroy() {
        // AdView is still null if the free cash screen never opened. The handler is detached
        // before the native ad is destroyed.
        if (AdView != null) {
            AdView.OnAdClosed -= HandleAdClosed;
            AdView.Destroy();
        }
    }

    /// <summary>
    /// Copies each object's localPosition into the parallel array, which must be at least as long
    /// as Objects.
    /// </summary>
    private void SavePositions(Vector3[] Positions, GameObject[] Objects) {
        for (int Loop = 0; Loop < Objects.Length; Loop++) {
            Vector3 OrgPosition = Objects[Loop].transform.localPosition;
            Positions[Loop] = new Vector3(OrgPosition.x, OrgPosition.y, OrgPosition.z);
        }
    }

    /// <summary>
    /// Snaps each object back to its saved position, discarding any offset a slide left behind.
    /// </summary>
    private void SetPositions(Vector3[] Positions, GameObject[] Objects) {
        for (int Loop = 0; Loop < Objects.Length; Loop++) {
            Objects[Loop].transform.localPosition = new Vector3(Positions[Loop].x, Positions[Loop].y, Positions[Loop].z);
        }
    }

    /// <summary>
    /// The back key presses each screen's back button index in ButtonClicked. GARAGE and SETTINGS
    /// use 3 to reach launch, MODE and TIME_TRAIL use 2 to reach the garage, and on the launch
    /// screen it quits.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            switch (Status) {
                // FREE_CASH and WHEELS both use 0: free cash goes back to LastStatus, and wheels
                // goes back to the garage.
                case MenuScreenStates.FREE_CASH:
                    ButtonClicked(0);
                    break;
                case MenuScreenStates.GARAGE:
                    ButtonClicked(3);
                    break;
                case MenuScreenStates.LAUNCH:
                    ExitPressed();
                    break;
                case MenuScreenStates.MODE:
                    ButtonClicked(2);
                    break;
                case MenuScreenStates.SETTINGS:
                    ButtonClicked(3);
                    break;
                case MenuScreenStates.TIME_TRAIL:
                    ButtonClicked(2);
                    break;
                case MenuScreenStates.WHEELS:
                    ButtonClicked(0);
                    break;
            }
        }
    }

    /// <summary>
    /// Also reached from the exit button on the launch screen, and from Escape there.
    /// </summary>
    public void ExitPressed() {
        Application.Quit();
    }

    /// <summary>
    /// Slides in the items of the screen for the current Status and shows only the 3D props that
    /// belong to it. It runs after every canvas switch and once from Start.
    /// </summary>
    private void BringMenus() {
        YamahaR3OnLaunchScene.SetActive(false);
        BikesOnGarageScene.SetActive(false);
        switch (Status) {
            case MenuScreenStates.FREE_CASH:
                // The first visit to free cash loads the interstitial that reward button 4 shows.
                if (AdView == null) {
                    RequestInterstitials();
                }
                // The free cash screen slides in only its back button; its other items stay at
                // their saved positions.
                BringBackMenu(FreeCashMenus[FreeCashMenus.Length - 1], FreeCashMenuPositions[FreeCashMenus.Length - 1]);
                break;
            case MenuScreenStates.GARAGE:
                BikesOnGarageScene.SetActive(true);
                BringOtherThanBackMenus(GarageMenus, GarageMenuPositions, true);
                BringBackMenu(GarageMenus[GarageMenus.Length - 1], GarageMenuPositions[GarageMenus.Length - 1]);
                break;
            case MenuScreenStates.LAUNCH:
                YamahaR3OnLaunchScene.SetActive(true);
                // Launch has no back button, so every one of its items slides in from the right.
                BringOtherThanBackMenus(LaunchMenus, LaunchMenuPositions, false);
                break;
            case MenuScreenStates.MODE:
                BringOtherThanBackMenus(ModeMenus, ModeMenuPositions, true);
                BringBackMenu(ModeMenus[ModeMenus.Length - 1], ModeMenuPositions[ModeMenus.Length - 1]);
                break;
            case MenuScreenStates.SETTINGS:
                BringOtherThanBackMenus(SettingsMenus, SettingsMenuPositions, true);
                BringBackMenu(SettingsMenus[SettingsMenus.Length - 1], SettingsMenuPositions[SettingsMenus.Length - 1]);
                // Settings labels are refreshed each time that screen opens.
                SetGameSettings();
                break;
            case MenuScreenStates.WHEELS:
                BringOtherThanBackMenus(WheelMenus, WheelMenuPositions, true);
                BringBackMenu(WheelMenus[WheelMenus.Length - 1], WheelMenuPositions[WheelMenus.Length - 1]);
                break;
            case MenuScreenStates.TIME_TRAIL:
                BringOtherThanBackMenus(TimeTrialMenus, TimeTrialMenuPositions, true);
                BringBackMenu(TimeTrialMenus[TimeTrialMenus.Length - 1], TimeTrialMenuPositions[TimeTrialMenus.Length - 1]);
                break;
        }
    }

    /// <summary>
    /// Each item is first scheduled to tween to its saved x, then pushed 400 units right, so it
    /// slides back in from there, with items starting 0.25 s apart. Example: four garage items with
    /// HasBackMenu true give Limit 3 and delays of 0, 0.25 and 0.5 s, and the fourth item is left
    /// to BringBackMenu.
    /// </summary>
    private void BringOtherThanBackMenus(GameObject[] Menus, Vector3[] OrgPositions, bool HasBackMenu) {
        int Limit = HasBackMenu ? Menus.Length - 1 : Menus.Length;
        for (int Loop = 0; Loop < Limit; Loop++) {
            LeanTween.moveLocalX(Menus[Loop], OrgPositions[Loop].x, 0.25f).setEase(LeanTweenType.linear).setDelay(Loop * 0.25f);
            Menus[Loop].transform.localPosition = new Vector3(OrgPositions[Loop].x + 400, OrgPositions[Loop].y, OrgPositions[Loop].z);
        }
    }

    /// <summary>
    /// Uses the same approach from the other side: the item is placed 400 units left of its saved x
    /// and eased back over 0.25 s with no delay.
    /// </summary>
    private void BringBackMenu(GameObject BackButtonObject, Vector3 OrgPosition) {
        LeanTween.moveLocalX(BackButtonObject, OrgPosition.x, 0.25f).setEase(LeanTweenType.linear);
        BackButtonObject.transform.localPosition = new Vector3(OrgPosition.x - 400, OrgPosition.y, OrgPosition.z);
    }

    /// <summary>
    /// Runs when a slide-out finishes, or is called directly for instant switches. It hides every
    /// canvas and the shown bike, shows the canvas for the new Status, then slides that screen's
    /// items in.
    /// </summary>
    private void OnAnimationComplete() {
        LaunchCanvas.gameObject.SetActive(false);
        SettingsCanvas.gameObject.SetActive(false);
        GarageCanvas.gameObject.SetActive(false);
        // Only the bike at CurrentBikeIndex needs hiding, because Start and SetBikeValues keep
        // every other bike inactive.
        BikeObjects[CurrentBikeIndex].SetActive(false);
        ModeCanvas.gameObject.SetActive(false);
        FreeCashCanvas.gameObject.SetActive(false);
        WheelsCanvas.gameObject.SetActive(false);
        TimeTrialCanvas.gameObject.SetActive(false);

        switch (Status) {
            case MenuScreenStates.FREE_CASH:
                FreeCashCanvas.gameObject.SetActive(true);
                break;
            case MenuScreenStates.GARAGE:
                GarageCanvas.gameObject.SetActive(true);
                BikeObjects[CurrentBikeIndex].SetActive(true);
                break;
            case MenuScreenStates.LAUNCH:
                LaunchCanvas.gameObject.SetActive(true);
                break;
            case MenuScreenStates.MODE:
                ModeCanvas.gameObject.SetActive(true);
                break;
            case MenuScreenStates.SETTINGS:
                SettingsCanvas.gameObject.SetActive(true);
                break;
            case MenuScreenStates.WHEELS:
                WheelsCanvas.gameObject.SetActive(true);
                break;
            case MenuScreenStates.TIME_TRAIL:
                TimeTrialCanvas.gameObject.SetActive(true);
                break;
        }
        BringMenus();
    }

    /// <summary>
    /// Stores the result on SharedObject; the launch screen's login, achievement and leaderboard
    /// buttons check it before calling Play Games.
    /// </summary>
    private void LoginIntoGPGS() {
        Social.localUser.Authenticate((bool Success) => {
            SharedObject.HasUserAuthenticatedByGPGS = Success;
            Debug.Log("User Has Logged In : " + SharedObject.HasUserAuthenticatedByGPGS);
        });
    }

    /// <summary>
    /// Handles every menu button, where ButtonIndex means a different button on each screen, chosen
    /// by Status. A navigation button slides its own item out and sets the new Status, and the
    /// tween's completion then switches canvases.
    /// </summary>
    public void ButtonClicked(int ButtonIndex) {
        // Restores every item first, so the outgoing tween works from its saved x rather than a
        // position left mid-slide by BringMenus.
        SetPositions(LaunchMenuPositions, LaunchMenus);
        SetPositions(SettingsMenuPositions, SettingsMenus);
        SetPositions(GarageMenuPositions, GarageMenus);
        SetPositions(ModeMenuPositions, ModeMenus);
        SetPositions(FreeCashMenuPositions, FreeCashMenus);
        SetPositions(WheelMenuPositions, WheelMenus);
        SetPositions(TimeTrialMenuPositions, TimeTrialMenus);

        switch (Status) {
            case MenuScreenStates.FREE_CASH:
                PlayMenuAudio(0);
                switch (ButtonIndex) {
                    case 0:
                        // Back button: slides left and returns to whichever screen opened free
                        // cash.
                        LeanTween.moveLocalX(FreeCashMenus[0], FreeCashMenus[0].transform.localPosition.x - 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = LastStatus;
                        break;
                    case 1:
                        // One-time offers need an unclaimed flag and a known connection. The link
                        // is opened, the flag is set, and AddCash pays 50, saves and refreshes the
                        // offer count.
                        if (!SharedObject.GameData.HasFacebookLiked) {
                            if (IsConnectionAvailable) {
                                Application.OpenURL("fb://page/100000000000001");
                                SharedObject.GameData.HasFacebookLiked = true;
                                AddCash(50);
                            } else {
                                new MobileNativeMessage("Network Problem", "Please ensure you have a vaild internet connection or try again after sometime!");
                            }
                        } else {
                            new MobileNativeMessage("Sorry", "You have already availed the offer!");
                        }
                        break;
                    case 2:
                        if (!SharedObject.GameData.HasTwitterTweeted) {
                            if (IsConnectionAvailable) {
                                Application.OpenURL("twitter://user?screen_name=zalvelio");
                                SharedObject.GameData.HasTwitterTweeted = true;
                                AddCash(50);
                            } else {
                                new MobileNativeMessage("Network Problem", "Please ensure you have a vaild internet connection or try again after sometime!");
                            }
                        } else {
                            new MobileNativeMessage("Sorry", "You have already availed the offer!");
                        }
                        break;
                    case 3:
                        if (!SharedObject.GameData.HasGooglePlused) {
                            if (IsConnectionAvailable) {
                                Application.OpenURL("https://plus.google.com/+ZalvelioApps");
                                SharedObject.GameData.HasGooglePlused = true;
                                AddCash(50);
                            } else {
                                new MobileNativeMessage("Network Problem", "Please ensure you have a vaild internet connection or try again after sometime!");
                            }
                        } else {
                            new MobileNativeMessage("Sorry", "You have already availed the offer!");
                        }
                        break;
                    case 4:
                        // The ad reward pays 10 once per loaded interstitial. If no ad is loaded,
                        // the notice depends on IsConnectionAvailable.
                        if (HasAdShown) {
                            new MobileNativeMessage("Sorry", "You have availed the offer, try again next time when you open the game!");
                        } else {
                            if (AdView.IsLoaded()) {
                                AdView.Show();
                                HasAdShown = true;
                                AddCash(10);
                            } else {
                                if (!IsConnectionAvailable) {
                                    new MobileNativeMessage("Network Problem", "Please ensure you have a vaild internet connection or try again after sometime!");
                                } else {
                                    new MobileNativeMessage("No Ads Available", "Please try again later, as there are no ads available in the inventroy!");
                                }
                            }
                        }
                        break;
                    case 5:
                        // The rating reward pays 100 and shares HasRatingDone with
                        // OnRatePopupClose, so it is paid once across both paths.
                        if (!SharedObject.GameData.HasRatingDone) {
                            if (IsConnectionAvailable) {
                                Application.OpenURL("market://details?id=com.zalvelio.games.bike");
                                // Code 1 is the same value OnRatePopupClose stores for a RATED
                                // answer.
                                SharedObject.GameData.UserResponseForRateNow = 1;
                                SharedObject.GameData.HasRatingDone = true;
                                AddCash(100);
                            } else {
                                new MobileNativeMessage("Network Problem", "Please ensure you have a vaild internet connection or try again after sometime!");
                            }
                        } else {
                            new MobileNativeMessage("Sorry", "You have already availed the offer!");
                        }
                        break;
                }
                break;
            case MenuScreenStates.GARAGE:
                switch (ButtonIndex) {
                    // Garage buttons: 0 opens wheels, 1 free cash, 2 mode, 3 goes back to launch,
                    // and 4 and 5 step to the previous or next bike.
                    case 0:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(GarageMenus[0], GarageMenus[0].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.WHEELS;
                        break;
                    case 1:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(GarageMenus[1], GarageMenus[1].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        LastStatus = Status;
                        Status = MenuScreenStates.FREE_CASH;
                        break;
                    case 2:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(GarageMenus[2], GarageMenus[2].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.MODE;
                        break;
                    case 3:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(GarageMenus[3], GarageMenus[3].transform.localPosition.x - 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.LAUNCH;
                        break;
                    case 4:
                        PlayMenuAudio(1);
                        // Wraps around: previous from 0 goes to 4, and next from 4 goes to 0.
                        CurrentBikeIndex--;
                        if (CurrentBikeIndex < 0) {
                            CurrentBikeIndex = 4;
                        }
                        SetBikeValues();
                        break;
                    case 5:
                        PlayMenuAudio(1);
                        CurrentBikeIndex++;
                        if (CurrentBikeIndex > 4) {
                            CurrentBikeIndex = 0;
                        }
                        SetBikeValues();
                        break;
                }
                break;
            case MenuScreenStates.LAUNCH:
                switch (ButtonIndex) {
                    case 0:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(LaunchMenus[0], LaunchMenus[0].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.GARAGE;
                        break;
                    case 1:
                        PlayMenuAudio(0);
                        // Button 1 opens settings and animates LaunchMenus[2].
                        LeanTween.moveLocalX(LaunchMenus[2], LaunchMenus[2].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.SETTINGS;
                        break;
                    case 2:
                        PlayMenuAudio(0);
                        ExitPressed();
                        break;
                    case 3:
                        // Cases 3 to 7 open external pages, feedback mail or the rate prompt
                        // without changing screen.
                        Application.OpenURL("fb://page/100000000000001");
                        break;
                    case 4:
                        Application.OpenURL("twitter://user?screen_name=zalvelio");
                        break;
                    case 5:
                        Application.OpenURL("https://plus.google.com/+ZalvelioApps");
                        break;
                    case 6:
                        // Subject and body pass through EscapeURL so spaces arrive as %20.
                        Application.OpenURL("mailto:feedback@zalvelio.example?subject=" + EscapeURL("Indian Traffic Racer - Bike Edition Game Feedback") + "&body=" + EscapeURL("Dear Team, My Suggestion for the game is,\r\n"));
                        break;
                    case 7:
                        CallForRatingTheApp();
                        break;
                    case 8:
                        // Cases 8 to 10 need a Play Games login; without one they show a notice
                        // and start the login again.
                        if (SharedObject.HasUserAuthenticatedByGPGS) {
                            new MobileNativeMessage("Google Play Game Services", "You are already logged in!");
                        } else {
                            new MobileNativeMessage("Google Play Game Services", "You need to be logged into Google Play Game Services");
                            LoginIntoGPGS();
                        }
                        break;
                    case 9:
                        if (SharedObject.HasUserAuthenticatedByGPGS) {
                            Social.ShowAchievementsUI();
                        } else {
                            new MobileNativeMessage("Google Play Game Services", "You need to be logged into Google Play Game Services");
                            LoginIntoGPGS();
                        }
                        break;
                    case 10:
                        if (SharedObject.HasUserAuthenticatedByGPGS) {
                            PlayGamesPlatform.Instance.ShowLeaderboardUI(consts.leaderboard_the_great_indian_bike_challenge__chennai_edition);
                        } else {
                            new MobileNativeMessage("Google Play Game Services", "You need to be logged into Google Play Game Services");
                            LoginIntoGPGS();
                        }
                        break;
                    case 11:
                        Application.OpenURL("market://details?id=com.zalvelio.games.bike");
                        PlayMenuAudio(0);
                        break;
                }
                break;
            case MenuScreenStates.MODE:
                switch (ButtonIndex) {
                    case 0:
                        PlayMenuAudio(1);
                        // Once shift mode has been bought, this flips its active flag, updates the
                        // sprites and saves; otherwise it starts the purchase. The wheels and time
                        // trial screens repeat this logic.
                        if (SharedObject.GameData.IsBikeShiftingEnabled) {
                            SharedObject.GameData.IsBikeShiftingActive = !SharedObject.GameData.IsBikeShiftingActive;
                            SetBikeShiftMode();
                            SharedObject.SaveGameData();
                        } else {
                            PurchaseMode = EconomyPurchaseMode.BIKE_SHIFT_MODE;
                            BuyProduct();
                        }
                        break;
                    case 1:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(ModeMenus[1], ModeMenus[1].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        LastStatus = Status;
                        Status = MenuScreenStates.FREE_CASH;
                        break;
                    case 2:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(ModeMenus[2], ModeMenus[2].transform.localPosition.x - 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.GARAGE;
                        break;
                    case 3:
                        PlayMenuAudio(0);
                        // Play buttons store the track mode on SharedObject, destroy the banner
                        // and load the game scene.
                        SharedObject.SetTrackModeIndex(TrackManager.TrackModes.ONE_WAY);
                        AdBanner.Destroy();
                        SceneManager.LoadScene("GameScene");
                        break;
                    case 4:
                        PlayMenuAudio(0);
                        SharedObject.SetTrackModeIndex(TrackManager.TrackModes.TWO_WAY);
                        AdBanner.Destroy();
                        SceneManager.LoadScene("GameScene");
                        break;
                    case 5:
                        PlayMenuAudio(0);
                        // An unlocked time trial opens at once by calling OnAnimationComplete
                        // directly, with no slide-out.
                        if (SharedObject.GameData.IsTimeTrialModeEnabled) {
                            Status = MenuScreenStates.TIME_TRAIL;
                            OnAnimationComplete();
                        } else {
                            PurchaseMode = EconomyPurchaseMode.TIME_TRIAL;
                            BuyProduct();
                        }
                        break;
                    case 6:
                        PlayMenuAudio(0);
                        if (SharedObject.GameData.IsPoliceChaseModeEnabled) {
                            SharedObject.SetTrackModeIndex(TrackManager.TrackModes.POLICE_CHASE);
                            AdBanner.Destroy();
                            SceneManager.LoadScene("GameScene");
                        } else {
                            PurchaseMode = EconomyPurchaseMode.POLICE_CHASE;
                            BuyProduct();
                        }
                        break;
                }
                break;
            case MenuScreenStates.SETTINGS:
                switch (ButtonIndex) {
                    case 0:
                        PlayMenuAudio(1);
                        // Each settings toggle flips a flag, refreshes the labels and saves. Music
                        // and sound also update the mute on their AudioSource.
                        SharedObject.GameData.IsTiltEnabled = !SharedObject.GameData.IsTiltEnabled;
                        SetGameSettings();
                        SharedObject.SaveGameData();
                        break;
                    case 1:
                        PlayMenuAudio(1);
                        SharedObject.GameData.IsMusicOn = !SharedObject.GameData.IsMusicOn;
                        SetGameSettings();
                        SharedObject.SaveGameData();
                        AudioManagers[1].mute = !SharedObject.GameData.IsMusicOn;
                        break;
                    case 2:
                        PlayMenuAudio(1);
                        SharedObject.GameData.IsSoundOn = !SharedObject.GameData.IsSoundOn;
                        SetGameSettings();
                        SharedObject.SaveGameData();
                        AudioManagers[0].mute = !SharedObject.GameData.IsSoundOn;
                        break;
                    case 3:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(SettingsMenus[3], SettingsMenus[3].transform.localPosition.x - 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.LAUNCH;
                        break;
                }
                break;
            case MenuScreenStates.WHEELS:
                switch (ButtonIndex) {
                    case 0:
                        PlayMenuAudio(0);
                        // The wheels back button animates WheelMenus[2], and the free cash button
                        // (case 6) animates WheelMenus[1].
                        LeanTween.moveLocalX(WheelMenus[2], WheelMenus[2].transform.localPosition.x - 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.GARAGE;
                        break;
                    case 1:
                        // Cases 1 to 4 start the purchase of wheels 2 to 5 only while they are
                        // locked; an unlocked wheel does nothing here.
                        if (!SharedObject.GameData.IsWheel2Unlocked) {
                            PurchaseMode = EconomyPurchaseMode.WHEELS_2;
                            BuyProduct();
                        }
                        break;
                    case 2:
                        if (!SharedObject.GameData.IsWheel3Unlocked) {
                            PurchaseMode = EconomyPurchaseMode.WHEELS_3;
                            BuyProduct();
                        }
                        break;
                    case 3:
                        if (!SharedObject.GameData.IsWheel4Unlocked) {
                            PurchaseMode = EconomyPurchaseMode.WHEELS_4;
                            BuyProduct();
                        }
                        break;
                    case 4:
                        if (!SharedObject.GameData.IsWheel5Unlocked) {
                            PurchaseMode = EconomyPurchaseMode.WHEELS_5;
                            BuyProduct();
                        }
                        break;
                    case 5:
                        PlayMenuAudio(1);
                        if (SharedObject.GameData.IsBikeShiftingEnabled) {
                            SharedObject.GameData.IsBikeShiftingActive = !SharedObject.GameData.IsBikeShiftingActive;
                            SetBikeShiftMode();
                            SharedObject.SaveGameData();
                        } else {
                            PurchaseMode = EconomyPurchaseMode.BIKE_SHIFT_MODE;
                            BuyProduct();
                        }
                        break;
                    case 6:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(WheelMenus[1], WheelMenus[1].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        LastStatus = Status;
                        Status = MenuScreenStates.FREE_CASH;
                        break;
                }
                break;
            case MenuScreenStates.TIME_TRAIL:
                switch (ButtonIndex) {
                    case 0:
                        PlayMenuAudio(1);
                        if (SharedObject.GameData.IsBikeShiftingEnabled) {
                            SharedObject.GameData.IsBikeShiftingActive = !SharedObject.GameData.IsBikeShiftingActive;
                            SetBikeShiftMode();
                            SharedObject.SaveGameData();
                        } else {
                            PurchaseMode = EconomyPurchaseMode.BIKE_SHIFT_MODE;
                            BuyProduct();
                        }
                        break;
                    case 1:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(TimeTrialMenus[1], TimeTrialMenus[1].transform.localPosition.x + 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        LastStatus = Status;
                        Status = MenuScreenStates.FREE_CASH;
                        break;
                    case 2:
                        PlayMenuAudio(0);
                        LeanTween.moveLocalX(TimeTrialMenus[2], TimeTrialMenus[2].transform.localPosition.x - 400, 0.25f).setEase(LeanTweenType.linear).setOnComplete(OnAnimationComplete);
                        Status = MenuScreenStates.GARAGE;
                        break;
                    case 3:
                        PlayMenuAudio(0);
                        // Cases 3 to 6 map to the four tracks TIME_TRIAL_1 to TIME_TRIAL_4.
                        SharedObject.SetTrackModeIndex(TrackManager.TrackModes.TIME_TRIAL_1);
                        AdBanner.Destroy();
                        SceneManager.LoadScene("GameScene");
                        break;
                    case 4:
                        PlayMenuAudio(0);
                        SharedObject.SetTrackModeIndex(TrackManager.TrackModes.TIME_TRIAL_2);
                        AdBanner.Destroy();
                        SceneManager.LoadScene("GameScene");
                        break;
                    case 5:
                        PlayMenuAudio(0);
                        SharedObject.SetTrackModeIndex(TrackManager.TrackModes.TIME_TRIAL_3);
                        AdBanner.Destroy();
                        SceneManager.LoadScene("GameScene");
                        break;
                    case 6:
                        PlayMenuAudio(0);
                        SharedObject.SetTrackModeIndex(TrackManager.TrackModes.TIME_TRIAL_4);
                        AdBanner.Destroy();
                        SceneManager.LoadScene("GameScene");
                        break;
                }
                break;
        }
    }

    private string EscapeURL(string url) {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Gives every shift mode button the on or off sprite according to IsBikeShiftingActive.
    /// </summary>
    private void SetBikeShiftMode() {
        foreach (Image ShiftModeButtonImage in BikeShiftModeButtonImages) {
            ShiftModeButtonImage.overrideSprite = (SharedObject.GameData.IsBikeShiftingActive ? BikeShiftModeOn : BikeShiftModeOff);
        }
    }

    /// <summary>
    /// Sets the label text and button sprite for steering, music and sound from the three saved
    /// flags.
    /// </summary>
    private void SetGameSettings() {
        if (SharedObject.GameData.IsTiltEnabled) {
            SteeringTypeText.text = "STEERING - TILT";
            SteeringButton.GetComponent<Image>().overrideSprite = SteeringTilt;
        } else {
            SteeringTypeText.text = "STEERING - CTRL";
            SteeringButton.GetComponent<Image>().overrideSprite = SteeringControl;
        }

        if (SharedObject.GameData.IsMusicOn) {
            MusicText.text = "MUSIC - ON";
            MusicButton.GetComponent<Image>().overrideSprite = MusicOn;
        } else {
            MusicText.text = "MUSIC - OFF";
            MusicButton.GetComponent<Image>().overrideSprite = MusicOff;
        }

        if (SharedObject.GameData.IsSoundOn) {
            SoundText.text = "SOUND - ON";
            SoundButton.GetComponent<Image>().overrideSprite = SoundOn;
        } else {
            SoundText.text = "SOUND - OFF";
            SoundButton.GetComponent<Image>().overrideSprite = SoundOff;
        }
    }

    /// <summary>
    /// Shows only the selected bike, tints the banner, fills the stat labels and sets the lock
    /// icon. BikeModelIndex is reset to 0 and set to the shown index only if that bike is unlocked,
    /// so index 3 with IsBike4Unlocked false gives 0. Nothing is saved here.
    /// </summary>
    private void SetBikeValues() {
        foreach (GameObject Bike in BikeObjects) {
            Bike.SetActive(false);
        }
        BikeDetailBanner.color = BikeColors[CurrentBikeIndex];
        SharedObject.GameData.BikeModelIndex = 0;
        switch (CurrentBikeIndex) {
            case 0:
                BikeEngineCCText.text = "" + 150;
                BikeTopSpeedText.text = "" + 90 + " KMPH";
                BikeHandlingText.text = "" + 1000;
                BikeLockIcon.gameObject.SetActive(false);
                break;
            case 1:
                BikeEngineCCText.text = "" + 180;
                BikeTopSpeedText.text = "" + 110 + " KMPH";
                BikeHandlingText.text = "" + 2000;
                BikeLockIcon.gameObject.SetActive(!SharedObject.GameData.IsBike2Unlocked);
                if (SharedObject.GameData.IsBike2Unlocked) {
                    SharedObject.GameData.BikeModelIndex = 1;
                }
                break;
            case 2:
                BikeEngineCCText.text = "" + 200;
                BikeTopSpeedText.text = "" + 125 + " KMPH";
                BikeHandlingText.text = "" + 3000;
                BikeLockIcon.gameObject.SetActive(!SharedObject.GameData.IsBike3Unlocked);
                if (SharedObject.GameData.IsBike3Unlocked) {
                    SharedObject.GameData.BikeModelIndex = 2;
                }
                break;
            case 3:
                BikeEngineCCText.text = "" + 325;
                BikeTopSpeedText.text = "" + 140 + " KMPH";
                BikeHandlingText.text = "" + 5000;
                BikeLockIcon.gameObject.SetActive(!SharedObject.GameData.IsBike4Unlocked);
                if (SharedObject.GameData.IsBike4Unlocked) {
                    SharedObject.GameData.BikeModelIndex = 3;
                }
                break;
            case 4:
                BikeEngineCCText.text = "" + 650;
                BikeTopSpeedText.text = "" + 160 + " KMPH";
                BikeHandlingText.text = "" + 6000;
                BikeLockIcon.gameObject.SetActive(!SharedObject.GameData.IsBike5Unlocked);
                if (SharedObject.GameData.IsBike5Unlocked) {
                    SharedObject.GameData.BikeModelIndex = 4;
                }
                break;
        }
        BikeObjects[CurrentBikeIndex].SetActive(true);
    }

    /// <summary>
    /// Garage unlock button: starts the purchase for the shown bike while it is locked. Index 0 has
    /// no purchase mode, so it does nothing.
    /// </summary>
    public void BikeUnlockButtonClicked() {
        switch (CurrentBikeIndex) {
            case 0:

                break;
            case 1:
                if (!SharedObject.GameData.IsBike2Unlocked) {
                    PurchaseMode = EconomyPurchaseMode.BIKE_2;
                    BuyProduct();
                }
                break;
            case 2:
                if (!SharedObject.GameData.IsBike3Unlocked) {
                    PurchaseMode = EconomyPurchaseMode.BIKE_3;
                    BuyProduct();
                }
                break;
            case 3:
                if (!SharedObject.GameData.IsBike4Unlocked) {
                    PurchaseMode = EconomyPurchaseMode.BIKE_4;
                    BuyProduct();
                }
                break;
            case 4:
                if (!SharedObject.GameData.IsBike5Unlocked) {
                    PurchaseMode = EconomyPurchaseMode.BIKE_5;
                    BuyProduct();
                }
                break;
        }
    }

    private void UpdateHighscoresAndCash() {
        SetCashTexts();
        SetHighscoreTexts();
    }

    /// <summary>
    /// Labels 0 and 1 show Score1 and Score2, and label 2 shows the best of Score3 to Score6.
    /// Labels 3 to 6 show those four individually and label 7 shows Score7. Example: time trial
    /// scores of 40, 75, 10 and 0 put 75 in label 2.
    /// </summary>
    private void SetHighscoreTexts() {
        int[] TimeTrialScores = new int[4];
        TimeTrialScores[0] = SharedObject.GameData.Score3;
        TimeTrialScores[1] = SharedObject.GameData.Score4;
        TimeTrialScores[2] = SharedObject.GameData.Score5;
        TimeTrialScores[3] = SharedObject.GameData.Score6;

        HighScoreTexts[0].text = "" + SharedObject.GameData.Score1;
        HighScoreTexts[1].text = "" + SharedObject.GameData.Score2;
        HighScoreTexts[2].text = "" + Mathf.Max(TimeTrialScores);
        HighScoreTexts[3].text = "" + SharedObject.GameData.Score3;
        HighScoreTexts[4].text = "" + SharedObject.GameData.Score4;
        HighScoreTexts[5].text = "" + SharedObject.GameData.Score5;
        HighScoreTexts[6].text = "" + SharedObject.GameData.Score6;
        HighScoreTexts[7].text = "" + SharedObject.GameData.Score7;
    }

    private void SetCashTexts() {
        foreach (Text CashText in CashTexts) {
            CashText.text = "" + SharedObject.GameData.TotalCash;
        }
    }

    /// <summary>
    /// Plays the clip at Index only while sound is on. It uses source 0, which the sound setting
    /// also mutes.
    /// </summary>
    private void PlayMenuAudio(int Index) {
        if (SharedObject.GameData.IsSoundOn) {
            AudioManagers[0].clip = MenuSounds[Index];
            AudioManagers[0].Play();
        }
    }

    /// <summary>
    /// Looks up the price for PurchaseMode and shows a shortage notice when cash is below it;
    /// otherwise it opens the confirm dialog. Each price must equal the deduction in
    /// OnPurchaseDialogComplete. Example: cash 120 for WHEELS_4 at 175 gives the notice; with 200
    /// the dialog opens and YES leaves 25.
    /// </summary>
    private void BuyProduct() {
        switch (PurchaseMode) {
            case EconomyPurchaseMode.BIKE_2:
                if (SharedObject.GameData.TotalCash < 50) {
                    NotEnoughCashToPurchase("Handa Karizma", 50);
                } else {
                    // Bike cases set BikeModelIndex as soon as the dialog opens, before the player
                    // answers.
                    BuyProduct("Handa Karizma", 50);
                    SharedObject.GameData.BikeModelIndex = 1;
                }
                break;
            case EconomyPurchaseMode.BIKE_3:
                if (SharedObject.GameData.TotalCash < 100) {
                    NotEnoughCashToPurchase("KRTM RC200", 100);
                } else {
                    BuyProduct("KRTM RC200", 100);
                    SharedObject.GameData.BikeModelIndex = 2;
                }
                break;
            case EconomyPurchaseMode.BIKE_4:
                if (SharedObject.GameData.TotalCash < 200) {
                    NotEnoughCashToPurchase("Yamaka R3", 200);
                } else {
                    BuyProduct("Yamaka R3", 200);
                    SharedObject.GameData.BikeModelIndex = 3;
                }
                break;
            case EconomyPurchaseMode.BIKE_5:
                if (SharedObject.GameData.TotalCash < 500) {
                    NotEnoughCashToPurchase("Ninjua 650", 500);
                } else {
                    BuyProduct("Ninjua 650", 500);
                    SharedObject.GameData.BikeModelIndex = 4;
                }
                break;
            case EconomyPurchaseMode.BIKE_SHIFT_MODE:
                 if (SharedObject.GameData.TotalCash < 100) {
                    NotEnoughCashToPurchase("Bike Shift Control", 100);
                } else {
                    BuyProduct("Bike Shift Control", 100);
                }
                break;
            case EconomyPurchaseMode.POLICE_CHASE:
                if (SharedObject.GameData.TotalCash < 500) {
                    NotEnoughCashToPurchase("Police Chase Level", 500);
                } else {
                    BuyProduct("Police Chase Level", 500);
                }
                break;
            case EconomyPurchaseMode.TIME_TRIAL:
                if (SharedObject.GameData.TotalCash < 100) {
                    NotEnoughCashToPurchase("Time Trial Level", 100);
                } else {
                    BuyProduct("Time Trial Level", 100);
                }
                break;
            case EconomyPurchaseMode.WHEELS_2:
                if (SharedObject.GameData.TotalCash < 50) {
                    NotEnoughCashToPurchase("13 Inch Wheels", 50);
                } else {
                    BuyProduct("13 Inch Wheels", 50);
                }
                break;
            case EconomyPurchaseMode.WHEELS_3:
                if (SharedObject.GameData.TotalCash < 100) {
                    NotEnoughCashToPurchase("14 Inch Wheels", 100);
                } else {
                    BuyProduct("14 Inch Wheels", 100);
                }
                break;
            case EconomyPurchaseMode.WHEELS_4:
                if (SharedObject.GameData.TotalCash < 175) {
                    NotEnoughCashToPurchase("15 Inch Wheels", 175);
                } else {
                    BuyProduct("15 Inch Wheels", 175);
                }
                break;
            case EconomyPurchaseMode.WHEELS_5:
                if (SharedObject.GameData.TotalCash < 250) {
                    NotEnoughCashToPurchase("16 Inch Wheels", 250);
                } else {
                    BuyProduct("16 Inch Wheels", 250);
                }
                break;
        }
    }

    private void NotEnoughCashToPurchase(string ProductName, int ProductPrice) {
        new MobileNativeMessage("Not Enough Cash", "You require minimum $" + ProductPrice + " to purchase '" + ProductName + "'.");
    }

    /// <summary>
    /// Cash is not touched here; OnPurchaseDialogComplete deducts it only on YES.
    /// </summary>
    private void BuyProduct(string ProductName, int ProductPrice) {
        MobileNativeDialog PurchaseDialog = new MobileNativeDialog("Confirm Your Purchase", "Are you sure want to buy '" + ProductName + "' with the price of " + ProductPrice + "?");
        PurchaseDialog.OnComplete += OnPurchaseDialogComplete;

    }

    /// <summary>
    /// On YES, subtracts the price, sets the unlock flag, saves and refreshes the matching icons,
    /// then refreshes the cash and score labels. NO changes nothing.
    /// </summary>
    private void OnPurchaseDialogComplete(MNDialogResult Result) {
        switch (Result) {
            case MNDialogResult.YES:
                switch (PurchaseMode) {
                    case EconomyPurchaseMode.BIKE_2:
                        SharedObject.GameData.TotalCash -= 50;
                        SharedObject.GameData.IsBike2Unlocked = true;
                        SharedObject.SaveGameData();
                        BikeLockIcon.gameObject.SetActive(false);
                        // SetBikeValues runs again now that the flag is set, so BikeModelIndex
                        // becomes the bike just bought.
                        SetBikeValues();
                        break;
                    case EconomyPurchaseMode.BIKE_3:
                        SharedObject.GameData.TotalCash -= 100;
                        SharedObject.GameData.IsBike3Unlocked = true;
                        SharedObject.SaveGameData();
                        BikeLockIcon.gameObject.SetActive(false);
                        SetBikeValues();
                        break;
                    case EconomyPurchaseMode.BIKE_4:
                        SharedObject.GameData.TotalCash -= 200;
                        SharedObject.GameData.IsBike4Unlocked = true;
                        SharedObject.SaveGameData();
                        BikeLockIcon.gameObject.SetActive(false);
                        SetBikeValues();
                        break;
                    case EconomyPurchaseMode.BIKE_5:
                        SharedObject.GameData.TotalCash -= 500;
                        SharedObject.GameData.IsBike5Unlocked = true;
                        SharedObject.SaveGameData();
                        BikeLockIcon.gameObject.SetActive(false);
                        SetBikeValues();
                        break;
                    case EconomyPurchaseMode.BIKE_SHIFT_MODE:
                        SharedObject.GameData.TotalCash -= 100;
                        SharedObject.GameData.IsBikeShiftingEnabled = true;
                        SharedObject.SaveGameData();
                        SetBikeShiftLockIcons();
                        break;
                    case EconomyPurchaseMode.POLICE_CHASE:
                        SharedObject.GameData.TotalCash -= 500;
                        SharedObject.GameData.IsPoliceChaseModeEnabled = true;
                        SharedObject.SaveGameData();
                        SetModeLockIcons();
                        break;
                    case EconomyPurchaseMode.TIME_TRIAL:
                        SharedObject.GameData.TotalCash -= 100;
                        SharedObject.GameData.IsTimeTrialModeEnabled = true;
                        SharedObject.SaveGameData();
                        SetModeLockIcons();
                        // Buying time trial opens its screen straight away, without a slide-out.
                        Status = MenuScreenStates.TIME_TRAIL;
                        OnAnimationComplete();
                        break;
                    case EconomyPurchaseMode.WHEELS_2:
                        SharedObject.GameData.TotalCash -= 50;
                        SharedObject.GameData.IsWheel2Unlocked = true;
                        SharedObject.SaveGameData();
                        WheelsLockIcons[0].gameObject.SetActive(false);
                        break;
                    case EconomyPurchaseMode.WHEELS_3:
                        SharedObject.GameData.TotalCash -= 100;
                        SharedObject.GameData.IsWheel3Unlocked = true;
                        SharedObject.SaveGameData();
                        WheelsLockIcons[1].gameObject.SetActive(false);
                        break;
                    case EconomyPurchaseMode.WHEELS_4:
                        SharedObject.GameData.TotalCash -= 175;
                        SharedObject.GameData.IsWheel4Unlocked = true;
                        SharedObject.SaveGameData();
                        WheelsLockIcons[2].gameObject.SetActive(false);
                        break;
                    case EconomyPurchaseMode.WHEELS_5:
                        SharedObject.GameData.TotalCash -= 250;
                        SharedObject.GameData.IsWheel5Unlocked = true;
                        SharedObject.SaveGameData();
                        WheelsLockIcons[3].gameObject.SetActive(false);
                        break;
                }
                UpdateHighscoresAndCash();
                break;
            case MNDialogResult.NO:
                break;
        }
    }

    /// <summary>
    /// Starts the shift mode purchase without checking IsBikeShiftingEnabled; the toggle buttons in
    /// ButtonClicked do make that check.
    /// </summary>
    public void EnableBikeShiftMode() {
        PurchaseMode = EconomyPurchaseMode.BIKE_SHIFT_MODE;
        BuyProduct();
    }

    /// <summary>
    /// Every shift mode lock icon stays visible until shift mode is bought.
    /// </summary>
    private void SetBikeShiftLockIcons() {
        foreach (Transform BikeShiftControlLockIcon in BikeShiftControlLockIcons) {
            BikeShiftControlLockIcon.gameObject.SetActive(!SharedObject.GameData.IsBikeShiftingEnabled);
        }
    }

    /// <summary>
    /// Each mode's lock icon is visible while that mode is not yet bought.
    /// </summary>
    private void SetModeLockIcons() {
        TimeTrialModeLockIcon.gameObject.SetActive(!SharedObject.GameData.IsTimeTrialModeEnabled);
        PoliceChaseModeLockIcon.gameObject.SetActive(!SharedObject.GameData.IsPoliceChaseModeEnabled);
    }

    /// <summary>
    /// Icons 0 to 3 follow the unlock flags for wheels 2 to 5.
    /// </summary>
    private void SetWheelsLockIcons() {
        WheelsLockIcons[0].gameObject.SetActive(!SharedObject.GameData.IsWheel2Unlocked);
        WheelsLockIcons[1].gameObject.SetActive(!SharedObject.GameData.IsWheel3Unlocked);
        WheelsLockIcons[2].gameObject.SetActive(!SharedObject.GameData.IsWheel4Unlocked);
        WheelsLockIcons[3].gameObject.SetActive(!SharedObject.GameData.IsWheel5Unlocked);
    }

    /// <summary>
    /// The popup wording depends on whether the rating bonus has already been paid.
    /// OnRatePopupClose records the answer.
    /// </summary>
    private void CallForRatingTheApp() {
        MobileNativeRateUs RateUsPopup;
        if (SharedObject.GameData.HasRatingDone) {
            RateUsPopup = new MobileNativeRateUs("Like this game?", "Please rate us to support the future updates of the game!");
        } else {
            RateUsPopup = new MobileNativeRateUs("Like this game?", "Please rate us to earn game money 100$ and support the future updates of the game!");
        }
        RateUsPopup.OnComplete += OnRatePopupClose;
        RateUsPopup.SetAndroidAppUrl("market://details?id=com.zalvelio.games.bike");
        RateUsPopup.Start();
    }

    /// <summary>
    /// Records when the prompt was shown and an answer code: 0 by default, 1 for rated, 2 for
    /// declined, 3 for remind. The 100 bonus is paid only on the first RATED answer, and the data
    /// is saved in every case.
    /// </summary>
    private void OnRatePopupClose(MNDialogResult Result) {
        SharedObject.GameData.UserResponseForRateNow = 0;
        SharedObject.GameData.LastRateNowShown = System.DateTime.Now;
        switch (Result) {
            case MNDialogResult.RATED:
                SharedObject.GameData.UserResponseForRateNow = 1;
                if (!SharedObject.GameData.HasRatingDone) {
                    SharedObject.GameData.HasRatingDone = true;
                    AddCash(100);
                }
                break;
            case MNDialogResult.DECLINED:
                SharedObject.GameData.UserResponseForRateNow = 2;
                break;
            case MNDialogResult.REMIND:
                SharedObject.GameData.UserResponseForRateNow = 3;
                break;
        }
        SharedObject.SaveGameData();
    }

    /// <summary>
    /// Hides the labels of claimed offers and recounts the remaining offers as 5 minus each of the
    /// four one-time claims, then saves and updates the count labels. The ad offer is never
    /// subtracted, so the count stays between 1 and 5; having rated and liked gives 3.
    /// </summary>
    private void SetFreeCashTexts() {
        FacebookTexts[1].gameObject.SetActive(!SharedObject.GameData.HasFacebookLiked);
        TwitterTexts[1].gameObject.SetActive(!SharedObject.GameData.HasTwitterTweeted);
        GooglePlusTexts[1].gameObject.SetActive(!SharedObject.GameData.HasGooglePlused);
        RatingTexts[1].gameObject.SetActive(!SharedObject.GameData.HasRatingDone);

        SharedObject.GameData.TotalFreeCashAvailability = 5;

        if (SharedObject.GameData.HasRatingDone) {
            SharedObject.GameData.TotalFreeCashAvailability -= 1;
        }
        if (SharedObject.GameData.HasFacebookLiked) {
            SharedObject.GameData.TotalFreeCashAvailability -= 1;
        }
        if (SharedObject.GameData.HasTwitterTweeted) {
            SharedObject.GameData.TotalFreeCashAvailability -= 1;
        }
        if (SharedObject.GameData.HasGooglePlused) {
            SharedObject.GameData.TotalFreeCashAvailability -= 1;
        }

        SharedObject.SaveGameData();
        SetFreecashCount();
    }

    private void SetFreecashCount() {
        foreach (Text FreecashText in FreeCashTexts) {
            FreecashText.text = "" + SharedObject.GameData.TotalFreeCashAvailability;
        }
    }

    /// <summary>
    /// Adds the reward, saves, and refreshes both the offer count and every cash label.
    /// </summary>
    private void AddCash(int Cash) {
        SharedObject.GameData.TotalCash += Cash;
        SharedObject.SaveGameData();
        SetFreeCashTexts();
        SetCashTexts();
    }
}
