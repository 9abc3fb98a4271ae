using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

// A chapter's scene as its file would hold it, built on the first scene after Campaign asked for chapter1: the root
// (tag Chapter) with chapterBase, its loader and children (the HUD, the actor instantiator that spawns the player and
// her sword from their prefabs), the pools; and, when the loader asks for it, the region with its checkpoints.
static class PlayerScene
{
	// Prefabs sit under an inactive holder, out of the scene, as assets do: their clones wake when instantiated.
	static GameObject sPrefabs;

	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = sPrefabs.transform;
		return go;
	}


	// A clip for each name, with the events its handler takes: an attack opens the sword's damage window, then its
	// combo window (an interrupt of equal priority).
	static void AddClips(Animation animation, IEnumerable<string> names, float length)
	{
		foreach (string name in names)
		{
			AnimationClip clip = new AnimationClip(name, name == "DEATH" ? 1f : length);
			if (name.StartsWith("ATTACK"))
			{
				clip.AddEvent(new AnimationEvent { time = 0.1f, functionName = "OnDamageStartEvent" });
				clip.AddEvent(new AnimationEvent { time = 0.25f, functionName = "OnDamageEndEvent" });
				clip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "OnInterruptableStartEvent", intParameter = (int)BaseAction.eInterruptType.kEqual });
				clip.AddEvent(new AnimationEvent { time = 0.55f, functionName = "OnInterruptableEndEvent" });
			}
			animation.AddClip(clip, name);
		}
	}

	static IEnumerable<string> Names(System.Type holder)
	{
		return holder.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(null)).Distinct();
	}

	// Amira's prefab: the components amiraController reads, the model child (named as the prefab) with its rig, the
	// camera attach point, the Animation with her clips, and the handler of their events.
	static void Amira()
	{
		GameObject amira = Prefab("Amira_Costume2");
		amira.AddComponent<CharacterController>().center = Vector3.up;
		amira.AddComponent<AudioSource>();
		amira.AddComponent<AudioManager>();
		amira.AddComponent<EffectManager>();
		amira.AddComponent<characterStats>();
		amira.AddComponent<InventoryManager>();
		amira.AddComponent<amiraController>().mPelvisAttachPointName = "A:CATRigHub001_A";
		GameObject model = Child("Amira_Costume2", amira);
		GameObject bone = model;
		foreach (string name in amiraController.BoneNames.WeaponAttach.Split('/')) bone = Child(name, bone);
		bone.transform.localPosition = new Vector3(0f, 0f, 0.8f);
		model.transform.Find("A:Dummy_Compensator/A:CATRigHub001_A").localPosition = Vector3.up;
		Child(amiraController.BoneNames.CameraAttach, model);
		AddClips(model.AddComponent<Animation>(), Names(typeof(amiraController.AnimationIds)), 0.7f);
		model.AddComponent<AnimationController>();
		model.AddComponent<AmiraEventHandler>();

		// Her sword: the weapon's trigger, a reach in front of the hand, and its trail manager.
		GameObject sword = Prefab("Amira_Sword_02");
		BoxCollider blade = sword.AddComponent<BoxCollider>();
		blade.isTrigger = true;
		blade.center = new Vector3(0f, 0f, 1f);
		blade.size = new Vector3(0.3f, 0.3f, 2f);
		sword.AddComponent<WeaponController>();
		Child("Trails", sword).AddComponent<WeaponTrailManager>().trailPrefabs = new List<GameObject>();
		Onslaught.Instance.ResourceManager.AddResource(amira);
		Onslaught.Instance.ResourceManager.AddResource(sword);
	}

	static PoolManager.PoolRecord Pool(GameObject prefab, int count) { return new PoolManager.PoolRecord { prefab = prefab, maxCount = count }; }

	static GameObject PickupPrefab(string name, Pickup.ePickupType type)
	{
		GameObject go = Prefab(name);
		go.AddComponent<Pickup>().PickupType = type;
		return go;
	}

	// The first scene after Campaign (with a saved game, Continue on the Story screen), the chapter's scene asked for
	// and its region: the player stands at CheckPoint1 with the HUD on.
	public static amiraController Build(string data = null, int regions = 1)
	{
		TestGame.Start(data);
		for (int i = 0; i < 2 && Application.LevelsRequested.Count == 0; i++) TestGame.Press("Select");
		sPrefabs = Engine.CreateInactive("Prefabs");
		new GameObject("A*").AddComponent<AstarPath>();
		Amira();

		GameObject text = Prefab("OnScreenText");
		text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>();
		text.AddComponent<OnScreenFont>();
		GameObject pools = Engine.CreateInactive("PoolManager");
		pools.tag = "PoolManager";
		pools.AddComponent<PoolManager>().poolRecords = new List<PoolManager.PoolRecord>
		{
			Pool(text, 8), Pool(PickupPrefab("HealthPickup", Pickup.ePickupType.kHealth), 4), Pool(PickupPrefab("ManaPickup", Pickup.ePickupType.kMana), 4),
		};
		pools.SetActive(true);
		return Chapter(Application.LevelsRequested.Last(), regions);
	}

	// The chapter's scene, with the instantiator that makes the player from the save, and its first region once asked for.
	public static amiraController Chapter(string name, int regions = 1)
	{
		GameObject chapter = TestGame.ChapterRoot(name, regions);
		GameObject actors = Child("Actors", chapter);
		actors.AddComponent<ActorInstantiatorController>().mInstantiateList = new[] { new ActorInstantiatorController.InstantiateEntry { mId = ActorInstantiatorController.InstantiateIds.Amira, Parent = actors.transform } };
		chapter.SetActive(true);
		return Region(name + "_Region1");
	}

	// The region's scene once asked for, as LoadLevelAsync would bring it in.
	public static amiraController Region(string name)
	{
		for (int i = 0; i < 20 && !Application.LevelsRequested.Contains(name); i++) Engine.Run(1);
		GameObject region = Engine.CreateInactive(name);
		region.tag = "Region";
		region.AddComponent<region>();
		region.AddComponent<regionLoader>();
		// Its ground, around the start.
		GameObject ground = Child("Ground", region);
		ground.layer = LayerMask.NameToLayer("Floor");
		ground.AddComponent<BoxCollider>().size = new Vector3(8f, 1f, 8f);
		ground.transform.localPosition = new Vector3(0f, -0.5f, 0f);
		GameObject checkPoints = Child("CheckPointManager", region);
		checkPoints.tag = "Check Point Manager";
		checkPoints.AddComponent<checkPointManager>();
		GameObject first = Child("CheckPoint1", checkPoints);
		first.AddComponent<BoxCollider>().isTrigger = true;
		first.AddComponent<checkPoint>().mSavePoint = true;
		region.SetActive(true);
		Engine.Run(10);
		return Onslaught.Instance.ActiveChapter.Player.GetComponent<amiraController>();
	}

	// A weak soldier as its prefab holds it (a model child with its clips, head and pelvis at hip height, on the Enemy
	// layer), dropping one mana pickup as it dies.
	public static enemyController Soldier(Vector3 position)
	{
		GameObject go = Engine.CreateInactive("enemyWeakAController");
		go.layer = LayerMask.NameToLayer("Enemy");
		GameObject model = Child("enemyWeakAController", go);
		Child("Head", model).transform.localPosition = new Vector3(0f, 1.6f, 0f);
		Child("Pelvis", model).transform.localPosition = new Vector3(0f, 1f, 0f);
		AddClips(model.AddComponent<Animation>(), Names(typeof(enemyWeakAController).GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic).First(t => t.Name == "AnimationIds")), 1f);
		model.AddComponent<AnimationController>();
		go.AddComponent<CharacterController>().center = Vector3.up;
		go.AddComponent<Seeker>();
		go.AddComponent<AudioSource>();
		go.AddComponent<AudioManager>();
		go.AddComponent<EffectManager>();
		go.AddComponent<characterStats>();
		enemyWeakAController enemy = go.AddComponent<enemyWeakAController>();
		enemy.mHeadLocation = "Head";
		enemy.mPelvisAttachPointName = "Pelvis";
		enemy.mMaxHealth = 100f;
		enemy.mArmor = new DamageAmount();
		enemy.mArmor.Add("none", 1f, 0f, 0f);
		enemy.mAttackDamage = new DamageAmount();
		enemy.mAttackDamage.Add("hit", 1f, 1f, 1f);
		enemy.mPickupType = new RandomPickupTypeVariable { mProbabilityDistribution = new List<PickupTypeBucket> { new PickupTypeBucket { mProbability = 1f, value = Pickup.ePickupType.kMana } } };
		enemy.mPickupSpawnCount = new RandomIntegerVariable { mProbabilityDistribution = new List<IntBucket> { new IntBucket { mProbability = 1f, value = 1 } } };
		go.AddComponent<enemyWeakAAIController>();
		go.transform.position = position;
		go.SetActive(true);
		return enemy;
	}

	// A touch on the middle of a HUD control as it is drawn (its texture's pixel rectangle), held for a frame.
	public static void Tap(string control, float dx = 0f)
	{
		Rect r = GameObject.Find(control + "NormalTexture").GetComponent<GUITexture>().pixelInset;
		Input.SetTouches(new Touch { position = new Vector2(r.center.x + dx * r.width, r.center.y), phase = TouchPhase.Began });
		Engine.Run(1);
		Input.SetTouches();
		Engine.Run(1);
	}
}

