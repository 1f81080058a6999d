/*
 * xUnit tests that drive the whole game through a Play harness: each test makes a fresh Play,
 * sometimes seeded with saved GameData, and feeds it command strings through Do and Until. The
 * strings press menu buttons, answer popups, tilt the device, call TrackManager controls and wait.
 * The tests then check the scene's labels, transforms, audio sources, saved data and printed
 * output. Ride and Crash are the shared openings, and they leave a round running or ended. Number
 * parses label text so that scores and counts can be compared as integers.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using zalvelio.autoracer;

public class GameTests
{
	// From the launch screen to the modes, then the given buttons and popup answers; the last button
	// starts the round, whose countdown is over when this returns.
	static TrackManager Ride(Play Game, params string[] Presses)
	{
		Game.Do("MenuController.ButtonClicked 0", "wait 1", "MenuController.ButtonClicked 2", "wait 1");
		foreach (string Press in Presses)
			Game.Do(Press.StartsWith("answer") ? Press : "MenuController.ButtonClicked " + Press, "wait 1");
		// With the last press's one second, the countdown gets 2.3 seconds; the first test finds
		// it gone by 2.1.
		Game.Do("wait 1.3");
		return Game.Track;
	}

	// Rides into the right inner lane until a vehicle there is hit.
	static void Crash(Play Game)
	{
		Game.Do("TrackManager.BikeAccelForward 1", "TrackManager.BikeSteer 1", "wait 1.2", "TrackManager.BikeSteer 0");
		// Until keeps running the game until the condition holds; the stub's == makes a destroyed
		// bike compare equal to null.
		Game.Until(() => Game.Bike == null);
	}

	/// <summary>
	/// A label that does not hold an integer, such as "GO", makes int.Parse throw and fails the
	/// test.
	/// </summary>
	static int Number(UnityEngine.UI.Text Label) => int.Parse(Label.text);

	[Fact]
	public void ARoundStartsWithTheCountdownTheBikeTrafficMusicAndCamera()
	{
		var Game = new Play();
		Game.Do("MenuController.ButtonClicked 0", "wait 1", "MenuController.ButtonClicked 2", "wait 1", "MenuController.ButtonClicked 3", "wait 0.1");
		TrackManager Track = Game.Track;
		Game.Do("TrackManager.BikeAccelForward 1");
		// Reads the countdown at 0.1, 0.6 and 1.1 seconds after the start press, and once more at
		// 1.6 seconds through the Append below.
		string[] Counted = Enumerable.Range(0, 3).Select(i => { string Shown = Track.StartText.text; Game.Do("wait 0.5"); return Shown; }).ToArray();
		Assert.Equal(new[] { "3", "2", "1", "GO" }, Counted.Append(Track.StartText.text));
		// The bike waits for the countdown, whatever the pedals say.
		Transform Bike = Game.Bike.transform;
		// The pedal has been held since 0.1 seconds, yet the bike is still at its start point, z
		// 10.
		Assert.Equal(new Vector3(0, 0.6f, 10).ToString(), Bike.position.ToString());
		Game.Do("wait 0.5");
		Assert.False(Track.StartText.gameObject.activeSelf);
		Assert.True(Track.IsGamePlaying());
		Assert.False(Track.TimeCounterPanel.gameObject.activeSelf || Track.ShiftButton.gameObject.activeSelf);
		Assert.Contains("Banner hidden", Game.Output);
		Assert.InRange(Track.GetComponents<AudioSource>()[0].volume, 0.1f, 0.5f);

		// Exactly three vehicles are placed between z 40 and z 110 at the start.
		Assert.Equal(3, Play.All<TrafficVehicle>().Count(v => v.transform.position.z > 40 && v.transform.position.z < 110));
		Vector3 Eye = Camera.main.transform.position;
		Assert.True(Eye.z < Bike.position.z && Eye.y > Bike.position.y);
	}

	[Fact]
	public void TheBikeRidesUnderThePedalsBrakeAndSteerWithTheRoadAndTrafficGoingBy()
	{
		var Game = new Play();
		TrackManager Track = Ride(Game, "3");
		Game.Do("TrackManager.BikeAccelForward 1", "wait 20");
		BikeControl Bike = Game.Bike;
		Assert.Equal("90", Track.SpeedText.text);
		Assert.Equal(69, Camera.main.fieldOfView, 3);
		int Steps = Track.PlayerDistanceIn10s;
		// The upper bound is the bike's travel from its start at z 10, in units of 10: at z 510
		// that allows 50 steps.
		Assert.InRange(Steps, 40, (int)(Bike.transform.position.z - 10) / 10);
		// The distance shows a hundredth per step with two decimals: 45 steps give "0.45".
		Assert.Equal((Steps * 0.01f).ToString("F2"), Track.DistanceText.text);
		// The score is one per step plus 25 per close call: 300 steps and 2 close calls give 350.
		Assert.Equal(Steps + 25 * Number(Track.CloseCallValueText), Number(Track.ScoreValueText));

		// Two road pieces at a time, the newest ahead; traffic only ahead of or just behind the bike.
		Transform[] Road = Engine.SceneObjects.Where(g => g.name.Contains("Road")).Select(g => g.transform).ToArray();
		Assert.Equal(2, Road.Length);
		Assert.Contains(Road, r => r.position.z > Bike.transform.position.z);
		Assert.All(Play.All<TrafficVehicle>(), v => Assert.True(v.transform.position.z > Bike.transform.position.z - 10));
		Assert.Contains(Play.All<TrafficVehicle>(), v => v.transform.position.z > Bike.transform.position.z + 60);

		// Each command runs a frame of its own before the wait: 30 km/h a second less decelerating, 60
		// braking, 5 with neither.
		Game.Do("TrackManager.BikeAccelBack 1", "wait 1");
		// 90 minus 30 km/h a second over 1.02 seconds gives 59.4.
		Assert.Equal(90 - 30 * 1.02f, Bike.Settings.CurrentSpeed, 2);
		Game.Do("TrackManager.BikeBrake true", "wait 0.5");
		// The brake takes 60 km/h a second over 0.52 seconds, from 59.4 down to 28.2.
		Assert.Equal(59.4f - 60 * 0.52f, Bike.Settings.CurrentSpeed, 2);
		Game.Do("TrackManager.BikeBrake false", "TrackManager.BikeAccelExit", "wait 1");
		// One more frame of decelerating takes 0.6, then 1.02 seconds of coasting take 5.1, which
		// leaves 22.5.
		Assert.Equal(28.2f - 30 * 0.02f - 5 * 1.02f, Bike.Settings.CurrentSpeed, 2);
		float Side = Bike.transform.position.x;
		Game.Do("TrackManager.BikeSteer -1", "wait 0.2", "TrackManager.BikeSteer 0");
		// Steering moves the bike 1.5 units a second for 0.22 seconds, so 0.33 units to the left.
		Assert.Equal(Side - 1.5f * 0.22f, Bike.transform.position.x, 2);
	}

	[Fact]
	public void WithTiltOnTheSmoothedTiltSteersAndThePedalSetChanges()
	{
		var Game = new Play();
		// These presses switch tilt control on before the round starts.
		Game.Do("MenuController.ButtonClicked 1", "wait 1", "MenuController.ButtonClicked 0", "MenuController.ButtonClicked 3", "wait 1");
		TrackManager Track = Ride(Game, "3");
		Assert.True(Track.PedalsBGroup.gameObject.activeSelf);
		Assert.False(Track.PedalsAGroup.gameObject.activeSelf);

		Game.Do("TrackManager.BikeAccelForward 1", "wait 1", "tilt 0.2 0 0");
		Transform Bike = Game.Bike.transform;
		// One sample moves the filter 5% of the way: at 20 km/h the factor is 3, so 0.03 units a frame.
		Assert.Equal(0.2f * 0.05f * 3 * 1.5f * 0.02f, Bike.position.x, 4);
		Game.Do("wait 0.5");
		Assert.InRange(Bike.position.x, 0.1f, 0.3f);
	}

	[Fact]
	public void PassingNearAVehicleScores25OncePerVehicle()
	{
		var Game = new Play();
		TrackManager Track = Ride(Game, "3");
		Game.Do("TrackManager.BikeAccelForward 1");
		Game.Until(() => Track.CloseCallValueText.text == "1");
		// Single fails if no vehicle, or more than one, has been marked as close-called.
		TrafficVehicle Passed = Play.All<TrafficVehicle>().Single(v => v.IsCloseCallAlreadyForPlayer);
		Game.Do("wait 0.2");
		Assert.Equal("1", Track.CloseCallValueText.text);
		Assert.True(Mathf.Abs(Passed.transform.position.z - Game.Bike.transform.position.z) < 6);
		Assert.Equal(Track.PlayerDistanceIn10s + 25, Number(Track.ScoreValueText));
	}

	[Fact]
	public void ACrashEndsTheRoundCountsCoinsSavesTheBestAndReportsIt()
	{
		var Game = new Play();
		TrackManager Track = Ride(Game, "3");
		Crash(Game);
		int Score = Number(Track.ScoreValueText);
		int Steps = Track.PlayerDistanceIn10s;
		Assert.True(Score >= 20 && Track.GameOverText.gameObject.activeSelf);
		Assert.Equal("1", Track.CoinsText.text);
		Game.Do("wait 0.3");
		Assert.Equal("2", Track.CoinsText.text);
		Game.Until(() => Track.HomeButton.gameObject.activeSelf && Track.PlayButton.gameObject.activeSelf);
		Assert.True(Track.GameOverPad.gameObject.activeSelf);
		// The coins end at the score divided by ten with integer division: a score of 237 gives
		// 23.
		Assert.Equal((Score / 10).ToString(), Track.CoinsText.text);
		Assert.Contains("Interstitial ad shown", Game.Output);

		GameData Saved = Game.Saved;
		Assert.Equal(Score / 10, Saved.TotalCash);
		Assert.Equal(Score, Saved.Score1);
		Assert.Equal(Steps, Saved.PlayerTotalDistanceTraveled);
		// Achievement progress is a tenth of the score, compared to three decimal places.
		Assert.Equal(Score * 0.1, PlayGamesPlatform.Instance.Achievements[consts.achievement_zen_indian_biker], 3);
		Game.Do("TrackManager.OnHomeButtonPressed", "wait 1", "MenuController.ButtonClicked 10");
		// The leaderboard gets the distance in steps, not the score.
		Assert.Contains("Leaderboard LEADERBOARD_ID_PLACEHOLDER: " + Steps, Game.Output);
	}

	[Fact]
	public void ATimeTrialRunsOutOrPaysItsBonusAtTheTargetDistance()
	{
		// The 100 coins pay for the time trial that "answer YES" agrees to buy.
		var Game = new Play(new GameData { TotalCash = 100 });
		TrackManager Track = Ride(Game, "5", "answer YES", "3");
		Assert.Equal("02:00", Track.TimeCounterText.text);
		Game.Do("wait 1");
		Assert.Equal("01:59", Track.TimeCounterText.text);
		Game.Do("wait 115");
		// 1 + 1 + 115 seconds have passed of the 120, so 4 are left; the 5.5 seconds after that
		// run the clock out.
		Assert.Equal("00:04", Track.TimeCounterText.text);
		Game.Do("wait 5.5");
		Assert.True(Track.GameOverText.gameObject.activeSelf);
		Assert.False(Track.CongratsText.gameObject.activeSelf);

		Game.Until(() => Track.PlayButton.gameObject.activeSelf);
		Game.Do("TrackManager.OnPlayButtonPressed", "wait 2.5", "TrackManager.BikeAccelForward 1");
		Game.Until(() => Track.CongratsText.gameObject.activeSelf);
		// The target is checked on each tick of the clock, so the bike may be a step or two past it.
		Assert.InRange(Track.PlayerDistanceIn10s, 200, 203);
		// The target distance pays a 100 point bonus on top of steps and close calls.
		Assert.Equal(Track.PlayerDistanceIn10s + 25 * Number(Track.CloseCallValueText) + 100, Number(Track.ScoreValueText));
		Game.Until(() => Track.PlayButton.gameObject.activeSelf);
		Assert.Equal(Number(Track.ScoreValueText), Game.Saved.Score3);
	}

	[Fact]
	public void TheClockShowsMinutesAndSecondsOfTheLongerTrials()
	{
		var Game = new Play(new GameData { TotalCash = 100 });
		TrackManager Track = Ride(Game, "5", "answer YES", "6");
		Assert.Equal("15:00", Track.TimeCounterText.text);
		Game.Do("wait 1");
		Assert.Equal("14:59", Track.TimeCounterText.text);
		Game.Do("wait 58");
		// 1 + 58 seconds gone from 15 minutes leaves 14:01.
		Assert.Equal("14:01", Track.TimeCounterText.text);
	}

	[Fact]
	public void TwoWayTrafficOnTheRightComesTowardTheBikeAndPoliceChaseHasBarricades()
	{
		var Game = new Play();
		Ride(Game, "4");
		Game.Do("TrackManager.BikeAccelForward 1");
		Game.Until(() => Play.All<TrafficVehicle>().Select(v => v.IsOnRightSideTrack).Distinct().Count() == 2);
		// Vehicles on the right move at -10 in z, toward the bike, and those on the left move at
		// +10.
		Assert.All(Play.All<TrafficVehicle>(), v => Assert.Equal(v.IsOnRightSideTrack ? -10 : 10, v.Speed.z));
		Transform Oncoming = Play.All<TrafficVehicle>().First(v => v.IsOnRightSideTrack).transform;
		float Z = Oncoming.position.z;
		Game.Do("wait 0.5");
		// At 10 units a second, half a second brings the oncoming vehicle 5 units closer.
		Assert.Equal(Z - 10 * 0.5f, Oncoming.position.z, 2);

		// A second Play in the same test, with 500 coins to buy the police chase mode.
		var Chase = new Play(new GameData { TotalCash = 500 });
		Ride(Chase, "6", "answer YES", "6");
		Assert.Equal(TrackManager.TrackModes.POLICE_CHASE, Play.Find<SharedObject>().GetTrackModeIndex());
		Chase.Do("TrackManager.BikeAccelForward 1");
		Chase.Until(() => Play.All<TrafficVehicle>().Any(v => v.name == "Barricade"));
	}

	[Fact]
	public void PauseStopsAndMutesAndResumeRestoresTheSavedSound()
	{
		var Game = new Play(new GameData { IsSoundOn = false });
		TrackManager Track = Ride(Game, "3");
		Game.Do("TrackManager.BikeAccelForward 1", "wait 2", "TrackManager.PauseButtonPressed");
		BikeControl Bike = Game.Bike;
		float Z = Bike.transform.position.z;
		Game.Do("wait 2");
		Assert.True(Track.HasGamePaused() && Track.PauseText.gameObject.activeSelf);
		Assert.Equal(0, Time.timeScale);
		// With the time scale at 0, the two seconds of waiting move the bike not at all.
		Assert.Equal(Z, Bike.transform.position.z);
		Assert.Equal("PlayIcon", Track.PlayPauseImage.sprite.name);
		AudioSource[] Sources = Track.GetComponents<AudioSource>().Concat(Bike.GetComponents<AudioSource>()).ToArray();
		Assert.All(Sources, s => Assert.True(s.mute));
		Assert.False(Bike.AudioSource.isPlaying);

		Game.Do("TrackManager.PauseButtonPressed", "wait 0.5");
		Assert.True(Track.IsGamePlaying() && Bike.transform.position.z > Z && Bike.AudioSource.isPlaying);
		// After resume, the first of the track's sources plays unmuted and the other five stay
		// muted, because the saved setting has sound off.
		Assert.Equal(new[] { false, true, true, true, true, true }, Sources.Select(s => s.mute));
	}

	[Fact]
	public void PlayAgainStartsANewRoundInTheSceneAndHomeGoesBackToTheMenu()
	{
		var Game = new Play();
		TrackManager Track = Ride(Game, "3");
		Crash(Game);
		Game.Until(() => Track.PlayButton.gameObject.activeSelf);
		Game.Do("TrackManager.OnPlayButtonPressed", "wait 0.3");
		Assert.Same(Track, Game.Track);
		Assert.Equal("3", Track.StartText.text);
		Assert.Equal("0", Track.ScoreValueText.text);
		Assert.False(Track.GameOverText.gameObject.activeSelf || Track.PlayButton.gameObject.activeSelf);
		// The bike is back at its start point, z 10, and no traffic is left from the last round.
		Assert.Equal(10, Game.Bike.transform.position.z);
		Assert.Empty(Play.All<TrafficVehicle>());

		Game.Do("wait 2");
		Crash(Game);
		Game.Until(() => Track.HomeButton.gameObject.activeSelf);
		Game.Do("TrackManager.OnHomeButtonPressed", "wait 0.5");
		Assert.Null(Game.Track);
		Assert.Equal("LaunchCanvas", Game.Screen);
		Assert.Equal(Game.Saved.TotalCash.ToString(), Game.Menu.CashTexts[0].text);
	}

	[Fact]
	public void TheHornSoundsAndBoughtShiftControlRaisesTheTopSpeedWhileHeld()
	{
		var Game = new Play(new GameData { TotalCash = 100 });
		// Buttons 0, YES and 0 buy the shift control with the 100 coins before mode 3 starts.
		TrackManager Track = Ride(Game, "0", "answer YES", "0", "3");
		Game.Do("TrackManager.HornPressed");
		Assert.True(Track.GetComponents<AudioSource>()[1].isPlaying);

		Assert.True(Track.ShiftButton.gameObject.activeSelf);
		BikeControl Bike = Game.Bike;
		Game.Do("TrackManager.BikeAccelForward 1", "TrackManager.BikeShift true", "wait 8");
		// Holding shift lifts the top speed from 90 to 112.5, a quarter more.
		Assert.Equal(112.5f, Bike.Settings.CurrentSpeed, 1);
		Assert.True(Bike.bikeSounds.nitro.isPlaying && Bike.bikeSounds.switchGear.isPlaying);
		Game.Do("TrackManager.BikeShift false");
		Assert.Equal(90, Bike.Settings.CurrentSpeed, 1);
		Assert.False(Bike.bikeSounds.nitro.isPlaying);
	}

	[Fact]
	public void DistanceCountsOneStepAFrameAndEverySixthSegmentShiftsTheRoadAfterACurve()
	{
		var Game = new Play();
		TrackManager Track = Ride(Game, "3");
		Transform Bike = Game.Bike.transform;
		// The bike is put 725 units past its start at z 10.
		Bike.position = new Vector3(0, Bike.position.y, 10 + 725);
		Game.Do("wait 0.02");
		Assert.Equal("0.01", Track.DistanceText.text);
		Assert.Equal("1", Track.ScoreValueText.text);
		Game.Do("wait 1");
		// 51 steps are the frame of the first wait plus the 50 frames of 0.02 seconds in one
		// second.
		Assert.Equal(51, Track.PlayerDistanceIn10s);
		Assert.Equal("51", Track.ScoreValueText.text);
		string[] Road = Engine.SceneObjects.Where(g => g.name.Contains("Road")).Select(g => g.name.TrimEnd('A', 'B') + " " + g.transform.position).OrderBy(n => n).ToArray();
		// Trailing A and B are trimmed from the road names. The curve sits at z 720, and the next
		// piece, 120 units on, is shifted 15 units in x.
		Assert.Equal(new[] { "CurvedRoad (0.00, 0.00, 720.00)", "TerrainRoad (15.00, 0.00, 840.00)" }, Road);
	}

	[Fact]
	public void OnlyABetterScoreReplacesTheModesBestButTheCoinsAreAddedAlways()
	{
		// A saved best of 100000 cannot be beaten in this mode, and Score2 belongs to another
		// mode, so neither of them should change.
		var Game = new Play(new GameData { Score1 = 100000, Score2 = 3 });
		TrackManager Track = Ride(Game, "3");
		Crash(Game);
		Game.Until(() => Track.PlayButton.gameObject.activeSelf);
		GameData Saved = Game.Saved;
		Assert.Equal(100000, Saved.Score1);
		Assert.Equal(3, Saved.Score2);
		Assert.Equal(Number(Track.ScoreValueText) / 10, Saved.TotalCash);
	}

	[Fact]
	public void TheCameraPullsInToAVehicleBehindTheBike()
	{
		var Game = new Play();
		TrackManager Track = Ride(Game, "3");
		Vector3 Above = Game.Bike.transform.position + new Vector3(0, 1, 0);
		// Away is the camera's distance from a point one unit above where the bike stood at the
		// start.
		float Away() => System.MathF.Sqrt(Sum(Camera.main.transform.position - Above));
		Assert.Equal(5, Away(), 2);
		TrafficVehicle Truck = Object.Instantiate(Track.TrafficLongVehicles[0]);
		Truck.transform.position = new Vector3(0, 1.5f, Above.z - 7);
		Game.Do("wait 0.1");
		// With the truck 7 units behind, the camera closes to 2 / cos 20°, about 2.13 units.
		Assert.Equal(2 / System.MathF.Cos(20 * System.MathF.PI / 180), Away(), 2);
	}

	static float Sum(Vector3 V) => V.x * V.x + V.y * V.y + V.z * V.z;
}
