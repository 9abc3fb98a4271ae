using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests
{
	// Starts the game to its main menu with the service holding the given progress; returns the ids it reports as updated.
	static List<string> Start(params AGSAchievement[] held)
	{
		AGSAchievementsClient.SignedIn = true;
		AGSAchievementsClient.SetAchievements(held);
		TestGame.Start();
		List<string> reported = new List<string>();
		AGSAchievementsClient.UpdateAchievementSucceededEvent += reported.Add;
		return reported;
	}

	static float Held(string id)
	{
		float progress = -1f;
		System.Action<List<AGSAchievement>> answer = list => progress = list.Single(a => a.id == id).progress;
		AGSAchievementsClient.RequestAchievementsSucceededEvent += answer;
		AGSAchievementsClient.RequestAchievements();
		AGSAchievementsClient.RequestAchievementsSucceededEvent -= answer;
		return progress;
	}

	static void KillInChain(int kills)
	{
		damageParams chained = new damageParams { mAttackID = 0xFEED0001 };
		for (int i = 0; i < kills; i++)
			Onslaught.Instance.CheckOnslaughtAchieved(chained);
	}

	[Fact]
	public void GameEventsMoveTheirAchievementsAndAFinishedOneIsReportedOnce()
	{
		List<string> reported = Start();
		KillInChain(11);
		// The first kill starts the chain, kills 2..9 report 0, the 10th reports 100 and the 11th nothing.
		Assert.Equal(9, reported.Count(id => id == "Onslaught"));
		Assert.Equal(100f, Held("Onslaught"));

		Onslaught.Instance.SetAchievementProgress(GameCircleAchievements.eAchievementID.kRiver, 50.0f);
		Assert.Equal(50f, Held("RiverMoorage"));
		Onslaught.Instance.ChapterComplete(2);
		Onslaught.Instance.ChapterComplete(2);
		Assert.Equal(1, reported.Count(id => id == "Chapter2"));
		Assert.Equal(100f, Held("Chapter2"));

		// A bothered beast fails Animal Lover when the player reaches its check trigger.
		Onslaught.Instance.IncrementBeastCount();
		GameObject check = new GameObject("AnimalLoverCheck");
		check.AddComponent<BoxCollider>().isTrigger = true;
		check.AddComponent<AchievementCheckTrigger>().mAchievementName = "AnimalLover";
		GameObject player = new GameObject("Amira");
		player.tag = "Player";
		player.AddComponent<CapsuleCollider>();
		player.AddComponent<Rigidbody>().isKinematic = true;
		Engine.Run(2);
		Assert.Equal(0f, Held("AnimalLover"));
	}

	[Fact]
	public void ProgressHeldAtStartIsCopiedSoAFinishedOneIsNotReportedAgain()
	{
		List<string> reported = Start(new AGSAchievement { id = "Onslaught", title = "Onslaught", progress = 100f },
			new AGSAchievement { id = "Chapter1", title = "Chapter1", progress = 100f });
		KillInChain(10);
		Onslaught.Instance.ChapterComplete(1);
		Onslaught.Instance.ChapterComplete(2);
		Assert.Equal(new[] { "Chapter2" }, reported);
	}

	[Fact]
	public void AchievementsScreenOpensFromTheMenuCallAndBackReturnsToTheMainMenu()
	{
		Start();
		Onslaught.Instance.DeactivateMainMenu();
		new GameCircleAchievements().ShowAchievements();
		Engine.Run(2);
		GameObject gui = GameObject.Find("GUI");
		Assert.True(gui.GetComponent<GameCircleAchievementsGUI>().enabled);
		Assert.Contains(GUI.LastFrameControls, c => c.TextureName == "MainScreen_02");
		Input.PressButton("Back");
		Engine.Run(2);
		Assert.False(gui.GetComponent<GameCircleAchievementsGUI>().enabled);
		Assert.Equal(new[] { "Campaign", "Options", "Credits" },
			GUI.LastFrameControls.Where(c => c.Kind == "Button").Select(c => c.StyleName).ToArray());
	}

	// The player runs to and fro on wide ground for the given seconds.
	static void RunAround(amiraController amira, float seconds)
	{
		for (int leg = 0; leg * 6f < seconds; leg++)
		{
			KeyCode key = leg % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow;
			Input.SetKey(key, true);
			Engine.Run((int)(Mathf.Min(6f, seconds - leg * 6f) / Engine.FrameTime));
			Input.SetKey(key, false);
		}
	}

	[Fact]
	public void RunnerAndRanksMoveInPlayAndTheSlotKeepsPlayingTimeAndCountsOverRuns()
	{
		string data = TestGame.NewDataFolder();
		List<string> reported = Start();
		amiraController amira = PlayerScene.Build(data);
		TestGame.Floor();
		RunAround(amira, 20f);
		Assert.InRange(Held("Runner"), 0.1f, 1f);
		Assert.Contains("BattleHardened", reported);
		// A hit sets Runner's timer back: 34 s of play without a hit would have reported 10%.
		amira.SendMessage("DamageMessage", new damageParams { mDamageAmount = 1f, mDamageFlags = damageParams.kDamageFlagNormalAttack });
		RunAround(amira, 14f);
		Assert.InRange(Held("Runner"), 0.1f, 1f);

		amira.ModifyExperience(100f);
		Assert.DoesNotContain("Recruit", reported);
		amira.ModifyExperience(150f);
		Assert.Contains("Recruit", reported);
		Assert.DoesNotContain("Lieutenant", reported);

		Onslaught.Instance.CheckRockCrusherAchieved();
		Onslaught.Instance.CheckRockCrusherAchieved();
		Onslaught.Instance.TriggerSave(null);
		float saved = Onslaught.Instance.PersistentData.GetPlayingTime(0);
		Assert.InRange(saved, 30f, 35f);

		amira = PlayerScene.Build(data);
		TestGame.Floor();
		RunAround(amira, 3f);
		Onslaught.Instance.CheckRockCrusherAchieved();
		Onslaught.Instance.TriggerSave(null);
		Assert.InRange(Onslaught.Instance.PersistentData.GetPlayingTime(0), saved + 2f, saved + 5f);
		Assert.Equal(3, Onslaught.Instance.PersistentData.GetStoneSoldierKills(0));
	}
}