public class PlayerTests
{
	static string Errors() { return string.Join("\n", Engine.Exceptions.Select(e => e.ToString()).Distinct()); }
	static string Playing(amiraController amira) { return amira.AnimationController.PlayingAnimationId; }

	[Fact]
	public void HudTouchesAndKeysMoveThePlayerAndStartHerAttacksCombosEvadeAndSpecial()
	{
		amiraController amira = PlayerScene.Build();
		Assert.True(Onslaught.Instance.ActiveChapterGUI.enabled);
		Assert.True(amira.IsIdle, Playing(amira));

		// The right arrow held moves her to the camera's right, walking, then running.
		Vector3 start = amira.transform.position;
		Input.SetKey(KeyCode.RightArrow, true);
		Engine.Run(30);
		Assert.True(amira.IsRunning, Playing(amira));
		Input.SetKey(KeyCode.RightArrow, false);
		Vector3 moved = amira.transform.position - start;
		Assert.True(Vector3.Dot(moved, Camera.main.transform.right) > 1f, moved.ToString());
		Engine.Run(30);
		Assert.True(amira.IsIdle, Playing(amira));

		// The attack button starts a swing; a tap in its combo window chains the next; the strong attack key the one after.
		PlayerScene.Tap("WeakAttackButton");
		Assert.Equal("ATTACK_FORWARD_BRANCH_WEAK_A", Playing(amira));
		Engine.Run(13);
		PlayerScene.Tap("WeakAttackButton");
		Assert.Equal("ATTACK_FORWARD_BRANCH_WEAK_B", Playing(amira));
		Engine.Run(13);
		Input.SetButton("StrAttack", true);
		Engine.Run(1);
		Input.SetButton("StrAttack", false);
		Engine.Run(3);
		Assert.Equal("ATTACK_FORWARD_BRANCH_WEAK_F", Playing(amira));
		Engine.Run(40);
		Assert.True(amira.IsIdle, Playing(amira));

		// Three quick taps on the right of the move pad: the last two make an evade.
		PlayerScene.Tap("DPad", 0.4f);
		PlayerScene.Tap("DPad", 0.4f);
		PlayerScene.Tap("DPad", 0.4f);
		Assert.Equal("EVADE_FORWARD_2", Playing(amira));
		Engine.Run(40);

		// With a full bar (four mana pickups' worth) the power sword opens the specials, and the first casts the blade storm.
		amira.SendMessage("ModifyManaMessage", amiraController.kMaxMana);
		Engine.Run(2);
		PlayerScene.Tap("PowerSwordButton");
		Engine.Run(30);
		PlayerScene.Tap("TornadoSpecial");
		Assert.Equal("BLADESTORM", Playing(amira));
		Assert.Equal(0f, amira.Mana);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ThePlayersSwordHitsAnEnemyForHerWeaponsDamageAndItsDeathGivesExperienceAndAPickup()
	{
		amiraController amira = PlayerScene.Build();
		enemyController enemy = PlayerScene.Soldier(new Vector3(0f, 0f, 2f));
		Engine.Run(15);

		// Her first swing: the sword's damage window opens on the clip's event, and its trigger meets the soldier's hit
		// collider: Amira_Sword_02's base damage 0.5 makes a weak hit of 50, rolled 0.75-1.25 (critical 1.25-1.75).
		PlayerScene.Tap("WeakAttackButton");
		Engine.Run(12);
		Assert.InRange(enemy.Health, 100f - 87.5f, 100f - 37.5f);

		// Two more swings of the combo finish it: experience for a weak enemy (gamesettings' ENEMYINFO), and its mana
		// pickup flies to her.
		PlayerScene.Tap("WeakAttackButton");
		Engine.Run(13);
		PlayerScene.Tap("WeakAttackButton");
		Engine.Run(13);
		Assert.Equal(0f, enemy.Health);
		Engine.Run(100);
		Assert.Equal(10, amira.GetComponent<characterStats>().Experience);
		Assert.Equal(25f, amira.Mana);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ZonesAndHazardsTakeHerHealthAndAtZeroSheDiesThenRestartsAtTheCheckpoint()
	{
		amiraController amira = PlayerScene.Build();
		Vector3 checkPoint = amira.transform.position;

		// A poison zone beside the start (a health modifier under its manager), and a fire hazard beyond it.
		GameObject zones = new GameObject("PoisonZones");
		zones.AddComponent<HealthModifierManager>();
		GameObject poison = Child("Poison", zones);
		poison.transform.position = new Vector3(4f, 1f, 0f);
		poison.AddComponent<BoxCollider>().isTrigger = true;
		poison.AddComponent<HealthModifier>().HealthParams = new BuffParams.Health { mAmount = -300, mDurationInSec = -1, mIntervalInSec = 0.5f };
		GameObject fire = new GameObject("Fire");
		fire.SetActive(false);
		fire.transform.position = new Vector3(-4f, 1f, 0f);
		fire.AddComponent<BoxCollider>().isTrigger = true;
		HazardController hazard = fire.AddComponent<HazardController>();
		hazard.damageAmount = 1000f;
		hazard.damageFlags = new[] { damageParams.eDamageFlag.kStrong };
		hazard.onPreActivate = new ActivateableGameObjects();
		hazard.onActivated = new ActivateableGameObjects();
		fire.SetActive(true);

		// In the zone, its buff takes 300 at once and 300 each half second.
		amira.transform.position = poison.transform.position - Vector3.up;
		Engine.Run(26);
		Assert.Equal(1400f, amira.Health);

		// Out of it the buff stops; the fire's strong hit knocks her down through her armor.
		amira.transform.position = fire.transform.position - Vector3.up;
		Engine.Run(2);
		Assert.True(amira.IsKnockdowned, Playing(amira));
		Assert.InRange(amira.Health, 1400f - 1000f * (1f - 0.4f * 0.5f * 0.75f), 1400f - 1000f * (1f - 0.4f * 0.5f * 1.25f));

		// Hit again once she is up, she dies: the dead screen replaces the HUD.
		for (int i = 0; i < 400 && !amira.IsDead; i++) Engine.Run(1);
		Assert.True(amira.IsDead, Playing(amira));
		Engine.Run(1);
		Assert.True(TestGame.Shows("PlayerDeadScreen"));
		Assert.False(Onslaught.Instance.ActiveChapterGUI.enabled);

		// Four seconds on, the game restarts her at the checkpoint, whole, behind the restart fade; then the HUD is back.
		Engine.Run(220);
		Assert.True(TestGame.Shows("PlayerAliveScreen"));
		Assert.False(amira.IsDead);
		Assert.Equal(2000f, amira.Health);
		Assert.Equal(checkPoint, amira.transform.position);
		Engine.Run(60);
		Assert.True(Onslaught.Instance.ActiveChapterGUI.enabled);
		Assert.True(amira.IsIdle, Playing(amira));
		Assert.Equal("", Errors());
	}
}
