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
		foreach (Type type in components.Concat(new[] { typeof(enemyController), typeof(enemyGroundController), typeof(enemyAirController) }))
			foreach (string clip in TestGame.ClipNames(type)) animation.AddClip(new AnimationClip(clip, 1f), clip);
		model.AddComponent<AnimationController>();
		root.AddComponent<CharacterController>().center = Vector3.up;
		foreach (Type type in new[] { typeof(Seeker), typeof(AudioSource), typeof(AudioManager), typeof(EffectManager), typeof(EnemyBuffEffectController), typeof(characterStats) }.Concat(components))
			root.AddComponent(type);
		enemyController enemy = root.GetComponent<enemyController>();
		TestGame.PrefabValues(enemy);
		enemy.mPickupSpawnCount = new RandomIntegerVariable();
		enemy.mPickupSpawnCount.Add(new IntBucket { mProbability = 1f, value = 0 });
		return root;
	}

	// A nomad soldier with its spear in its hand, a trigger its attack clips switch on between their damage events.
	static GameObject Soldier()
	{
		GameObject prefab = Prefab("NomadSoldier", typeof(NomadSoldierController), typeof(NomadSoldierAIController));
		GameObject model = prefab.transform.GetChild(0).gameObject;
		model.AddComponent<NomadSoldierEventHandler>();
		new GameObject("Hand").transform.parent = model.transform;
		TestGame.Weapon(prefab, model, "Spear", new Vector3(0, 1, 1.5f), new Vector3(0.3f, 0.3f, 4f), "Hand");
		return prefab;
	}

	// What a chapter's scene holds around its enemies: the pools the enemies' hit numbers come from, the chapter
	// (tagged "Chapter", with its loader) and its prefab list, and the player, tagged "Player", idle on the floor,
	// with what takes the enemies' blows.
	static GameObject Chapter(params GameObject[] prefabs)
	{
		new GameObject("A*").AddComponent<AstarPath>();
		TestGame.Floor();
		TestGame.DamageTextPool();
		characterStats stats = TestGame.ChapterScene("chapter1", 1);
		GameObject player = stats.gameObject;
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<CharacterController>().center = Vector3.up;
		player.AddComponent<StandingPlayer>();
		player.AddComponent<DamageTaker>().Taken = new List<damageParams>();
		// Her damage trigger, as amiraController makes it.
		GameObject body = new GameObject("AmiraCLDR");
		body.tag = "Player";
		body.transform.parent = player.transform;
		body.transform.localPosition = Vector3.up;
		body.AddComponent<CapsuleCollider>().isTrigger = true;
		body.AddComponent<Rigidbody>().isKinematic = true;
		GameObject list = Engine.CreateInactive("Prefabs");
		PrefabManager manager = ScriptableObject.CreateInstance<PrefabManager>();
		foreach (GameObject prefab in prefabs) manager.Add(prefab);
		list.AddComponent<PrefabManagerController>().PrefabManager = manager;
		list.transform.parent = GameObject.FindWithTag("Chapter").transform;
		list.SetActive(true);
		return player;
	}

	// The player's weak swing from the ground as amiraController sends it.
	static void Swing(GameObject enemy, GameObject player, float damage, uint flags = damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagLeftAttack)
	{
		damageParams hit = new damageParams();
		hit.mDamageAmount = damage;
		hit.mDamageFlags = flags | damageParams.kDamageFlagGroundAttack;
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

		// The chapter's scene unloads and loads again: its prefab list registers the same prefabs once more.
		GameObject prefabList = GameObject.Find("Prefabs");
		PrefabManager prefabs = prefabList.GetComponent<PrefabManagerController>().PrefabManager;
		UnityEngine.Object.Destroy(prefabList);
		Engine.Run(1);
		Assert.False(Onslaught.Instance.ResourceManager.ResourceExists("NomadRider"));
		prefabList = Engine.CreateInactive("Prefabs");
		prefabList.AddComponent<PrefabManagerController>().PrefabManager = prefabs;
		prefabList.SetActive(true);
		Assert.True(Onslaught.Instance.ResourceManager.ResourceExists("NomadRider"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AGroundEnemyPerceivesApproachesAttacksIsHitKnockedDownAndDiesThroughItsTree()
	{
		TestGame.Start();
		sPrefabs = Engine.CreateInactive("Prefab assets").transform;
		GameObject player = Chapter(Soldier());
		List<damageParams> taken = player.GetComponent<DamageTaker>().Taken;

		// Two soldiers of a squad, spawned by the chapter's loader facing the player 12 units off.
		GameObject squadGo = new GameObject("Squad");
		enemySquadController squad = squadGo.AddComponent<enemySquadController>();
		squad.mWeakAttackMax = 1;
		chapterBaseLoader loader = Onslaught.Instance.ActiveChapter.GetComponent<chapterBaseLoader>();
		var soldiers = new[] { 2f, -2f }.Select(x => loader.SpawnEnemy("NomadSoldier", new Vector3(x, 0, 12), Quaternion.LookRotation(Vector3.back)).GetComponent<enemyController>()).ToArray();
		foreach (enemyController soldier in soldiers)
		{
			soldier.JoinSquad(squadGo);
			soldier.AI.SetTarget(player);
		}
		// The actions the soldiers' trees enter, as their controllers trace them.
		var entered = new HashSet<string>();
		Application.RegisterLogCallback((line, stack, type) => { if (line.StartsWith("Entering behavior : ")) entered.Add(line.Substring(20)); });
		foreach (enemyController soldier in soldiers) soldier.GetComponent<BehaviorTreeController>().mDebug = true;
		var played = soldiers.Select(e => new HashSet<string>()).ToArray();
		Action<int> run = frames =>
		{
			for (int f = 0; f < frames; f++)
			{
				Engine.Step();
				for (int i = 0; i < soldiers.Length; i++) played[i].Add(soldiers[i].AnimationController.PlayingAnimationId);
			}
		};
		run(600);

		// Both saw her and ran up to her; the squad lets one attack at a time, so they took turns at close range,
		// the spears' blows reaching her, while the other took its place in the engage ring around her.
		Assert.All(soldiers, e => Assert.True(e.GetComponent<PerceptionController>().Knowledge.TargetDetected));
		Assert.All(played, p => Assert.Contains("RUN", p));
		Assert.Subset(entered, new HashSet<string> { "NomadSoldierApproachTargetAction", "ApproachAndAttackAction", "NomadSoldierGetIntoEngageFormationAction" });
		Assert.Contains(soldiers, e => e.GetDistanceToTarget() < 2f);
		Assert.NotEmpty(taken);
		Assert.All(taken, d => Assert.Equal(damageParams.kDamageFlagNormalAttack, d.mDamageFlags));

		// Her swings: a weak one from the left is taken with the left hit reaction, a strong one knocks the
		// soldier off his feet, and once his health is gone he dies on the ground.
		enemyController target = soldiers[0];
		Swing(target.gameObject, player, 10f, damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagLeftAttack);
		run(3);
		Assert.Equal("TAKEDAMAGE_L", target.AnimationController.PlayingAnimationId);
		Assert.Equal(90f, target.Health);
		run(90);
		Swing(target.gameObject, player, 10f, damageParams.kDamageFlagStrongAttack);
		run(3);
		Assert.Equal("KNOCKDOWN_AIRFLOP", target.AnimationController.PlayingAnimationId);
		run(200);
		Swing(target.gameObject, player, 100f, damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagLeftAttack);
		run(200);
		Assert.True(target.IsDead);
		Assert.Contains("KNOCKDOWN_GROUND_DEATH", played[0]);
		Assert.Subset(entered, new HashSet<string> { "NomadSoldierHitAction", "NomadSoldierDeathAction" });
		Application.RegisterLogCallback(null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheCommanderBuffsASoldierOfItsSquadWhoseBlowsThenHitHarder()
	{
		TestGame.Start();
		sPrefabs = Engine.CreateInactive("Prefab assets").transform;
		GameObject commander = Prefab("Commander", typeof(enemyCommanderController), typeof(enemyCommanderAIController));
		// Its spell lasts two and a half seconds and leaves from the bone at the end of its rig's arm.
		commander.transform.GetChild(0).GetComponent<Animation>().AddClip(new AnimationClip("MAGIC_CAST", 2.5f), "MAGIC_CAST");
		Transform bone = commander.transform.GetChild(0);
		foreach (string name in enemyCommanderController.BoneNames.BuffEffect.Split('/').Skip(1))
		{
			Transform child = new GameObject(name).transform;
			child.parent = bone;
			bone = child;
		}
		GameObject player = Chapter(Soldier(), commander);
		List<damageParams> taken = player.GetComponent<DamageTaker>().Taken;
		// The main camera looks at the fight from behind her (the commander buffs only allies on screen).
		Camera.main.transform.position = new Vector3(0, 3, -8);

		// A soldier and the commander of one squad, spawned by the chapter's loader facing the player.
		GameObject squadGo = new GameObject("Squad");
		squadGo.AddComponent<enemySquadController>();
		chapterBaseLoader loader = Onslaught.Instance.ActiveChapter.GetComponent<chapterBaseLoader>();
		enemyController soldier = loader.SpawnEnemy("NomadSoldier", new Vector3(-2, 0, 12), Quaternion.LookRotation(Vector3.back)).GetComponent<enemyController>();
		enemyController leader = loader.SpawnEnemy("Commander", new Vector3(3, 0, 9), Quaternion.LookRotation(Vector3.back)).GetComponent<enemyController>();
		foreach (enemyController e in new[] { soldier, leader })
		{
			e.JoinSquad(squadGo);
			e.AI.SetTarget(player);
		}
		int frames = 0;
		while (!soldier.HasAttackBuff && !soldier.HasArmorBuff && frames++ < 600) Engine.Step();

		// The commander casts its spell on the soldier; its blows then carry one and a half times its damage (5).
		Assert.Equal("MAGIC_CAST", leader.AnimationController.PlayingAnimationId);
		Assert.True(soldier.HasAttackBuff);
		Assert.False(leader.HasAttackBuff);
		taken.Clear();
		Engine.Run(300);
		Assert.NotEmpty(taken);
		Assert.All(taken, d => Assert.Equal(7.5f, d.mDamageAmount));
		Assert.Empty(Engine.Exceptions);
	}
}

// What takes the enemies' blows on the player: the DamageMessage their weapons send.
public class DamageTaker : MonoBehaviour
{
	public List<damageParams> Taken;
	void DamageMessage(damageParams damage) { Taken.Add(damage); }
}
