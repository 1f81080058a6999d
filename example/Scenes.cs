// The engine's part: builds in code what the Preload, MenuScene and GameScene scenes hold, only what the
// scripts look up or use. Art is a blank placeholder: a named Sprite, AudioClip or Color.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds one builder method per scene. Host.Boot calls Register before its first LoadScene, so
/// "Preload" and "MenuScene" are in Engine.Scenes by the time they are loaded. Objects are found by
/// their component types, so the names given here only label what Host's show command prints.
/// </summary>
public static class Scenes
{
	// The layer of traffic, which the camera's line of sight looks for.
	const int TrafficLayer = 8;

	public static void Register()
	{
		// The builder methods themselves are stored, not their results.
		Engine.Scenes["Preload"] = Preload;
		Engine.Scenes["MenuScene"] = Menu;
		Engine.Scenes["GameScene"] = Game;
	}

	/// <summary>
	/// With no parent given, SetParent(null) leaves the object at the root of the scene.
	/// </summary>
	static GameObject Make(string Name, Transform Parent = null)
	{
		var Item = new GameObject(Name);
		Item.transform.SetParent(Parent);
		return Item;
	}

	/// <summary>
	/// A label's text starts blank unless given, for the menu and track scripts to fill in.
	/// </summary>
	static Text Label(string Name, Transform Parent, string Value = "")
	{
		Text Item = Make(Name, Parent).AddComponent<Text>();
		Item.text = Value;
		return Item;
	}

	/// <summary>
	/// The sprite takes the object's name, so Host's show prints that name in brackets until a
	/// script sets overrideSprite.
	/// </summary>
	static Image Picture(string Name, Transform Parent)
	{
		Image Item = Make(Name, Parent).AddComponent<Image>();
		Item.sprite = new Sprite(Name);
		return Item;
	}

	// Labelled buttons in the order a menu array holds them, each 100 units below the last.
	static GameObject[] Buttons(Transform Parent, params string[] Names)
	{
		// Each button's text is its own name. For "PLAY", "SHARE", "SETTINGS" the y positions come
		// out 0, -100 and -200.
		GameObject[] Items = Names.Select(n => Label(n, Parent, n).gameObject).ToArray();
		for (int i = 0; i < Items.Length; i++)
			Items[i].transform.localPosition = new Vector3(0, -100 * i, 0);
		return Items;
	}

	/// <summary>
	/// The caption is a child named after the toggle plus "Text", for example "SteeringButtonText".
	/// The out parameter lets the caller store it straight into a menu field.
	/// </summary>
	static GameObject Toggle(string Name, Transform Parent, out Text Caption)
	{
		Image Item = Picture(Name, Parent);
		Caption = Label(Name + "Text", Item.transform);
		return Item.gameObject;
	}

	static void Preload()
	{
		GameObject Shared = Make("SharedObject");
		Shared.tag = "SharedObject";
		Shared.AddComponent<SharedObject>();
	}

