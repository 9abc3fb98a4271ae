using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AirEnemyAndBossTests
{
	// An enemy as its prefab holds it: a root "<name>(Clone)" with the controller, its AI and perception,
	// and a model child "<name>" with the animation, a head and a pelvis.
	static GameObject Enemy(string name, Vector3 at, EffectRecord[] effects, params Type[] components)
	{
		GameObject root = Engine.CreateInactive(name + "(Clone)");
		root.transform.position = at;
		GameObject model = new GameObject(name);
		model.transform.parent = root.transform;
		Animation animation = model.AddComponent<Animation>();
		foreach (Type type in components.Concat(new[] { typeof(enemyController), typeof(enemyGroundController), typeof(enemyAirController) }))
			foreach (string clip in TestGame.ClipNames(type)) animation.AddClip(new AnimationClip(clip, 1.0f), clip);
		model.AddComponent<AnimationController>();
		new GameObject("Head").transform.parent = model.transform;
		new GameObject("Pelvis").transform.parent = model.transform;
		root.AddComponent<CharacterController>();
		root.AddComponent<Seeker>();
		root.AddComponent<AudioManager>();
		root.AddComponent<EffectManager>().Effects = effects;
		root.AddComponent<EnemyBuffEffectController>();
		root.AddComponent<characterStats>();
		root.AddComponent<BehaviorTreeController>();
		foreach (Type type in components) root.AddComponent(type);
		enemyController controller = root.GetComponent<enemyController>();
		TestGame.PrefabValues(controller);
		root.SetActive(true);
		return root;
	}

	[Fact]
	public void EachAirEnemyAndBossWakesRunsAndTakesABlastBesideThePlayer()
	{
		TestGame.Start();
		new GameObject("A*").AddComponent<AstarPath>();
		// The level the bosses stand in, with its lightning; the tombre's spear effect.
		GameObject region = new GameObject("Region");
		region.tag = "Region";
		region.AddComponent<LightningController>();
		GameObject spear = Engine.CreateInactive("Spear");
		spear.AddComponent<effectInstanceManager>();
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent<CharacterController>();
		player.AddComponent<StandingPlayer>();

		Enemy("Harpy", new Vector3(4, 2, 0), null, typeof(PerceptionController), typeof(HarpyAIController), typeof(HarpyController));
		Enemy("FlameHarpy", new Vector3(-4, 0, 0), null, typeof(PerceptionController), typeof(FlameHarpyAIController), typeof(FlameHarpyController));
		Enemy("ShadowMonk", new Vector3(0, 0, 4), null, typeof(PerceptionController), typeof(ShadowMonkAIController), typeof(ShadowMonkController));
		Enemy("Cragmore", new Vector3(0, 3, -6), null, typeof(CragmoreController));
		Enemy("LadyTombre", new Vector3(6, 0, 6), new[] { new EffectRecord { Name = "Spear", EffectGoPrefab = spear, AttachPointName = "" } }, typeof(LadyTombreController));
		Enemy("ShadowBishop", new Vector3(-6, 0, 6), null, typeof(ShadowBishopController));
		Enemy("WarlordFrore", new Vector3(6, 0, -6), null, typeof(WarlordFrorePerceptionController), typeof(WarlordFroreController));
		Engine.Run(120);

		// A zero-damage strong aerial blast, as the sword plant's shock wave sends, goes through each
		// one's hit reaction (with damage, the hit text needs a chapter's pools).
		damageParams blast = new damageParams();
		blast.mDamageFlags = damageParams.kDamageFlagStrongAttack | damageParams.kDamageFlagAerialAttack;
		enemyController[] enemies = UnityEngine.Object.FindObjectsOfType(typeof(enemyController)).Cast<enemyController>().ToArray();
		foreach (enemyController e in enemies) e.SendMessage("DamageMessage", blast);
		Engine.Run(120);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(7, enemies.Length);
		Assert.All(enemies, e => Assert.False(string.IsNullOrEmpty(e.AnimationController.PlayingAnimationId)));
	}

	// Out of her attack range but within pursue distance, the tombre walks up to the player.
	[Fact]
	public void LadyTombreWalksUpToThePlayerWhenSheIsInPursueRange()
	{
		TestGame.Start();
		new GameObject("A*").AddComponent<AstarPath>();
		new GameObject("Region").tag = "Region";
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent<CharacterController>();
		player.AddComponent<StandingPlayer>();
		GameObject spear = Engine.CreateInactive("Spear");
		spear.AddComponent<effectInstanceManager>();
		GameObject tombre = Enemy("LadyTombre", new Vector3(0, 0, 8), new[] { new EffectRecord { Name = "Spear", EffectGoPrefab = spear, AttachPointName = "" } }, typeof(LadyTombreController));
		Engine.Run(40);

		Assert.StartsWith("WALK_FORWARD", tombre.GetComponent<enemyController>().AnimationController.PlayingAnimationId);
		Assert.InRange(tombre.transform.position.z, 0f, 6.5f);
		Assert.Empty(Engine.Exceptions);
	}
}
