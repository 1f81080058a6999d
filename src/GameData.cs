/*
 * Holds a player's saved game state as public fields in one class marked [Serializable]: seven
 * score slots, cash, sound and mode toggles, bike and wheel unlocks, social and rating flags, and
 * two version numbers. The constructor sets the starting defaults.
 */
using System;

[Serializable]
public class GameData
{
	public int Score1;

	public int Score2;

	public int Score3;

	public int Score4;

	public int Score5;

	public int Score6;

	public int Score7;

	public int TotalCash;

	public bool IsSoundOn;

	public bool IsMusicOn;

	public bool IsTiltEnabled;

	public bool IsNightModeEnabled;

	public bool IsNightModeActive;

	public bool IsBikeShiftingEnabled;

	public bool IsBikeShiftingActive;

	public bool IsCruiseEnabled;

	public bool IsCruiseActive;

	public bool IsPoliceChaseModeEnabled;

	public bool IsTimeTrialModeEnabled;

	public bool IsBike2Unlocked;

	public bool IsBike3Unlocked;

	public bool IsBike4Unlocked;

	public bool IsBike5Unlocked;

	public int PlayerBikeIndex;

	public bool IsWheel2Unlocked;

	public bool IsWheel3Unlocked;

	public bool IsWheel4Unlocked;

	public bool IsWheel5Unlocked;

	public int TotalFreeCashAvailability;

	public bool HasFacebookLiked;

	public bool HasTwitterTweeted;

	public bool HasGooglePlused;

	public bool HasRatingDone;

	public bool HasPoliceChaseEnabled;

	public bool HasTimeTrialEnabled;

	public int BikeModelIndex;

	public int GameModeIndex;

	public DateTime LastRateNowShown;

	public int UserResponseForRateNow;

	public int PlayerTotalDistanceTraveled;

	public int AppStoredVersion;

	/// <summary>
	/// The initializer sets this to 1 before the constructor body runs, while AppStoredVersion
	/// starts at 0.
	/// </summary>
	public int AppCurrentVersion = 1;

	/// <summary>
	/// Fields left unassigned keep the C# defaults: false for bools, 0 for ints, and
	/// DateTime.MinValue for LastRateNowShown.
	/// </summary>
	public GameData()
	{
		IsSoundOn = true;
		IsMusicOn = true;
		IsTiltEnabled = false;
		UserResponseForRateNow = 0;
		TotalCash = 0;
		// A new player starts with 5 here, unlike the other counters, which start at 0.
		TotalFreeCashAvailability = 5;
		PlayerTotalDistanceTraveled = 0;
	}
}