	static void Menu()
	{
		GameObject Root = Make("MenuController");
		MenuController Menu = Root.AddComponent<MenuController>();
		// Effects first, music second.
		Root.AddComponent<AudioSource>();
		Root.AddComponent<AudioSource>().clip = new AudioClip("MenuMusic");
		Menu.MenuSounds = new[] { new AudioClip("Click"), new AudioClip("Toggle") };

		// The chained assignment sets the controller's field and the local in one step, and later
		// calls build under that local.
		Transform Launch = Menu.LaunchCanvas = Make("LaunchCanvas").transform;
		Menu.LaunchMenus = Buttons(Launch, "PLAY", "SHARE", "SETTINGS");
		// Eight blank labels, in this order, all parented to the launch canvas.
		Menu.HighScoreTexts = new[] { "OneWayBest", "TwoWayBest", "TimeTrialBest", "TimeTrial1Best", "TimeTrial2Best", "TimeTrial3Best", "TimeTrial4Best", "PoliceChaseBest" }.Select(n => Label(n, Launch)).ToArray();
		Menu.YamahaR3OnLaunchScene = Make("LaunchShowcaseBike");
		Menu.YamahaR3OnLaunchScene.AddComponent<KunaiRotation>().ySpeed = 30;

		Transform Settings = Menu.SettingsCanvas = Make("SettingsCanvas").transform;
		Menu.SteeringButton = Toggle("SteeringButton", Settings, out Menu.SteeringTypeText);
		Menu.MusicButton = Toggle("MusicButton", Settings, out Menu.MusicText);
		Menu.SoundButton = Toggle("SoundButton", Settings, out Menu.SoundText);
		// The three toggles come first, then BACK. Buttons returns a one-element array here, so
		// [0] is that button, placed at y 0.
		Menu.SettingsMenus = new[] { Menu.SteeringButton, Menu.MusicButton, Menu.SoundButton, Buttons(Settings, "BACK")[0] };
		Menu.SteeringTilt = new Sprite("SteeringTilt");
		Menu.SteeringControl = new Sprite("SteeringControl");
		Menu.MusicOn = new Sprite("MusicOn");
		Menu.MusicOff = new Sprite("MusicOff");
		Menu.SoundOn = new Sprite("SoundOn");
		Menu.SoundOff = new Sprite("SoundOff");

		Transform Garage = Menu.GarageCanvas = Make("GarageCanvas").transform;
		Menu.GarageMenus = Buttons(Garage, "WHEELS", "FREE CASH", "RIDE", "BACK");
		Menu.BikeDetailBanner = Picture("BikeDetailBanner", Garage);
		// These starting values match the first bike. TopSpeeds[0] in Game is 90, the same as
		// BikeSettings' default.
		Menu.BikeEngineCCText = Label("EngineCC", Garage, "150");
		Menu.BikeTopSpeedText = Label("TopSpeed", Garage, "90 KMPH");
		Menu.BikeHandlingText = Label("Handling", Garage, "1000");
		Menu.BikeLockIcon = Picture("BikeLock", Garage).transform;
		// The lock starts hidden.
		Menu.BikeLockIcon.gameObject.SetActive(false);
		Menu.BikeColors = new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(1, 0.5f, 0), new Color(0, 0, 0), new Color(0, 1, 0) };
		Menu.BikesOnGarageScene = Make("GarageShowcase");
		// Range(1, 5) yields 1 to 5, giving GarageBike1 to GarageBike5 under the showcase: one
		// object per colour and per top speed in Game.
		Menu.BikeObjects = Enumerable.Range(1, 5).Select(i => Make("GarageBike" + i, Menu.BikesOnGarageScene.transform)).ToArray();

		// The mode, wheels and time trial screens each hold a shift control toggle with its lock icon,
		// then the free cash button, then the back button.
		Transform Mode = Menu.ModeCanvas = Make("ModeCanvas").transform;
		Transform Wheels = Menu.WheelsCanvas = Make("WheelsCanvas").transform;
		Transform TimeTrial = Menu.TimeTrialCanvas = Make("TimeTrialCanvas").transform;
		Transform[] Shifting = { Mode, Wheels, TimeTrial };
		// One ShiftControl picture per canvas, so index 0 is Mode, 1 is Wheels and 2 is TimeTrial.
		// Each lock icon is a child of its toggle.
		Menu.BikeShiftModeButtonImages = Shifting.Select(c => Picture("ShiftControl", c)).ToArray();
		Menu.BikeShiftControlLockIcons = Menu.BikeShiftModeButtonImages.Select(i => Picture("ShiftControlLock", i.transform).transform).ToArray();
		Menu.BikeShiftModeOn = new Sprite("ShiftControlOn");
		Menu.BikeShiftModeOff = new Sprite("ShiftControlOff");
		// The positions are set inside Buttons before Prepend, so FREE CASH sits at y 0 and BACK
		// at -100. The toggle keeps its default place and becomes element 0: [ShiftControl, FREE
		// CASH, BACK].
		Menu.ModeMenus = Buttons(Mode, "FREE CASH", "BACK").Prepend(Menu.BikeShiftModeButtonImages[0].gameObject).ToArray();
		Menu.WheelMenus = Buttons(Wheels, "FREE CASH", "BACK").Prepend(Menu.BikeShiftModeButtonImages[1].gameObject).ToArray();
		Menu.TimeTrialMenus = Buttons(TimeTrial, "FREE CASH", "BACK").Prepend(Menu.BikeShiftModeButtonImages[2].gameObject).ToArray();
		Menu.TimeTrialModeLockIcon = Picture("TimeTrialLock", Mode).transform;
		Menu.PoliceChaseModeLockIcon = Picture("PoliceChaseLock", Mode).transform;
		// Range(2, 4) yields 2, 3, 4 and 5, giving Wheel2Lock to Wheel5Lock. Wheel 1 has no lock
		// icon.
		Menu.WheelsLockIcons = Enumerable.Range(2, 4).Select(i => Picture("Wheel" + i + "Lock", Wheels).transform).ToArray();

