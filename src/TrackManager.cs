/*
 * Runs one race scene: a countdown starts play, the bike's forward distance drives scoring,
 * endless track segments and traffic, and a crash or the end of a time trial leads to coin
 * counting, saving, and a choice between restarting and returning to the menu. Start gathers
 * shared game data and button positions, then StartGame resets state, tracks and bike and launches
 * the countdown. Every tween reports to OnAnimationComplete, which decides what to do next from
 * AnimationStatus. While TrackStatus is PLAYING, Update turns the bike's z position into 10-unit
 * and 120-unit counters: each new 120-unit step replaces the segment behind the bike, and each
 * spawn mark the bike passes adds a vehicle to RunningVehicles, which a coroutine trims as
 * vehicles fall behind. PlayerCollided ends the run through GameOver, which destroys the bike, and
 * CountCoin, which saves best scores and brings back the Home and Play buttons, either directly or
 * after an interstitial ad closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Vatio.Filters;
using zalvelio.autoracer;


public class TrackManager : MonoBehaviour
{
	public enum AnimationStates
	{
		NO_ANIM, START_3, START_2, START_1, START_GO, PAUSE, GAME_OVER, GAME_START_AGAIN, BACK_TO_HOME,
	}

	public enum TrackStates
	{
		START, PAUSE, PLAYING, GAME_OVER
	}

	public enum TrackModes
	{
		ONE_WAY, TWO_WAY, TIME_TRIAL_1, TIME_TRIAL_2, TIME_TRIAL_3, TIME_TRIAL_4, POLICE_CHASE
	}

	/// <summary>
	/// Indexed by GameData.BikeModelIndex in InitBike, so that index must be within this array.
	/// </summary>
	public GameObject[] BikePrefabs;
	/// <summary>
	/// Starting z of the bike; Update subtracts it so both distance counters begin at zero.
	/// </summary>
	public float PlayerBufferDistance;

	/// <summary>
	/// These three arrays are indexed with the same TrackIndex, which is drawn from
	/// NormalTrackPrefabs.Length, so the curve and terrain arrays need at least as many entries.
	/// </summary>
	public Transform[] NormalTrackPrefabs;
	public Transform[] CurveTrackPrefabs;
	public Transform[] TerrainTrackPrefabs;

	/// <summary>
	/// The two live segments; SpawnTrack leapfrogs them, replacing whichever one the bike has just
	/// left.
	/// </summary>
	private Transform TrackOne;
	private Transform TrackTwo;
	private TrackManager.TrackModes TrackMode;

	private TrackManager.TrackStates TrackStatus;
	private AnimationStates AnimationStatus;

	private Transform PlayerBike;
	/// <summary>
	/// Number of 10-unit steps the bike has covered; shown as DistanceText and compared with
	/// TargetDistance in time trials.
	/// </summary>
	[HideInInspector]
	public int PlayerDistanceIn10s;
	/// <summary>
	/// Number of 120-unit segments passed; drives segment replacement, the six-segment curve cycle
	/// and traffic hiding near curves.
	/// </summary>
	[HideInInspector]
	public int PlayerDistanceIn120s;

	/// <summary>
	/// Prefab index shared by a whole stretch of segments until the next terrain segment picks a
	/// new one.
	/// </summary>
	private int TrackIndex;
	/// <summary>
	/// Count of lateral shifts; each one moves later segments and traffic 15 units along x.
	/// </summary>
	private int TrackXIndex;

	public Text DistanceText;
	public Text SpeedText;

	private BikeControl BikeControl;

	/// <summary>
	/// Index 0 is the background music and index 1 the horn, which is how SetMusicAndSound,
	/// PauseGame and HornPressed address them.
	/// </summary>
	private AudioSource[] AudioManagers;

	public TrafficVehicle[] TrafficVehicles;
	public TrafficVehicle[] TrafficLongVehicles;

	/// <summary>
	/// Lane x offsets relative to the current track shift; a positive value marks a vehicle as
	/// being on the right side.
	/// </summary>
	public float[] VehicleSpawnXCoordinates;
	public float[] VehicleLongSpawnXCoordinates;

	/// <summary>
	/// Every spawned vehicle, active or not, so pausing, close calls and recycling all reach it.
	/// </summary>
	private List<TrafficVehicle> RunningVehicles;
	/// <summary>
	/// Update lowers both by one per new segment while they stay above 20 and 50, so traffic gets
	/// denser as the run goes on.
	/// </summary>
	public float SpawnIntervalMinDistance;
	public float SpawnIntervalMaxDistance;

	/// <summary>
	/// The bike z at which the next periodic vehicle is spawned; StartGame sets it to 120.
	/// </summary>
	private float SpawnDeltaDistance;

	public TrafficVehicle Barricade;

	private LowPassFilter<Vector3> LowPassFilter;
	/// <summary>
	/// Smoothing factor for accelerometer steering; a smaller value gives steadier but
	/// slower-reacting tilt input.
	/// </summary>
	private float LPFSmoothAlpha = 0.05f;

	private Vector3 AccelInput;

	public Transform PedalsAGroup;
	public Transform PedalsBGroup;

	private SharedObject SharedObject;

	public Text ScoreValueText;
	public Text CloseCallValueText;

	private int PlayerScore;
	private int CloseCalls;

	/// <summary>
	/// Set by InstantiateATrack for the segment it just created and read by SpawnATrafficVehicle to
	/// hide traffic near curves.
	/// </summary>
	private bool IsMyNextTrackCurved;
	private bool IsMyCurrentTrackCurved;


	public Transform TimeCounterPanel;
	public Text TimeCounterText;

	/// <summary>
	/// Time-trial clock: seconds left, the target in 10-unit steps, whether the clock runs, and the
	/// fraction of a second carried between fixed steps.
	/// </summary>
	private int TimeLeftInSecs;
	private int TargetDistance;
	private bool IsTimerCounterRunning;
	private float LastDeltaTime;
	BikeCamera BikeCamera;

	public Image PlayPauseImage;
	public Sprite PlayIcon;
	public Sprite PauseIcon;

	public Text StartText;
	public Text PauseText;
	public Text GameOverText;
	public Text CongratsText;
	/// <summary>
	/// Points to GameOverText or CongratsText, whichever title PlayerCollided should animate.
	/// </summary>
	private Text GameOverTitleText;

	public Text TotalCoinsText;
	public Text YourScoreText;
	public Text HighScoreText;
	public Text CoinsText;

	public Transform GameOverPad;
	public Transform HomeButton;
	public Transform PlayButton;

	/// <summary>
	/// Resting button positions; the slide-in and slide-out tweens offset them by 400 units.
	/// </summary>
	private Vector3 HomeButtonInitialPosition;
	private Vector3 PlayButtonInitialPosition;

	private int FinalCoinsCount;

	public Transform ShiftButton;

	private GoogleMobileAds.Api.BannerView AdBanner;
	private GoogleMobileAds.Api.InterstitialAd AdView;

	private void Awake()
	{
	}
	// Use this for initialization
	void Start()
	{
		AdBanner = new GoogleMobileAds.Api.BannerView("YOUR_BANNER_AD_UNIT_ID", GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Top);
		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
		// Load the banner with the request.
		AdBanner.LoadAd(request);


		// The shared game data lives on a tagged object outside this component; without it Start
		// fails here.
		SharedObject = GameObject.FindGameObjectWithTag("SharedObject").GetComponent<SharedObject>();

		// Order matters: index 0 is muted by the music setting and index 1 by the sound setting.
		AudioManagers = GetComponents<AudioSource>();

		RunningVehicles = new List<TrafficVehicle>();

		LowPassFilter = new LowPassFilter<Vector3>(LPFSmoothAlpha, Vector3.zero);

		// Captured before StartGame hides the buttons, so later tweens always return them to these
		// spots.
		HomeButtonInitialPosition = new Vector3 (HomeButton.transform.localPosition.x, HomeButton.transform.localPosition.y, HomeButton.transform.localPosition.z);
		PlayButtonInitialPosition = new Vector3 (PlayButton.transform.localPosition.x, PlayButton.transform.localPosition.y, PlayButton.transform.localPosition.z);

		this.TrackMode = SharedObject.GetTrackModeIndex ();

		ShiftButton.gameObject.SetActive (this.SharedObject.GameData.IsBikeShiftingEnabled && this.SharedObject.GameData.IsBikeShiftingActive);

		// StartGame needs SharedObject, RunningVehicles and the filter set up above.
		StartGame();
		RequestInterstitials();
	}

	/// <summary>
	/// The closed handler reloads the ad for the next game over and shows the end-of-run buttons.
	/// </summary>
	void RequestInterstitials()
	{
		AdView = new GoogleMobileAds.Api.InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
		AdView.LoadAd(request);
		AdView.OnAdClosed += HandleAdClosed;
	}

	/// <summary>
	/// Reached when the interstitial shown by CountCoin closes, so the buttons appear only after
	/// the ad is gone.
	/// </summary>
	public void HandleAdClosed(object Sender, System.EventArgs Args)
	{
		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
		AdView.LoadAd(request);
		BringHomePlayButtons ();
	}

	// The interstitial is a native object like the banner, so it goes when this scene does.
	void OnDestroy()
	{
		// Unsubscribing first stops a later ad event from calling into this destroyed scene
		// object.
		if (AdView != null)
		{
			AdView.OnAdClosed -= HandleAdClosed;
			AdView.Destroy ();
		}
	}

	/// <summary>
	/// Creates the chosen bike model and makes the main camera follow it; StartGame calls this
	/// after the old bike was destroyed in GameOver.
	/// </summary>
	private void InitBike()
	{
		PlayerBike = (Instantiate (BikePrefabs [this.SharedObject.GameData.BikeModelIndex])).transform;

		// Keeps the prefab's height but forces x = 0 and z = PlayerBufferDistance, so distance
		// counting starts at zero.
		PlayerBike.transform.position = new Vector3(0.0f, PlayerBike.transform.position.y, PlayerBufferDistance);

		BikeControl = PlayerBike.GetComponent<BikeControl>();

		
		BikeCamera = Camera.main.GetComponent<BikeCamera>();
		BikeCamera.StartFollowing(PlayerBike, BikeControl.BikeRacer);
	}

	/// <summary>
	/// Checking TrackStatus first matters: after GameOver the bike is destroyed, and the
	/// short-circuit keeps BikeControl from being touched.
	/// </summary>
	void Update()
	{
		if (TrackStatus == TrackManager.TrackStates.PLAYING && !BikeControl.HasBikeCrashed) 
		{ 
			// Adds at most one step per frame. For example, at 1000 units past the buffer the
			// counter reaches 100 and the text shows "1.00".
			if (Mathf.FloorToInt ((PlayerBike.position.z - PlayerBufferDistance) * 0.1f) > PlayerDistanceIn10s) 
			{
				PlayerDistanceIn10s++;
				this.DistanceText.text = (this.PlayerDistanceIn10s * 0.01f).ToString ("F2");
				AddScore (1);
			}
			this.SpeedText.text = Mathf.FloorToInt (BikeControl.Settings.CurrentSpeed).ToString ();

			// 0.00833 is roughly 1/120, so this steps just past each 120 units (121 × 0.00833 ≈
			// 1.008, which floors to 1).
			if (Mathf.FloorToInt ((PlayerBike.position.z - PlayerBufferDistance) * (0.00833f)) > PlayerDistanceIn120s) 
			{
				PlayerDistanceIn120s++;
				SpawnTrack ();

				if (SpawnIntervalMinDistance > 20) {
					SpawnIntervalMinDistance--;
				}
				if (SpawnIntervalMaxDistance > 50) {
					SpawnIntervalMaxDistance--;
				}
			}

			// Spawns a vehicle 120 units ahead, then sets the next mark a random 20–50 or more
			// units further on, depending on the current interval limits.
			if (PlayerBike.position.z > SpawnDeltaDistance) {
				SpawnATrafficVehicle (120);
				SpawnDeltaDistance = PlayerBike.position.z + UnityEngine.Random.Range (SpawnIntervalMinDistance, SpawnIntervalMaxDistance);
			}

			if (SharedObject.GameData.IsTiltEnabled) {
				LowPassFilter.Append (AccelerometerWithOffset.GetOffsetAccelerometerData ());
				AccelInput = LowPassFilter.Get ();
				// The steering gain grows with speed and is clamped to 3–10. At speed 100 it is 5;
				// at speed 20 it becomes 3; at speed 300 it becomes 10.
				BikeControl.SteerTheBike (AccelInput.x * Mathf.Clamp (0.05f * BikeControl.Settings.CurrentSpeed, 3.0f, 10.0f));
			}

			// A close call is counted when the z gap is under the summed lengths and the x gap is
			// under the summed widths.
			foreach(TrafficVehicle theVehicle in RunningVehicles)
			{
				
				// The flag makes each vehicle score at most one close call.
				if (theVehicle.IsCloseCallAlreadyForPlayer)
					continue;

				if (Mathf.Abs (theVehicle.transform.position.z - PlayerBike.position.z) < (theVehicle.LengthInWorldSize + BikeControl.LengthInWorldSize)) 
				{
					if (Mathf.Abs (theVehicle.transform.position.x - PlayerBike.position.x) < (theVehicle.WidthInWorldSize + BikeControl.WidthInWorldSize)) 
					{
						theVehicle.IsCloseCallAlreadyForPlayer = true;
						PlayerCloseCall ();
					}

				}
			}

		}
	}

	/// <summary>
	/// Time.timeScale = 0 stops fixed steps, so the clock cannot tick while the game is paused.
	/// </summary>
	void FixedUpdate()
	{
		// 10 meters is considered as 1.0f
		if (TrackStatus == TrackManager.TrackStates.PLAYING && !BikeControl.HasBikeCrashed) 
		{
			PlayerBike.position = new Vector3(PlayerBike.position.x, PlayerBike.position.y, PlayerBike.position.z);

			if (IsTimerCounterRunning) {
				LastDeltaTime += Time.deltaTime;
				// Whole seconds are ticked and the remainder is kept, so the clock does not drift
				// across fixed steps.
				if (LastDeltaTime >= 1.0f) {
					UpdateTimeCounter ();
					LastDeltaTime -= 1.0f;
				}
			}
		}
	}

	/// <summary>
	/// Runs once per game second during a time trial. It ends the run when time goes below zero or
	/// when the distance target is met; otherwise it redraws the mm:ss text.
	/// </summary>
	void UpdateTimeCounter()
	{
		TimeLeftInSecs--;

		// The run ends one tick after "00:00" is shown, because the clock must drop to −1 first.
		if (TimeLeftInSecs < 0) 
		{
			GameOverTitleText = GameOverText;
			IsTimerCounterRunning = false;
			BikeControl.HasBikeCrashed = true;
			BikeControl.Pause ();
			PlayerCollided ();
		} 
		else if (PlayerDistanceIn10s >= TargetDistance) 
		{
			// The target is only checked on these one-second ticks, so reaching it can be noticed
			// up to a second late. The bonus grows with the trial tier.
			switch(TrackMode)
			{
			case TrackManager.TrackModes.TIME_TRIAL_1:
				AddScore (100);
				break;
			case TrackManager.TrackModes.TIME_TRIAL_2:
				AddScore (250);
				break;
			case TrackManager.TrackModes.TIME_TRIAL_3:
				AddScore (500);
				break;
			case TrackManager.TrackModes.TIME_TRIAL_4:
				AddScore (1000);
				break;
			}
			GameOverTitleText = CongratsText;
			IsTimerCounterRunning = false;
			BikeControl.HasBikeCrashed = true;
			BikeControl.Pause ();
			PlayerCollided ();
		}
		else
		{
			// 0.01667 is roughly 1/60. For example, 119 seconds gives Min 1 and Sec 59, shown as
			// "01:59".
			int Min = Mathf.FloorToInt (TimeLeftInSecs * 0.01667f);
			int Sec = TimeLeftInSecs % 60;
			if (Min >= 10) {
				if (Sec >= 10) {
					this.TimeCounterText.text = Min + ":" + Sec;
				} else {
					this.TimeCounterText.text = Min + ":0" + Sec;
				}
			} else {
				if (Sec >= 10) {
					this.TimeCounterText.text = "0" + Min + ":" + Sec;
				} else {
					this.TimeCounterText.text = "0" + Min + ":0" + Sec;
				}
			}
		}
	}

	/// <summary>
	/// Sets the clock and the target per trial. For example, TIME_TRIAL_1 needs 200 steps of 10
	/// units (2000 units, shown as "2.00") within 120 seconds. Other modes hide the panel.
	/// </summary>
	void InitializeTimeTrialTime()
	{
		switch(TrackMode)
		{
		case TrackManager.TrackModes.TIME_TRIAL_1:
			TimeLeftInSecs = 120; 
			TargetDistance = 200;
			this.TimeCounterPanel.gameObject.SetActive (true);
			this.TimeCounterText.text = "02:00";
			break;
		case TrackManager.TrackModes.TIME_TRIAL_2:
			TimeLeftInSecs = 300; 
			TargetDistance = 700;
			this.TimeCounterPanel.gameObject.SetActive (true);
			this.TimeCounterText.text = "05:00";
			break;
		case TrackManager.TrackModes.TIME_TRIAL_3:
			TimeLeftInSecs = 600; 
			TargetDistance = 1500;
			this.TimeCounterPanel.gameObject.SetActive (true);
			this.TimeCounterText.text = "10:00";
			break;
		case TrackManager.TrackModes.TIME_TRIAL_4:
			TimeLeftInSecs = 900; 
			TargetDistance = 2500;
			this.TimeCounterPanel.gameObject.SetActive (true);
			this.TimeCounterText.text = "15:00";
			break;
		default:
			this.TimeCounterPanel.gameObject.SetActive (false);
			break;
		}
	}

	public void HornPressed()
	{
		AudioManagers[1].Play ();
	}

	/// <summary>
	/// Also used to restart from OnAnimationComplete. The TrackStatus of START keeps Update and
	/// FixedUpdate idle until the countdown's GO calls GameStarted.
	/// </summary>
	public void StartGame()
	{
		TrackStatus = TrackManager.TrackStates.START;
		AnimationStatus = AnimationStates.NO_ANIM;

		// The countdown tween chain begins here and, about two seconds later, ends in GameStarted.
		InitiateStartAnimation ();
		InitializeTimeTrialTime ();
		SetPedalsActive ();

		PlayPauseImage.gameObject.SetActive (true);

		SpeedText.text = "0";
		DistanceText.text = "0.00";
		this.TotalCoinsText.text = this.SharedObject.GameData.TotalCash.ToString();

		ScoreValueText.text = "0";
		CloseCallValueText.text = "0";
		CoinsText.text = "0";

		GameOverTitleText = GameOverText;

		GameOverText.gameObject.SetActive (false);
		CongratsText.gameObject.SetActive (false);
		GameOverPad.gameObject.SetActive (false);

		HomeButton.gameObject.SetActive (false);
		PlayButton.gameObject.SetActive (false);

		FinalCoinsCount = 0;
		PlayerScore = 0;

		CloseCalls = 0;

		SpawnDeltaDistance = 120;

		// Clears the last run's vehicles before new ones spawn and restarts the recycling
		// coroutine that GameOver stopped.
		StartCleanups();
		ResetTracks();
		InitBike ();
		// The bike stays frozen during the countdown; GameStarted resumes it.
		BikeControl.Pause();

		SetMusicAndSound ();

		// The flag is set now, but the clock only advances once the status becomes PLAYING.
		if (this.TrackMode == TrackManager.TrackModes.TIME_TRIAL_1 || this.TrackMode == TrackManager.TrackModes.TIME_TRIAL_2 ||
			this.TrackMode == TrackManager.TrackModes.TIME_TRIAL_3 || this.TrackMode == TrackManager.TrackModes.TIME_TRIAL_4) 
		{
			IsTimerCounterRunning = true;
		}
	}

	/// <summary>
	/// Puts three vehicles ahead at increasing random distances, so the road is not empty before
	/// the first periodic spawn at z 120.
	/// </summary>
	public void GameStarted()
	{
		TrackStatus = TrackManager.TrackStates.PLAYING;
		BikeControl.Resume();

		SpawnATrafficVehicle (UnityEngine.Random.Range(30f, 60f));
		SpawnATrafficVehicle (UnityEngine.Random.Range(60f, 75f));
		SpawnATrafficVehicle (UnityEngine.Random.Range(75f, 100f));
	}

	void ResetTracks()
	{
		// The first two segments share one random prefab index: a normal segment at z 0 and a
		// terrain segment at z 120.
		TrackIndex = UnityEngine.Random.Range (0, NormalTrackPrefabs.Length);
		TrackXIndex = 0;

		PlayerDistanceIn10s = 0;
		PlayerDistanceIn120s = 0;

		// DestroyImmediate removes the old segments right away, before their replacements are
		// created in the same frame.
		if (TrackOne != null)
			DestroyImmediate (TrackOne.gameObject);

		if (TrackTwo != null)
			DestroyImmediate (TrackTwo.gameObject);

		TrackOne = Instantiate (NormalTrackPrefabs[TrackIndex], Vector3.zero, Quaternion.identity);
		TrackTwo = Instantiate (TerrainTrackPrefabs[TrackIndex], new Vector3(0, 0, 120), Quaternion.identity);
	}

	/// <summary>
	/// Spawns one vehicle ahead of the bike. It chooses direction and speed, and hides the vehicle
	/// if it would appear around a curve.
	/// </summary>
	void SpawnATrafficVehicle(float ZDistanceFromPlayerBike)
	{
		TrafficVehicle spawnedVehicle = GetATrafficVehicle (ZDistanceFromPlayerBike);

		bool IsOncoming = false;

		// Only two-way mode has oncoming traffic, and only in lanes with a positive x offset.
		if (TrackMode == TrackManager.TrackModes.TWO_WAY && spawnedVehicle.IsOnRightSideTrack == true) 
		{
			IsOncoming = true;
		}

		// Roughly how far the bike is into the current 120-unit segment.
		float deltaDistance = PlayerBike.position.z - (PlayerDistanceIn120s * 120.0f);

		if (IsOncoming) 
		{
			spawnedVehicle.Speed = new Vector3 (0f, 0f, -10.0f);

			// An oncoming vehicle is hidden when the bike is past 60 units and the next segment
			// curves, or under 60 units into a curving segment.
			if (IsMyNextTrackCurved == true && deltaDistance > 60.0f) 
			{
				spawnedVehicle.gameObject.SetActive (false);
			}

			if (IsMyCurrentTrackCurved == true && deltaDistance < 60.0f) 
			{
				spawnedVehicle.gameObject.SetActive (false);
			}
		} 
		else 
		{
			// Traffic moving the same way is turned around and driven +z. It is hidden once the
			// bike is 10 units into a segment that precedes a curve.
			spawnedVehicle.transform.Rotate (new Vector3 (0, 180, 0));
			spawnedVehicle.Speed = new Vector3 (0f, 0f, +10.0f);

			if (IsMyNextTrackCurved == true && deltaDistance > 10.0f) 
			{
				spawnedVehicle.gameObject.SetActive (false);
			}
		}

		// Hidden vehicles are still listed, so RecycleVehicles removes them once the bike passes.
		RunningVehicles.Add (spawnedVehicle);
	}

	TrafficVehicle GetATrafficVehicle(float ZDistanceFromPlayerBike)
	{ 
		// Two separate random draws are made here. In police chase mode this gives about 25%
		// barricades, 26.25% long vehicles (0.75 × 0.35) and 48.75% normal vehicles.
		if (TrackMode == TrackManager.TrackModes.POLICE_CHASE) {
			if (UnityEngine.Random.value > 0.75f) {
				TrafficVehicle myBarricade = Instantiate (Barricade);
				int index = UnityEngine.Random.Range (0, VehicleSpawnXCoordinates.Length);
				myBarricade.transform.position = new Vector3 ((TrackXIndex * 15.0f) + VehicleSpawnXCoordinates [index], myBarricade.transform.position.y, PlayerBike.transform.position.z + ZDistanceFromPlayerBike);

				if (VehicleSpawnXCoordinates [index] > 0) {
					myBarricade.IsOnRightSideTrack = true;
				}

				return myBarricade;
			} else if (UnityEngine.Random.value > 0.65f) {
				return CreateTrafficVehicle (ZDistanceFromPlayerBike, this.TrafficLongVehicles, this.VehicleLongSpawnXCoordinates);
			} else {
				return CreateTrafficVehicle (ZDistanceFromPlayerBike, this.TrafficVehicles, this.VehicleSpawnXCoordinates);
			}
		} 
		else 
		{
			// In other modes, about one vehicle in five is long.
			if (UnityEngine.Random.value > 0.8f) {
				return CreateTrafficVehicle (ZDistanceFromPlayerBike, this.TrafficLongVehicles, this.VehicleLongSpawnXCoordinates);
			}
			else {
				return CreateTrafficVehicle (ZDistanceFromPlayerBike, this.TrafficVehicles, this.VehicleSpawnXCoordinates);
			}
		}
	}

	/// <summary>
	/// Picks a random prefab and a random lane. Both arrays must be non-empty, and the lane is
	/// offset by the current track shift so traffic lines up with shifted segments.
	/// </summary>
	TrafficVehicle CreateTrafficVehicle(float ZDistanceFromPlayerBike, TrafficVehicle[] VehiclePrefabs, float[] XCoordinates)
	{
		TrafficVehicle spawnedVehicle = Instantiate (VehiclePrefabs [UnityEngine.Random.Range (0, VehiclePrefabs.Length)]);
		int index = UnityEngine.Random.Range (0, XCoordinates.Length);
		spawnedVehicle.transform.position = new Vector3 ((TrackXIndex * 15.0f) + XCoordinates [index], spawnedVehicle.transform.position.y, PlayerBike.transform.position.z + ZDistanceFromPlayerBike);

		if (XCoordinates [index] > 0) {
			spawnedVehicle.IsOnRightSideTrack = true;
		}

		return spawnedVehicle;
	}

	void StartCleanups()
	{
		foreach (TrafficVehicle vehicle in RunningVehicles) 
		{
			Destroy(vehicle.gameObject);
		}

		RunningVehicles.Clear ();
		// Started by name, so GameOver can stop it the same way.
		StartCoroutine ("RecycleVehicles");
	}

	/// <summary>
	/// Alternates targets. At the start TrackOne is at z 0 and TrackTwo at z 120. Step 1 replaces
	/// TrackOne with a segment at z 240, and step 2 replaces TrackTwo with one at z 360.
	/// </summary>
	void SpawnTrack ()
	{
		if (PlayerDistanceIn120s % 2 == 0) 
		{
			Destroy (TrackTwo.gameObject);
			TrackTwo = InstantiateATrack ();
		} 
		else 
		{
			Destroy (TrackOne.gameObject);
			TrackOne = InstantiateATrack ();
		}
	}

	/// <summary>
	/// Places the next segment at (step + 1) × 120 on z and follows a six-step cycle: step 0 shifts
	/// x by 15 with a terrain piece and a new prefab index, step 5 is a curve, and the rest are
	/// normal.
	/// </summary>
	Transform InstantiateATrack ()
	{
		IsMyNextTrackCurved = false;
		IsMyCurrentTrackCurved = false;

		// For example, step 5 puts a curve at z 720, and step 6 (cycle 0) puts terrain at x 15 and
		// z 840.
		int cyclePosition = PlayerDistanceIn120s % 6;

		if (cyclePosition == 0) 
		{
			IsMyCurrentTrackCurved = true;
			TrackIndex = UnityEngine.Random.Range (0, NormalTrackPrefabs.Length);
			TrackXIndex++;
			return Instantiate (TerrainTrackPrefabs [TrackIndex], new Vector3 (TrackXIndex * 15.0f, 0, (PlayerDistanceIn120s + 1) * 120.0f), Quaternion.identity);
		} 
		else if (cyclePosition == 5) 
		{
			IsMyNextTrackCurved = true;
			return Instantiate (CurveTrackPrefabs [TrackIndex], new Vector3 (TrackXIndex * 15.0f, 0, (PlayerDistanceIn120s + 1) * 120.0f), Quaternion.identity);
		} 
		else 
		{
			return Instantiate (NormalTrackPrefabs [TrackIndex], new Vector3 (TrackXIndex * 15.0f, 0, (PlayerDistanceIn120s + 1) * 120.0f), Quaternion.identity);
		}
	}

	/// <summary>
	/// Ends a run, both from here and from the time-trial clock. It shows the banner, banks the
	/// distance, animates the title and starts the coin count.
	/// </summary>
	public void PlayerCollided()
	{
		AdBanner.Show ();
		SharedObject.GameData.PlayerTotalDistanceTraveled += PlayerDistanceIn10s;


		GameOverTitleText.gameObject.SetActive (true);
		GameOverTitleText.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
		AnimationStatus = AnimationStates.GAME_OVER;
		// AnimationStatus is set before the tween so that OnAnimationComplete shows the score pad
		// when the tween ends.
		LeanTween.scale (GameOverTitleText.gameObject, new Vector3 (1, 1, 1), 0.5f).setOnComplete (OnAnimationComplete);

		GameOver ();
		StartCoroutine ("CountCoin");
	}

	/// <summary>
	/// Stops play. Later, TrackStatus checks keep Update and the pause button away from the
	/// destroyed bike.
	/// </summary>
	void GameOver()
	{
		TrackStatus = TrackManager.TrackStates.GAME_OVER;

		PlayPauseImage.gameObject.SetActive (false);

		// Must stop before the bike is destroyed, because the coroutine reads the bike's position.
		StopCoroutine ("RecycleVehicles");

		foreach (TrafficVehicle vehicle in RunningVehicles) 
		{
			vehicle.PauseVehicle ();
		}

		Destroy(PlayerBike.gameObject);

		this.PedalsAGroup.gameObject.SetActive (false);
		this.PedalsBGroup.gameObject.SetActive (false);

		if (this.SharedObject.HasUserAuthenticatedByGPGS) 
		{
			Social.ReportScore (this.SharedObject.GameData.PlayerTotalDistanceTraveled, consts.leaderboard_the_great_indian_bike_challenge__chennai_edition, null);

			// Progress is a percentage, so a score of 1000 reports 100 for each of the five
			// achievements.
			Social.ReportProgress (consts.achievement_beginner_indian_biker, PlayerScore * 0.1f, null);
			Social.ReportProgress (consts.achievement_trained_indian_biker, PlayerScore * 0.1f, null);
			Social.ReportProgress (consts.achievement_racer_indian_biker, PlayerScore * 0.1f, null);
			Social.ReportProgress (consts.achievement_expert_indian_biker, PlayerScore * 0.1f, null);
			Social.ReportProgress (consts.achievement_zen_indian_biker, PlayerScore * 0.1f, null);
		}
	}

	/// <summary>
	/// Counts up one coin every 0.2 s. A score of 347 gives 34 coins, which takes about 6.8 s, then
	/// saves and moves on to the ad or the buttons.
	/// </summary>
	IEnumerator CountCoin()
	{
		int TotalCoins = Mathf.FloorToInt(PlayerScore * 0.1f);
		for (int i = 0; i < TotalCoins; i++) 
		{
			FinalCoinsCount++;
			CoinsText.text = FinalCoinsCount.ToString();
			yield return new WaitForSeconds (0.2f);
		}

		SaveGameMetrics(TotalCoins);

		yield return new WaitForSeconds (0.5f);
		// If the ad is shown, HandleAdClosed brings the buttons later; otherwise they come now.
		if (AdView.IsLoaded ()) 
		{
			AdView.Show ();
		} 
		else 
		{
			BringHomePlayButtons ();
		}
	}

	/// <summary>
	/// Shows both buttons 400 units outside their resting spots and tweens them back over 0.25 s.
	/// </summary>
	public void BringHomePlayButtons()
	{
		HomeButton.gameObject.SetActive (true);
		PlayButton.gameObject.SetActive (true);

		LeanTween.moveLocalX (HomeButton.gameObject, HomeButtonInitialPosition.x, 0.25f).setEase (LeanTweenType.easeInQuart);
		HomeButton.transform.localPosition = new Vector3 (HomeButtonInitialPosition.x - 400, HomeButtonInitialPosition.y, HomeButtonInitialPosition.z);

		LeanTween.moveLocalX (PlayButton.gameObject, PlayButtonInitialPosition.x, 0.25f).setEase (LeanTweenType.easeInQuart);
		PlayButton.transform.localPosition = new Vector3 (PlayButtonInitialPosition.x + 400, PlayButtonInitialPosition.y, PlayButtonInitialPosition.z);
	}

	/// <summary>
	/// Adds the coins to the total and keeps a best score per mode, replacing it only when strictly
	/// higher, then saves and refreshes the total.
	/// </summary>
	void SaveGameMetrics(int TotalCoins)
	{
		SharedObject.GameData.TotalCash += TotalCoins;
		switch(this.TrackMode)
		{
		case TrackManager.TrackModes.ONE_WAY:
			if (this.SharedObject.GameData.Score1 < this.PlayerScore) {
				this.SharedObject.GameData.Score1 = PlayerScore;
			}
			break;
		case TrackManager.TrackModes.TWO_WAY:
			if (this.SharedObject.GameData.Score2 < this.PlayerScore) {
				this.SharedObject.GameData.Score2 = PlayerScore;
			}
			break;
		case TrackManager.TrackModes.TIME_TRIAL_1:
			if (this.SharedObject.GameData.Score3 < this.PlayerScore) {
				this.SharedObject.GameData.Score3 = PlayerScore;
			}
			break;
		case TrackManager.TrackModes.TIME_TRIAL_2:
			if (this.SharedObject.GameData.Score4 < this.PlayerScore) {
				this.SharedObject.GameData.Score4 = PlayerScore;
			}
			break;
		case TrackManager.TrackModes.TIME_TRIAL_3:
			if (this.SharedObject.GameData.Score5 < this.PlayerScore) {
				this.SharedObject.GameData.Score5 = PlayerScore;
			}
			break;
		case TrackManager.TrackModes.TIME_TRIAL_4:
			if (this.SharedObject.GameData.Score6 < this.PlayerScore) {
				this.SharedObject.GameData.Score6 = PlayerScore;
			}
			break;
		case TrackManager.TrackModes.POLICE_CHASE:
			if (this.SharedObject.GameData.Score7 < this.PlayerScore) {
				this.SharedObject.GameData.Score7 = PlayerScore;
			}
			break;
		}
		this.SharedObject.SaveGameData();
		this.TotalCoinsText.text = this.SharedObject.GameData.TotalCash.ToString();
	}

	/// <summary>
	/// The count is raised before AddScore, which redraws the close-call text.
	/// </summary>
	void PlayerCloseCall()
	{
		this.CloseCalls++;
		AddScore (25);
	}

	/// <summary>
	/// The single place where score text updates; it also refreshes the close-call count.
	/// </summary>
	void AddScore(int Score)
	{
		PlayerScore += Score;
		ScoreValueText.text = PlayerScore.ToString ();
		CloseCallValueText.text = CloseCalls.ToString ();
	}

	/// <summary>
	/// Toggles pause, and only while playing and not crashed. Setting timeScale to 0 also freezes
	/// fixed steps and the clock.
	/// </summary>
	public void PauseButtonPressed()
	{
		if (TrackStatus == TrackManager.TrackStates.PAUSE) 
		{
			Time.timeScale = 1;
			ResumeGame ();
		} 
		else if (TrackStatus == TrackManager.TrackStates.PLAYING && !BikeControl.HasBikeCrashed) 
		{
			Time.timeScale = 0;
			PauseGame ();
		}
	}

	void ResumeGame()
	{
		this.TrackStatus = TrackManager.TrackStates.PLAYING;
		this.PauseText.gameObject.SetActive (false);

		PlayPauseImage.sprite = PauseIcon;

		BikeControl.Resume ();

		foreach (TrafficVehicle vehicle in RunningVehicles) 
		{
			vehicle.ResumeVehicle ();
		}
		// Restores the mutes from settings instead of unmuting everything, so sounds switched off
		// stay off.
		SetMusicAndSound ();
	}

	void PauseGame()
	{
		this.TrackStatus = TrackManager.TrackStates.PAUSE;

		PlayPauseImage.sprite = PlayIcon;

		BikeControl.Pause ();
		foreach (TrafficVehicle vehicle in RunningVehicles) 
		{
			vehicle.PauseVehicle ();
		}

		// Mutes every source directly; ResumeGame restores them through SetMusicAndSound.
		AudioManagers [0].mute = true;
		AudioManagers [1].mute = true;
		BikeControl.AudioSource.mute = true;
		BikeControl.bikeSounds.lowCrash.mute = true;
		BikeControl.bikeSounds.nitro.mute = true;
		BikeControl.bikeSounds.switchGear.mute = true;

		this.PauseText.gameObject.SetActive (true);
		this.PauseText.transform.localScale = new Vector3 (2, 2, 2);
		AnimationStatus = AnimationStates.NO_ANIM;
	}

	//---- All Button Call Backs --------------------------------
	public void BikeAccelForward(float amount)
	{
		// These button handlers only set the state or call on BikeControl, which applies the
		// motion.
		this.BikeControl.AccelStatus = BikeControl.BikeAccelerationStates.ACCELERATING;
	}

	public void BikeAccelBack(float amount)
	{
		this.BikeControl.AccelStatus = BikeControl.BikeAccelerationStates.DECCELLARATING;
	}

	public void BikeAccelExit()
	{
		this.BikeControl.AccelStatus = BikeControl.BikeAccelerationStates.NONE;
	}

	public void BikeBrake(bool Brakeing)
	{
		this.BikeControl.BrakeTheBike (Brakeing);
	}

	public void BikeSteer(float amount)
	{
		this.BikeControl.SteerTheBike (amount);
	}

	public void BikeShift(bool ShiftingButton)
	{
		this.BikeControl.ShiftTheBike (ShiftingButton);
	}
	//---- All Button Call Backs --------------------------------


	IEnumerator RecycleVehicles()
	{
		// Runs from StartCleanups until GameOver. Every 0.1 s it removes at most one vehicle more
		// than 5 units behind the bike, so up to ten per second.
		while (true) 
		{
			TrafficVehicle VehicleOutOfRange = null;

			foreach (TrafficVehicle vehicle in RunningVehicles) 
			{
				if (vehicle.transform.position.z < (PlayerBike.position.z - 5.0f)) 
				{
					VehicleOutOfRange = vehicle;
					// Leaving the loop before removing avoids changing the list while it is being
					// enumerated.
					break;
				}
			}

			if (VehicleOutOfRange != null) 
			{
				RunningVehicles.Remove (VehicleOutOfRange);
				Destroy (VehicleOutOfRange.gameObject);
			}

			yield return new WaitForSeconds (0.1f);
		}
	}

	void InitiateStartAnimation()
	{
		// Music restarts silent and fades in, while the countdown shows "3", which grows to 1.5
		// scale over 0.5 s.
		AudioManagers [0].volume = 0;
		StartCoroutine ("IncreaseBGMusicVolume");

		this.AdBanner.Hide ();

		this.StartText.text = "3";
		AnimationStatus = AnimationStates.START_3;
		this.StartText.gameObject.SetActive(true);
		LeanTween.scale (this.StartText.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 0.5f).setOnComplete (OnAnimationComplete);
	}

	IEnumerator IncreaseBGMusicVolume()
	{
		// Adds 0.001 per frame for 500 frames, reaching 0.5 volume; at 60 frames per second that
		// takes about 8.3 s.
		for (int i = 0; i < 500; i++) 
		{
			AudioManagers [0].volume += 0.001f;
			yield return null;
		}
	}

	/// <summary>
	/// Shared completion callback for every tween. It acts on AnimationStatus, so each caller sets
	/// the status before starting its tween.
	/// </summary>
	void OnAnimationComplete()
	{
		switch(AnimationStatus)
		{
		case AnimationStates.NO_ANIM:
			break;
		case AnimationStates.GAME_OVER:
			this.GameOverPad.gameObject.SetActive (true);
			break;
		case AnimationStates.START_3:
			this.StartText.text = "2";
			this.StartText.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			AnimationStatus = AnimationStates.START_2;
			LeanTween.scale (this.StartText.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 0.5f).setOnComplete (OnAnimationComplete);
			break;
		case AnimationStates.START_2: 
			this.StartText.text = "1";
			this.StartText.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			AnimationStatus = AnimationStates.START_1;
			LeanTween.scale (this.StartText.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 0.5f).setOnComplete (OnAnimationComplete);
			break;
		case AnimationStates.START_1:
			this.StartText.text = "GO";
			this.StartText.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			AnimationStatus = AnimationStates.START_GO;
			LeanTween.scale (this.StartText.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 0.5f).setOnComplete (OnAnimationComplete);
			break;
		case AnimationStates.START_GO:
			this.StartText.gameObject.SetActive(false);
			// GO has finished, so play begins and the status is reset, which stops the chain.
			GameStarted ();
			AnimationStatus = AnimationStates.NO_ANIM;
			break;
		case AnimationStates.PAUSE:
			AnimationStatus = AnimationStates.NO_ANIM;
			break;
		case AnimationStates.GAME_START_AGAIN:
			// StartGame sets a fresh status and starts a new countdown.
			StartGame ();
			break;
		case AnimationStates.BACK_TO_HOME:
			// The banner is destroyed before the scene change.
			AdBanner.Destroy ();
			SceneManager.LoadScene ("MenuScene");
			break;
		
		}
	}

	/// <summary>
	/// Read-only views of TrackStatus.
	/// </summary>
	public bool HasGamePaused()
	{
		return (this.TrackStatus == TrackManager.TrackStates.PAUSE);
	}

	public bool IsGamePlaying()
	{
		return (this.TrackStatus == TrackManager.TrackStates.PLAYING);
	}

	/// <summary>
	/// Music follows IsMusicOn; the horn and all bike sounds follow IsSoundOn.
	/// </summary>
	void SetMusicAndSound()
	{
		AudioManagers [0].mute = !this.SharedObject.GameData.IsMusicOn;
		AudioManagers [1].mute = !this.SharedObject.GameData.IsSoundOn;
		BikeControl.AudioSource.mute = !this.SharedObject.GameData.IsSoundOn;
		BikeControl.bikeSounds.lowCrash.mute = !this.SharedObject.GameData.IsSoundOn;
		BikeControl.bikeSounds.nitro.mute = !this.SharedObject.GameData.IsSoundOn;
		BikeControl.bikeSounds.switchGear.mute = !this.SharedObject.GameData.IsSoundOn;
	}

	/// <summary>
	/// Exactly one pedal group is shown: B with tilt steering, A without it.
	/// </summary>
	void SetPedalsActive()
	{
		this.PedalsAGroup.gameObject.SetActive (!this.SharedObject.GameData.IsTiltEnabled);
		this.PedalsBGroup.gameObject.SetActive (this.SharedObject.GameData.IsTiltEnabled);
	}

	/// <summary>
	/// Slides the Home button 400 units left, then OnAnimationComplete loads the menu.
	/// </summary>
	public void OnHomeButtonPressed()
	{
		this.AnimationStatus = AnimationStates.BACK_TO_HOME;
		LeanTween.moveLocalX (HomeButton.gameObject, HomeButtonInitialPosition.x - 400, 0.25f).setEase 
			(LeanTweenType.easeInQuart).setOnComplete (OnAnimationComplete);
	}

	/// <summary>
	/// Slides the Play button 400 units right, then OnAnimationComplete restarts the run.
	/// </summary>
	public void OnPlayButtonPressed()
	{
		this.AnimationStatus = AnimationStates.GAME_START_AGAIN;
		LeanTween.moveLocalX (PlayButton.gameObject, PlayButtonInitialPosition.x + 400, 0.25f).setEase 
			(LeanTweenType.easeInQuart).setOnComplete (OnAnimationComplete);
	}
}
