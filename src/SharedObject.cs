/*
 * Keeps one GameData object alive across scene loads, loading it from a binary save under the
 * persistent data path and writing it back on request. Start loads the save, stamps the current
 * version, then compares it with the stored version. A mismatch resets the social flags, the rate
 * response and the free cash, and saves at once. Other scripts use GameData directly or through
 * the helpers here, which map bike and track-mode enums to the integer indexes the save holds, and
 * decide when the rate prompt may appear.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SharedObject : MonoBehaviour
{
	public enum BikeModel
	{
		PULSAR,
		KARIZMA,
		RC200,
		YAMAHAR3,
		NINJA650
	}

	/// <summary>
	/// Every helper below reads or writes this object, so it has to be loaded first.
	/// </summary>
	public GameData GameData;

	public bool HasUserAuthenticatedByGPGS;

	private void Start()
	{
		HasUserAuthenticatedByGPGS = false;
		// Keeps this object across scene loads, so every scene sees the same GameData.
		DontDestroyOnLoad(this);
		// Loading comes first because it sets AppCurrentVersion, which the version check then
		// compares.
		LoadGameData();
		CheckIfNewVersion();
	}

	private void CheckIfNewVersion()
	{
		// Example: a save with AppStoredVersion 0 meets AppCurrentVersion 1, so the reset runs
		// once and the stored version then matches.
		if (GameData.AppStoredVersion != GameData.AppCurrentVersion)
		{
			GameData.AppStoredVersion = GameData.AppCurrentVersion;
			GameData.HasFacebookLiked = false;
			GameData.HasTwitterTweeted = false;
			GameData.HasRatingDone = false;
			GameData.HasGooglePlused = false;
			GameData.TotalFreeCashAvailability = 5;
			GameData.UserResponseForRateNow = 0;
			SaveGameData();
		}
	}

	public void SaveGameData()
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		// The save is written beside the last one and takes its place only once whole, so a write
		// that fails leaves the last save as it was.
		string tempPath = Application.persistentDataPath + "/SavedGames.gd.tmp";
		FileStream fileStream = File.Create(tempPath);
		try
		{
			binaryFormatter.Serialize(fileStream, GameData);
		}
		finally
		{
			fileStream.Close();
		}
		File.Move(tempPath, Application.persistentDataPath + "/SavedGames.gd", true);
	}

	public void LoadGameData()
	{
		if (File.Exists(Application.persistentDataPath + "/SavedGames.gd"))
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			FileStream fileStream = File.Open(Application.persistentDataPath + "/SavedGames.gd", FileMode.Open);
			try
			{
				GameData = (GameData)binaryFormatter.Deserialize(fileStream);
			}
			catch (Exception)
			{
				// A save cut short, or written for another form of GameData, can't be read. The
				// game starts afresh rather than leave GameData null for every scene.
				GameData = new GameData();
			}
			finally
			{
				fileStream.Close();
			}
		}
		else
		{
			GameData = new GameData();
		}
		// Set after every load, so whatever the file held here becomes 1 in memory, while
		// AppStoredVersion keeps the value read.
		GameData.AppCurrentVersion = 1;
	}

	public bool CanShowRateNowPopupNow()
	{
		DateTime now = DateTime.Now;
		// Example: with response 2 and the prompt last shown 36 hours ago, 1.5 days exceeds 1.0
		// and this returns true, but with response 3 it returns false. Any response outside 0 to 3
		// blocks the prompt.
		switch (GameData.UserResponseForRateNow)
		{
		case 0:
			return GameData.TotalCash > 5;
		case 1:
			return (now - GameData.LastRateNowShown).TotalDays > 30.0;
		case 2:
			return (now - GameData.LastRateNowShown).TotalDays > 1.0;
		case 3:
			return (now - GameData.LastRateNowShown).TotalDays > 3.0;
		default:
			return false;
		}
	}

	public void SetBikeModel(BikeModel Model)
	{
		// Indexes follow the enum's declared order, and the default only catches values cast from
		// outside the enum.
		switch (Model)
		{
		case BikeModel.PULSAR:
			GameData.BikeModelIndex = 0;
			break;
		case BikeModel.KARIZMA:
			GameData.BikeModelIndex = 1;
			break;
		case BikeModel.RC200:
			GameData.BikeModelIndex = 2;
			break;
		case BikeModel.YAMAHAR3:
			GameData.BikeModelIndex = 3;
			break;
		case BikeModel.NINJA650:
			GameData.BikeModelIndex = 4;
			break;
		default:
			GameData.BikeModelIndex = 0;
			break;
		}
	}

	public BikeModel GetBikeModel()
	{
		// An index outside 0 to 4 reads as PULSAR.
		switch (GameData.BikeModelIndex)
		{
		case 0:
			return BikeModel.PULSAR;
		case 1:
			return BikeModel.KARIZMA;
		case 2:
			return BikeModel.RC200;
		case 3:
			return BikeModel.YAMAHAR3;
		case 4:
			return BikeModel.NINJA650;
		default:
			return BikeModel.PULSAR;
		}
	}

	public void SetTrackModeIndex(TrackManager.TrackModes TrackMode)
	{
		// A mode not listed here leaves GameModeIndex unchanged.
		switch (TrackMode)
		{
		case TrackManager.TrackModes.ONE_WAY:
			GameData.GameModeIndex = 0;
			break;
		case TrackManager.TrackModes.TWO_WAY:
			GameData.GameModeIndex = 1;
			break;
		case TrackManager.TrackModes.TIME_TRIAL_1:
			GameData.GameModeIndex = 2;
			break;
		case TrackManager.TrackModes.TIME_TRIAL_2:
			GameData.GameModeIndex = 3;
			break;
		case TrackManager.TrackModes.TIME_TRIAL_3:
			GameData.GameModeIndex = 4;
			break;
		case TrackManager.TrackModes.TIME_TRIAL_4:
			GameData.GameModeIndex = 5;
			break;
		case TrackManager.TrackModes.POLICE_CHASE:
			GameData.GameModeIndex = 6;
			break;
		}
	}

	public TrackManager.TrackModes GetTrackModeIndex()
	{
		switch (GameData.GameModeIndex)
		{
		// Any index other than 1 to 6, including 0, reads as ONE_WAY.
		default:
			return TrackManager.TrackModes.ONE_WAY;
		case 1:
			return TrackManager.TrackModes.TWO_WAY;
		case 2:
			return TrackManager.TrackModes.TIME_TRIAL_1;
		case 3:
			return TrackManager.TrackModes.TIME_TRIAL_2;
		case 4:
			return TrackManager.TrackModes.TIME_TRIAL_3;
		case 5:
			return TrackManager.TrackModes.TIME_TRIAL_4;
		case 6:
			return TrackManager.TrackModes.POLICE_CHASE;
		}
	}
}