		Transform FreeCash = Menu.FreeCashCanvas = Make("FreeCashCanvas").transform;
		Menu.FreeCashMenus = Buttons(FreeCash, "BACK");
		// Each offer pairs a name label with its bonus label, in that order.
		Menu.FacebookTexts = new[] { Label("Facebook", FreeCash, "FACEBOOK"), Label("FacebookBonus", FreeCash, "+50") };
		Menu.TwitterTexts = new[] { Label("Twitter", FreeCash, "TWITTER"), Label("TwitterBonus", FreeCash, "+50") };
		Menu.GooglePlusTexts = new[] { Label("GooglePlus", FreeCash, "GOOGLE+"), Label("GooglePlusBonus", FreeCash, "+50") };
		Menu.RatingTexts = new[] { Label("Rating", FreeCash, "RATE US"), Label("RatingBonus", FreeCash, "+100") };

		// Six labels all named "Cash", one per canvas in this order. Show lists each of them
		// separately.
		Menu.CashTexts = new[] { Launch, Garage, Mode, Wheels, TimeTrial, FreeCash }.Select(c => Label("Cash", c)).ToArray();
		// Only the launch and free cash canvases carry the offers label.
		Menu.FreeCashTexts = new[] { Launch, FreeCash }.Select(c => Label("FreeCashOffers", c)).ToArray();
	}

	static void Game()
	{
		GameObject Root = Make("TrackManager");
		TrackManager Track = Root.AddComponent<TrackManager>();
		// Music first, effects (the horn) second.
		Root.AddComponent<AudioSource>().clip = new AudioClip("GameMusic");
		Root.AddComponent<AudioSource>().clip = new AudioClip("Horn");

		GameObject Eye = Make("MainCamera");
		Eye.tag = "MainCamera";
		Eye.AddComponent<Camera>();
		// 1 << 8 is 256, a mask selecting only layer 8, which Vehicle puts on every traffic
		// prefab.
		Eye.AddComponent<BikeCamera>().lineOfSightMask = new LayerMask { value = 1 << TrafficLayer };

		Transform Hud = Make("HUD").transform;
		Track.DistanceText = Label("Distance", Hud);
		Track.SpeedText = Label("Speed", Hud);
		Track.ScoreValueText = Label("Score", Hud);
		Track.CloseCallValueText = Label("CloseCalls", Hud);
		Track.TotalCoinsText = Label("TotalCoins", Hud);
		Track.TimeCounterPanel = Make("TimeCounterPanel", Hud).transform;
		Track.TimeCounterText = Label("TimeLeft", Track.TimeCounterPanel);
		Track.PlayPauseImage = Picture("PlayPause", Hud);
		Track.PlayIcon = new Sprite("PlayIcon");
		// The chained assignment makes the starting sprite the same object as PauseIcon, so the
		// HUD begins showing the pause icon.
		Track.PauseIcon = Track.PlayPauseImage.sprite = new Sprite("PauseIcon");
		Track.StartText = Label("Countdown", Hud);
		Track.PauseText = Label("Paused", Hud, "PAUSED");
		Track.PauseText.gameObject.SetActive(false);
		Track.GameOverText = Label("GameOverTitle", Hud, "GAME OVER");
		Track.CongratsText = Label("CongratsTitle", Hud, "CONGRATULATIONS");
		Track.GameOverPad = Make("GameOverPad", Hud).transform;
		Track.CoinsText = Label("Coins", Track.GameOverPad);
		Track.HomeButton = Picture("Home", Hud).transform;
		// Home and PlayAgain sit side by side, at x -100 and +100, both at y -200.
		Track.HomeButton.localPosition = new Vector3(-100, -200, 0);
		Track.PlayButton = Picture("PlayAgain", Hud).transform;
		Track.PlayButton.localPosition = new Vector3(100, -200, 0);
		Track.ShiftButton = Picture("Shift", Hud).transform;
		Track.PedalsAGroup = Picture("ButtonPedals", Hud).transform;
		Track.PedalsBGroup = Picture("TiltPedals", Hud).transform;

		// The top speeds the garage lists for the five bikes, in km/h.
		float[] TopSpeeds = { 90, 110, 125, 140, 160 };
		// The index names the bikes Bike1 to Bike5 and pairs them with speeds 90 to 160 in order.
		Track.BikePrefabs = TopSpeeds.Select((Speed, i) => Bike("Bike" + (i + 1), Speed)).ToArray();
		Track.PlayerBufferDistance = 10;
		Track.NormalTrackPrefabs = Pieces("Road");
		Track.CurveTrackPrefabs = Pieces("CurvedRoad");
		Track.TerrainTrackPrefabs = Pieces("TerrainRoad");

		// Four lanes 3.5 units wide, two each way; long vehicles keep to the outer lanes.
		Track.TrafficVehicles = new[] { Vehicle("Car", 2, 1.5f, 4), Vehicle("Van", 2, 2, 5) };
		Track.TrafficLongVehicles = new[] { Vehicle("Truck", 2.5f, 3, 10), Vehicle("Bus", 2.5f, 3, 12) };
		Track.Barricade = Vehicle("Barricade", 3, 1, 1);
		// Lane centres for 3.5-unit lanes around x = 0: 3.5 / 2 = 1.75 for the inner lanes and
		// 1.75 + 3.5 = 5.25 for the outer ones.
		Track.VehicleSpawnXCoordinates = new[] { -5.25f, -1.75f, 1.75f, 5.25f };
		Track.VehicleLongSpawnXCoordinates = new[] { -5.25f, 5.25f };
		// Gaps between spawns range from 40 to 80 units.
		Track.SpawnIntervalMinDistance = 40;
		Track.SpawnIntervalMaxDistance = 80;
	}

	static GameObject Bike(string Name, float TopSpeed)
	{
		GameObject Item = Make(Name);
		// Raised by half the collider's 1.2 height, so the collider's bottom rests at y = 0.
		Item.transform.position = new Vector3(0, 0.6f, 0);
		// BikeControl's LengthInWorldSize and WidthInWorldSize read this size, giving 2 and 0.8.
		Item.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.2f, 2);
		BikeControl Control = Item.AddComponent<BikeControl>();
		Control.Settings = new BikeControl.BikeSettings { TopSpeed = TopSpeed };
		// The engine sound is the first of the bike's four AudioSources, then crash, nitro and
		// gear change.
		Control.AudioSource = Item.AddComponent<AudioSource>();
		Control.bikeSounds = new BikeControl.BikeSounds { lowCrash = Item.AddComponent<AudioSource>(), nitro = Item.AddComponent<AudioSource>(), switchGear = Item.AddComponent<AudioSource>() };
		Control.BikeRacer = Make("Rider", Item.transform).transform;
		return Engine.Prefab(Item);
	}

	static TrafficVehicle Vehicle(string Name, float Width, float Height, float Length)
	{
		GameObject Item = Make(Name);
		Item.layer = TrafficLayer;
		// Raised by half its height so it stands on y = 0. A car of height 1.5 sits at 0.75.
		Item.transform.position = new Vector3(0, Height / 2, 0);
		Item.AddComponent<BoxCollider>().size = new Vector3(Width, Height, Length);
		return Engine.Prefab(Item.AddComponent<TrafficVehicle>());
	}

	/// <summary>
	/// Each kind gets two pieces, suffixed A and B, for example RoadA and RoadB.
	/// </summary>
	static Transform[] Pieces(string Name) => new[] { Engine.Prefab(Make(Name + "A").transform), Engine.Prefab(Make(Name + "B").transform) };
}
