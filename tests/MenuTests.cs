/*
 * Drives the menu scene through a Play session with commands such as button clicks, waits, the
 * back key and popup answers, then checks screens, labels, game data and console output. Each test
 * boots a fresh Play, optionally seeded with a saved GameData and an online flag. Data is the live
 * copy and Saved is reloaded from disk, so checking Saved proves that a change was written. Button
 * numbers index the buttons of the screen currently showing, so the same number leads to different
 * places depending on earlier clicks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// Presses the menu's buttons in turn, letting each screen change finish.
	static void Click(Play Game, params int[] Buttons)
	{
		foreach (int Button in Buttons)
			Game.Do("MenuController.ButtonClicked " + Button, "wait 1");
	}

	[Fact]
	public void TheLaunchScreenOpensWithTheSavedCashScoresOffersLocksAndMutes()
	{
		// Unset scores stay 0. With IsMusicOn false, only the second AudioSource is expected to be
		// muted.
		var Game = new Play(new GameData { TotalCash = 3, Score1 = 120, Score3 = 50, Score4 = 340, Score7 = 9, IsMusicOn = false });
		MenuController Menu = Game.Menu;
		Assert.Equal("LaunchCanvas", Game.Screen);
		Assert.All(Menu.CashTexts, t => Assert.Equal("3", t.text));
		Assert.Equal(new[] { "120", "0", "340", "50", "340", "0", "0", "9" }, Menu.HighScoreTexts.Select(t => t.text));
		// The save never sets the offer count, yet every label reads 5.
		Assert.All(Menu.FreeCashTexts, t => Assert.Equal("5", t.text));
		Assert.True(Menu.TimeTrialModeLockIcon.gameObject.activeSelf && Menu.PoliceChaseModeLockIcon.gameObject.activeSelf);
		Assert.All(Menu.WheelsLockIcons.Concat(Menu.BikeShiftControlLockIcons), i => Assert.True(i.gameObject.activeSelf));
		AudioSource[] Sources = Menu.GetComponents<AudioSource>();
		Assert.False(Sources[0].mute);
		Assert.True(Sources[1].mute);

		// Mathf.Repeat wraps the difference into 0..360, so a turn from 350 to 20 degrees gives
		// -330, which reads as 30. The model is expected to turn about 30 degrees a second,
		// checked to one decimal place.
		float Turned = Menu.YamahaR3OnLaunchScene.transform.eulerAngles.y;
		Game.Do("wait 1");
		Assert.Equal(30, Mathf.Repeat(Menu.YamahaR3OnLaunchScene.transform.eulerAngles.y - Turned, 360), 1);
	}

	[Fact]
	public void ButtonsAndTheBackKeySlideBetweenScreensAndBackOnLaunchQuits()
	{
		var Game = new Play();
		MenuController Menu = Game.Menu;
		Game.Do("MenuController.ButtonClicked 0");
		// Right after the click the launch menu is sliding off to the right. After 0.3 s the
		// garage shows while its fourth menu is still off to the left, and one more second settles
		// every garage menu at x 0.
		Assert.True(Menu.LaunchMenus[0].transform.localPosition.x > 0);
		Game.Do("wait 0.3");
		Assert.Equal("GarageCanvas", Game.Screen);
		Assert.True(Menu.GarageMenus[3].transform.localPosition.x < 0);
		Game.Do("wait 1");
		Assert.All(Menu.GarageMenus, m => Assert.Equal(0, m.transform.localPosition.x, 3));

		// Each inner array is one click, and the screen is recorded after it settles, so Garage 2
		// goes to Mode, Mode 2 comes back, and so on.
		string[] Seen = new[] { new[] { 2 }, new[] { 2 }, new[] { 0 }, new[] { 0 }, new[] { 1 }, new[] { 0 } }.Select(b => { Click(Game, b); return Game.Screen; }).ToArray();
		Assert.Equal(new[] { "ModeCanvas", "GarageCanvas", "WheelsCanvas", "GarageCanvas", "FreeCashCanvas", "GarageCanvas" }, Seen);
		Game.Do("back", "wait 1");
		Assert.Equal("LaunchCanvas", Game.Screen);
		Click(Game, 1);
		Assert.Equal("SettingsCanvas", Game.Screen);
		Game.Do("back", "wait 1");
		Assert.Equal("LaunchCanvas", Game.Screen);
		// Back from any other screen returns to Launch, and only back on Launch sets
		// Engine.HasQuit.
		Assert.False(Engine.HasQuit);
		Game.Do("back");
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void SettingsToggleAreSavedAndRelabelTheirButtons()
	{
		var Game = new Play();
		MenuController Menu = Game.Menu;
		Click(Game, 1);
		Assert.Equal("STEERING - CTRL", Menu.SteeringTypeText.text);
		Click(Game, 0);
		Assert.Equal("STEERING - TILT", Menu.SteeringTypeText.text);
		// Saved reloads the file, so this shows that the toggle was saved, not just changed in
		// memory.
		Assert.True(Game.Saved.IsTiltEnabled);
		Click(Game, 1);
		Assert.Equal("MUSIC - OFF", Menu.MusicText.text);
		Assert.False(Game.Saved.IsMusicOn);
		Click(Game, 2);
		Assert.Equal("SOUND - OFF", Menu.SoundText.text);
		Assert.False(Game.Saved.IsSoundOn);
		Assert.Equal("MusicOff", Menu.MusicButton.GetComponent<UnityEngine.UI.Image>().overrideSprite.name);
		// With music and sound both off, every AudioSource on the menu is muted.
		Assert.True(Menu.GetComponents<AudioSource>().All(s => s.mute));
	}

	[Fact]
	public void TheGarageBrowsesFiveBikesAndAnUnlockedOneBecomesTheRiddenOne()
	{
		var Game = new Play(new GameData { TotalCash = 50 });
		MenuController Menu = Game.Menu;
		// Button 4 steps back from bike 0 and wraps to bike 4, which is locked. Pressing 5 twice
		// then steps 4 to 0 to 1, which shows 110 KMPH while the ridden index stays 0.
		Click(Game, 0, 4);
		Assert.Equal("160 KMPH", Menu.BikeTopSpeedText.text);
		Assert.Equal(Menu.BikeColors[4], Menu.BikeDetailBanner.color);
		Assert.True(Menu.BikeLockIcon.gameObject.activeSelf && Menu.BikeObjects[4].activeSelf);
		Click(Game, 5, 5);
		Assert.Equal("110 KMPH", Menu.BikeTopSpeedText.text);
		Assert.Equal(0, Game.Data.BikeModelIndex);

		Game.Do("MenuController.BikeUnlockButtonClicked", "answer YES");
		Assert.Equal(1, Game.Data.BikeModelIndex);
		Assert.False(Menu.BikeLockIcon.gameObject.activeSelf);
		// Browsing onto locked bike 2 puts the ridden index back to 0, and stepping back onto the
		// bought bike 1 makes it ridden again.
		Click(Game, 5);
		Assert.Equal(0, Game.Data.BikeModelIndex);
		Click(Game, 4);
		Assert.Equal(1, Game.Data.BikeModelIndex);
		Assert.True(Menu.BikeObjects[1].activeSelf && !Menu.BikeObjects[2].activeSelf);
	}

	[Fact]
	public void BuyingWithCashAsksToConfirmAndOnlyYesTakesThePriceUnlocksAndSaves()
	{
		var Game = new Play(new GameData { TotalCash = 150 });
		MenuController Menu = Game.Menu;
		Click(Game, 0, 2, 0);
		Assert.Contains("[Confirm Your Purchase] Are you sure want to buy 'Bike Shift Control' with the price of 100?", Game.Output);
		// NO leaves both the cash and the feature unchanged. YES on a second ask takes 150 - 100 =
		// 50 and saves it.
		Game.Do("answer NO");
		Assert.Equal(150, Game.Data.TotalCash);
		Assert.False(Game.Data.IsBikeShiftingEnabled);

		Click(Game, 0);
		Game.Do("answer YES");
		Assert.Equal(50, Game.Saved.TotalCash);
		Assert.True(Game.Saved.IsBikeShiftingEnabled);
		Assert.All(Menu.BikeShiftControlLockIcons, i => Assert.False(i.gameObject.activeSelf));
		Assert.All(Menu.CashTexts, t => Assert.Equal("50", t.text));

		// 50 is below the $100 price, so only the Not Enough Cash message appears and the confirm
		// count stays at 2.
		Click(Game, 5);
		Assert.Contains("[Not Enough Cash] You require minimum $100 to purchase 'Time Trial Level'.", Game.Output);
		Assert.Equal(2, Game.Output.Split("[Confirm Your Purchase]").Length - 1);
	}

	[Fact]
	public void BoughtShiftControlIsToggledOnAndOffByItsButtons()
	{
		var Game = new Play(new GameData { TotalCash = 100 });
		// Exactly 100 buys shift control. Buying leaves it inactive, and each later press of 5
		// flips it and swaps every button's sprite.
		Click(Game, 0, 0, 5);
		Game.Do("answer YES");
		Assert.False(Game.Data.IsBikeShiftingActive);
		Click(Game, 5);
		Assert.True(Game.Saved.IsBikeShiftingActive);
		Assert.All(Game.Menu.BikeShiftModeButtonImages, i => Assert.Equal("ShiftControlOn", i.overrideSprite.name));
		Click(Game, 5);
		Assert.False(Game.Saved.IsBikeShiftingActive);
		Assert.Equal("ShiftControlOff", Game.Menu.BikeShiftModeButtonImages[2].overrideSprite.name);
	}

	[Fact]
	public void RideStartsTheGameSceneInTheModeWithTheChosenBike()
	{
		var Game = new Play(new GameData { TotalCash = 50 });
		Click(Game, 0, 5);
		Game.Do("MenuController.BikeUnlockButtonClicked", "answer YES");
		// Buying bike 1 for 50, then Mode button 4 starts the two-way track. The menu object is
		// gone, and the ridden bike's top speed matches its 110 KMPH label.
		Click(Game, 2, 4);
		Assert.Null(Game.Menu);
		Assert.NotNull(Game.Track);
		Assert.Equal(TrackManager.TrackModes.TWO_WAY, Find<SharedObject>().GetTrackModeIndex());
		Assert.Equal(110, Game.Bike.Settings.TopSpeed);
	}

	static T Find<T>() where T : Component => Play.Find<T>();

	[Fact]
	public void FreeCashOffersPayOnceAndOnlyWithAConnection()
	{
		// Play points the HTTP proxy at loopback port 9, so the connection check fails and no cash
		// is paid.
		var Offline = new Play();
		Click(Offline, 0, 1, 1);
		Assert.Contains("[Network Problem]", Offline.Output);
		Assert.Equal(0, Offline.Data.TotalCash);

		var Game = new Play(Online: true);
		// Seven offer presses pay five times, 50 + 50 + 50 + 10 + 100 = 260. The counter falls
		// from 5 to 1, and repeated presses get the already-availed messages.
		Click(Game, 0, 1, 1, 1, 2, 3, 4, 4, 5);
		Assert.Contains("OpenURL fb://", Game.Output);
		Assert.Contains("[Sorry] You have already availed the offer!", Game.Output);
		Assert.Contains("Interstitial ad shown", Game.Output);
		Assert.Contains("[Sorry] You have availed the offer, try again next time", Game.Output);
		Assert.Equal(50 + 50 + 50 + 10 + 100, Game.Saved.TotalCash);
		Assert.All(Game.Menu.FreeCashTexts, t => Assert.Equal("1", t.text));
		Assert.False(Game.Menu.FacebookTexts[1].gameObject.activeSelf);
	}

	[Fact]
	public void TheRatePopupRecordsTheAnswerAndPaysTheBonusOnce()
	{
		var Game = new Play(new GameData { TotalCash = 6 });
		// A response of 0 with more than 5 cash makes the popup due at boot.
		Assert.Contains("[Like this game?]", Game.Output);
		Game.Do("answer DECLINED");
		Assert.Equal(2, Game.Saved.UserResponseForRateNow);
		Game.Do("MenuController.ButtonClicked 7", "answer REMIND");
		Assert.Equal(3, Game.Saved.UserResponseForRateNow);
		// Button 7 reopens the popup. RATED is answered twice but pays 100 once, so 6 + 100 = 106.
		Game.Do("MenuController.ButtonClicked 7", "answer RATED", "MenuController.ButtonClicked 7", "answer RATED");
		Assert.Equal(106, Game.Saved.TotalCash);
		Assert.Equal(1, Game.Saved.UserResponseForRateNow);
		Assert.Contains("OpenURL market://", Game.Output);
	}

	[Fact]
	public void LinksOpenAndTheFeedbackMailIsEscaped()
	{
		var Game = new Play();
		Game.Do("MenuController.ButtonClicked 3", "MenuController.ButtonClicked 4", "MenuController.ButtonClicked 5", "MenuController.ButtonClicked 6", "MenuController.ButtonClicked 11");
		string[] Opened = Game.Output.Split('\n').Where(l => l.StartsWith("OpenURL ")).ToArray();
		// Splitting on space and colon keeps just the scheme, so the buttons open in the order fb,
		// twitter, https, mailto, market.
		Assert.Equal(new[] { "fb", "twitter", "https", "mailto", "market" }, Opened.Select(l => l.Split(' ', ':')[1]));
		// Subject and body hold no raw spaces or plus signs: a space is %20 and the body ends in
		// an encoded CRLF.
		Assert.Matches(@"^OpenURL mailto:\S+\?subject=[^ +]+%20[^ +]+&body=[^ +]+%0D%0A\s*$", Opened[3]);
	}

	[Fact]
	public void PlayGamesSignsInAtStartAndThenOpensAchievementsAndLeaderboard()
	{
		var Game = new Play();
		// Sign-in happens during boot, so button 8 only reports that the player is already logged
		// in.
		Assert.True(Find<SharedObject>().HasUserAuthenticatedByGPGS);
		Game.Do("MenuController.ButtonClicked 8", "MenuController.ButtonClicked 9", "MenuController.ButtonClicked 10");
		Assert.Contains("You are already logged in!", Game.Output);
		Assert.Contains("Achievements:", Game.Output);
		Assert.Contains("Leaderboard LEADERBOARD_ID_PLACEHOLDER: no score", Game.Output);
	}
}
