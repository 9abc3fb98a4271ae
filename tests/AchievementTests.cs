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

	// The region's barrier where the player stands: the next region is loaded and starts.
	static void CrossTheRegionBarrier(amiraController amira, string next)
	{
		GameObject barrier = new GameObject("RegionBarrier");
		barrier.transform.parent = GameObject.FindWithTag("Region").transform;
		barrier.transform.position = amira.transform.position;
		barrier.AddComponent<BoxCollider>().isTrigger = true;
		barrier.AddComponent<loadRegionBarrier>();
		PlayerScene.Region(next);
	}

	[Fact]
	public void RunnerAndRanksMoveInPlayAndTheSlotKeepsPlayingTimeAndCountsOverRuns()
	{
		string data = TestGame.NewDataFolder();
		List<string> reported = Start();
		amiraController amira = PlayerScene.Build(data, 2);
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

		// A stone soldier dies in region 1; the save at region 2's start holds the kill and the time played.
		enemyController stone = PlayerScene.Soldier(amira.transform.position + new Vector3(0f, 0f, 2f));
		stone.gameObject.name = "StoneSoldier";
		Engine.Run(15);
		stone.SendMessage("DamageMessage", new damageParams { mDamageAmount = 1000f, mDamageFlags = damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagGroundAttack, mDamageDirection = Vector3.forward });
		Engine.Run(5);
		Assert.Equal(0f, stone.Health);
		RunAround(amira, 3f);
		CrossTheRegionBarrier(amira, "chapter1_Region2");
		CharacterPersistentData slot = Onslaught.Instance.PersistentData.mCharacters[0];
		Assert.Equal("chapter1_Region2", slot.mRegion);
		float saved = slot.mPlayingTime;
		Assert.InRange(saved, 33f, 38f);
		Assert.Equal(1, slot.mSoldierKills);

		// The chapter completes; Continue: chapter 2's first save still holds them.
		Onslaught.Instance.ActiveChapter.ChapterComplete();
		Engine.Run(300);
		TestGame.Press("Select");
		PlayerScene.Chapter("chapter2", 2);
		slot = Onslaught.Instance.PersistentData.mCharacters[0];
		Assert.Equal("chapter2_Region1", slot.mRegion);
		Assert.InRange(slot.mPlayingTime, saved, saved + 6f);
		Assert.Equal(1, slot.mSoldierKills);
		saved = slot.mPlayingTime;

		// A new run on the same data folder goes on from them.
		amira = PlayerScene.Build(data, 2);
		TestGame.Floor();
		RunAround(amira, 3f);
		Onslaught.Instance.CheckRockCrusherAchieved();
		CrossTheRegionBarrier(amira, "chapter2_Region2");
		Assert.InRange(Onslaught.Instance.PersistentData.GetPlayingTime(0), saved + 2f, saved + 5f);
		Assert.Equal(2, Onslaught.Instance.PersistentData.GetStoneSoldierKills(0));
	}
}
