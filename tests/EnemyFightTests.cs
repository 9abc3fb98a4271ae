using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyFightTests
{
	// The chapter's enemy prefabs, as its PrefabManagerController lists them for the loader to spawn by name; they
	// sit under an inactive holder, so they don't run themselves.
	static Transform sPrefabs;

	// An enemy prefab: the root named as the loader asks for it, its components, and a model child of the same name
	// with a head, a pelvis and an Animation holding a clip for each name the kind's scripts play.
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject root = new GameObject(name);
		root.transform.parent = sPrefabs;
		root.layer = LayerMask.NameToLayer("Enemy");
		GameObject model = new GameObject(name);
		model.transform.parent = root.transform;
		new GameObject("Head").transform.parent = model.transform;
		new GameObject("Pelvis").transform.parent = model.transform;
		Animation animation = model.AddComponent<Animation>();
		MethodInfo clipNames = typeof(AirEnemyAndBossTests).GetMethod("ClipNames", BindingFlags.NonPublic | BindingFlags.Static);
		foreach (Type type in components.Concat(new[] { typeof(enemyController), typeof(enemyGroundController), typeof(enemyAirController) }))
			foreach (string clip in (IEnumerable<string>)clipNames.Invoke(null, new object[] { type })) animation.AddClip(new AnimationClip(clip, 1f), clip);
		model.AddComponent<AnimationController>();
		foreach (Type type in new[] { typeof(CharacterController), typeof(Seeker), typeof(AudioSource), typeof(AudioManager), typeof(EffectManager), typeof(EnemyBuffEffectController), typeof(characterStats) }.Concat(components))
			root.AddComponent(type);
		enemyController enemy = root.GetComponent<enemyController>();
		enemy.mHeadLocation = "Head";
		enemy.mPelvisAttachPointName = "Pelvis";
		enemy.mMaxHealth = 100f;
		enemy.mArmor = new DamageAmount();
		enemy.mArmor.Add("none", 1f, 0f, 0f);
		enemy.mAttackDamage = new DamageAmount { mBaseValue = 5f };
		enemy.mAttackDamage.Add("hit", 1f, 1f, 1f);
		enemy.mPickupSpawnCount = new RandomIntegerVariable();
		enemy.mPickupSpawnCount.Add(new IntBucket { mProbability = 1f, value = 0 });
		return root;
	}

	// What a chapter's scene holds around its enemies: the pools the enemies' hit numbers come from, the chapter
	// (tagged "Chapter", with its loader) and its prefab list, and the player, tagged "Player", idle on the floor.
	static GameObject Chapter(params GameObject[] prefabs)
	{
		new GameObject("A*").AddComponent<AstarPath>();
		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Floor");
		floor.transform.position = new Vector3(0, -0.5f, 0);
		floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		GameObject text = Engine.CreateInactive("OnScreenText");
		text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>();
		text.AddComponent<OnScreenFont>();
		GameObject pools = Engine.CreateInactive("PoolManager");
		pools.tag = "PoolManager";
		pools.AddComponent<PoolManager>().poolRecords = new List<PoolManager.PoolRecord> { new PoolManager.PoolRecord { prefab = text, maxCount = 8 } };
		pools.SetActive(true);
		characterStats stats = TestGame.ChapterScene("chapter1", 1);
		GameObject player = stats.gameObject;
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<CharacterController>();
		player.AddComponent<StandingPlayer>();
		GameObject list = Engine.CreateInactive("Prefabs");
		PrefabManager manager = ScriptableObject.CreateInstance<PrefabManager>();
		foreach (GameObject prefab in prefabs) manager.Add(prefab);
		list.AddComponent<PrefabManagerController>().PrefabManager = manager;
		list.transform.parent = GameObject.FindWithTag("Chapter").transform;
		list.SetActive(true);
		return player;
	}

	// The player's weak swing from the ground as amiraController sends it.
	static void Swing(GameObject enemy, GameObject player, float damage)
	{
		damageParams hit = new damageParams();
		hit.mDamageAmount = damage;
		hit.mDamageFlags = damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagGroundAttack | damageParams.kDamageFlagLeftAttack;
		hit.mDamageDirection = (enemy.transform.position - player.transform.position).normalized;
		enemy.SendMessage("DamageMessage", hit);
	}

	[Fact]
	public void ASpawnAreaSpawnsItsSquadAtItsPointsWhenThePlayerEntersAndTellsWhenAllAreKilled()
	{
		TestGame.Start();
		sPrefabs = Engine.CreateInactive("Prefab assets").transform;
		GameObject player = Chapter(
			Prefab("NomadSoldier", typeof(NomadSoldierController), typeof(NomadSoldierAIController)),
			Prefab("NomadRider", typeof(NomadRiderController), typeof(NomadRiderAIController)),
			Prefab("TundraBeast", typeof(TundraBeastController), typeof(TundraBeastAIController)));
		player.transform.position = new Vector3(0, 0, -30);

		GameObject managerGo = Engine.CreateInactive("EnemySpawnManager");
		managerGo.tag = "Enemy Spawn Manager";
		enemySpawnManager manager = managerGo.AddComponent<enemySpawnManager>();
		manager.mWeakEnemyType = enemySpawnManager.eWeakEnemyType.kNomadSoldier;
		manager.mStrongEnemyType = enemySpawnManager.eStrongEnemyType.kNomadRider;
		manager.mSupportEnemyType = enemySpawnManager.eSupportEnemyType.kTundraBeast;
		// The spawn area: a trigger box with its group of points, one a kind of enemy.
		GameObject areaParent = new GameObject("Spawn areas");
		GameObject areaGo = Engine.CreateInactive("SpawnArea");
		areaGo.tag = "Enemy Spawn Point";
		areaGo.transform.parent = areaParent.transform;
		BoxCollider box = areaGo.AddComponent<BoxCollider>();
		box.size = new Vector3(20, 4, 20);
		box.isTrigger = true;
		enemySpawn area = areaGo.AddComponent<enemySpawn>();
		area.mOnSpawnEnemies = new ActivateableGameObjects();
		area.mWeakEnemiesSize = 2; area.mWeakEnemiesInSquadMax = 2;
		area.mStrongEnemiesSize = 1; area.mStrongEnemiesInSquadMax = 1;
		area.mCommanderEnemiesSize = 1; area.mCommanderEnemiesInSquadMax = 1;
		GameObject group = new GameObject("Points");
		group.transform.parent = areaGo.transform;
		group.AddComponent<enemySpawnPointManager>();
		var points = new[] { enemyController.EnemyType.Weak, enemyController.EnemyType.Weak, enemyController.EnemyType.Strong, enemyController.EnemyType.Commander };
		for (int i = 0; i < points.Length; i++)
		{
			GameObject point = new GameObject("Point" + i);
			point.transform.parent = group.transform;
			point.transform.position = new Vector3(-6 + 4 * i, 0, 6);
			point.AddComponent<enemySpawnPoint>().mSpawnType = points[i];
		}
		var fired = new List<string>();
		area.mAllWeakDeadEvent.Add(e => fired.Add("weak"));
		area.mAllStrongDeadEvent.Add(e => fired.Add("strong"));
		area.mAllCommandersDeadEvent.Add(e => fired.Add("commanders"));
		area.mAllDeadEvent.Add(e => fired.Add("all"));
		managerGo.SetActive(true);
		areaGo.SetActive(true);
		Engine.Run(120);
		Assert.Equal(4, manager.GetEnemiesCountAllTypes());
		Assert.Empty(manager.GetSpawnedEnemies(enemyController.EnemyType.Weak));

		// The player walks in: the squad comes out at the points.
		player.GetComponent<CharacterController>().Move(new Vector3(0, 0, 30));
		Engine.Run(3);
		List<enemyController> spawned = new[] { enemyController.EnemyType.Weak, enemyController.EnemyType.Strong, enemyController.EnemyType.Commander }
			.SelectMany(t => manager.GetSpawnedEnemies(t)).ToList();
		Assert.Equal(new[] { "NomadSoldier000", "NomadSoldier001", "NomadRider000", "TundraBeast000" }, spawned.Select(e => e.name));
		Assert.All(spawned, e => Assert.InRange(e.transform.position.z, 5.5f, 6f));
		Engine.Run(60);

		// Killed one by one, by the player's swings, the area tells of each kind, then of all.
		foreach (enemyController e in spawned)
		{
			for (int i = 0; i < 20 && !e.IsDead; i++) { Swing(e.gameObject, player, 40f); Engine.Run(40); }
			Assert.True(e.IsDead, e.name);
		}
		Engine.Run(5);
		Assert.Equal(new[] { "weak", "strong", "commanders", "all" }, fired);
		Assert.False(areaGo.activeSelf);
		Assert.Equal(0, manager.GetSpawnedEnemies(enemyController.EnemyType.Weak).Count);
		Assert.Empty(Engine.Exceptions);
	}
}
