using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SharedObjectTests
{
	// A SharedObject started by a frame, as the preload scene starts it, saving into the given folder.
	static SharedObject Started(string Folder)
	{
		Engine.Reset();
		Application.persistentDataPath = Folder;
		SharedObject Shared = new GameObject("SharedObject").AddComponent<SharedObject>();
		Engine.Frame();
		return Shared;
	}

	[Fact]
	public void SavesAndLoadsGameDataAndANewInstallStartsWithSoundMusicAndFiveOffers()
	{
		string Folder = Directory.CreateTempSubdirectory().FullName;
		SharedObject Shared = Started(Folder);
		Assert.True(Shared.GameData.IsSoundOn && Shared.GameData.IsMusicOn);
		Assert.Equal(5, Shared.GameData.TotalFreeCashAvailability);

		Shared.GameData.TotalCash = 42;
		Shared.GameData.IsMusicOn = false;
		Shared.SaveGameData();
		Assert.True(File.Exists(Path.Combine(Folder, "SavedGames.gd")));
		GameData Loaded = Started(Folder).GameData;
		Assert.Equal(42, Loaded.TotalCash);
		Assert.False(Loaded.IsMusicOn);

		// A save cut short, as by a crash while writing, can't be read: the game starts afresh.
		string Save = Path.Combine(Folder, "SavedGames.gd");
		File.WriteAllBytes(Save, File.ReadAllBytes(Save)[..100]);
		Assert.Equal(0, Started(Folder).GameData.TotalCash);
	}

	[Fact]
	public void AStoredVersionThatDiffersResetsTheOneOffOffersOnce()
	{
		string Folder = Directory.CreateTempSubdirectory().FullName;
		SharedObject Shared = Started(Folder);
		Shared.GameData.AppStoredVersion = 0;
		Shared.GameData.HasFacebookLiked = true;
		Shared.GameData.HasRatingDone = true;
		Shared.GameData.UserResponseForRateNow = 1;
		Shared.GameData.TotalFreeCashAvailability = 3;
		Shared.GameData.TotalCash = 70;
		Shared.SaveGameData();

		Shared = Started(Folder);
		Assert.False(Shared.GameData.HasFacebookLiked || Shared.GameData.HasRatingDone);
		Assert.Equal(0, Shared.GameData.UserResponseForRateNow);
		Assert.Equal(5, Shared.GameData.TotalFreeCashAvailability);
		Assert.Equal(70, Shared.GameData.TotalCash);

		// The new version is stored, so a claimed offer stays claimed at the next start.
		Shared.GameData.HasFacebookLiked = true;
		Shared.SaveGameData();
		Assert.True(Started(Folder).GameData.HasFacebookLiked);
	}

	[Fact]
	public void TheRatePopupIsDueByTheAnswerGivenAndTheDaysSinceIt()
	{
		SharedObject Shared = Started(Directory.CreateTempSubdirectory().FullName);
		bool Due(int Response, int Cash, double DaysAgo)
		{
			Shared.GameData.UserResponseForRateNow = Response;
			Shared.GameData.TotalCash = Cash;
			Shared.GameData.LastRateNowShown = DateTime.Now.AddDays(-DaysAgo);
			return Shared.CanShowRateNowPopupNow();
		}

		Assert.False(Due(0, 5, 100));
		Assert.True(Due(0, 6, 0));
		Assert.False(Due(1, 0, 29.9));
		Assert.True(Due(1, 0, 30.1));
		Assert.False(Due(2, 0, 0.9));
		Assert.True(Due(2, 0, 1.1));
		Assert.False(Due(3, 0, 2.9));
		Assert.True(Due(3, 0, 3.1));
		Assert.False(Due(4, 0, 1000));
	}
}
