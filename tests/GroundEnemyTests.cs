using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GroundEnemyTests
{
	// The player as the enemies' perception sees her: an observable target tagged "Player".
	// An enemy as its prefab holds it: the model child named in the object's name with the head and
	// pelvis bones and an Animation holding a clip for each of the kind's animation ids.
	static GameObject Enemy(Type controller, Type ai, Vector3 position)
	{
		GameObject go = Engine.CreateInactive(controller.Name + "(Clone)");
		go.transform.position = position;
		GameObject model = new GameObject(controller.Name);
		model.transform.parent = go.transform;
		new GameObject("Head").transform.parent = model.transform;
		new GameObject("Pelvis").transform.parent = model.transform;
		Animation animation = model.AddComponent<Animation>();
		foreach (Type nested in controller.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic).Where(t => t.Name == "AnimationIds"))
			foreach (FieldInfo f in nested.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.FieldType == typeof(string)))
			{
				string id = (string)f.GetValue(null);
				animation.AddClip(new AnimationClip(id, 1f), id);
			}
		model.AddComponent<AnimationController>();
		go.AddComponent<CharacterController>();
		go.AddComponent<Seeker>();
		go.AddComponent<AudioSource>();
		go.AddComponent<AudioManager>();
		go.AddComponent<EffectManager>();
		go.AddComponent<characterStats>();
		enemyController enemy = (enemyController)go.AddComponent(controller);
		TestGame.PrefabValues(enemy);
		go.AddComponent(ai);
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void EachGroundEnemyKindWakesRunsAndTakesThePlayersLeftSwing()
	{
		TestGame.Start();
		new GameObject("A*").AddComponent<AstarPath>();
		// The chapter and its pools, where an enemy takes its damage numbers from.
		TestGame.DamageTextPool();
		GameObject chapter = new GameObject("chapter1");
		chapter.tag = "Chapter";
		chapter.AddComponent<chapterBase>();
		GameObject player = new GameObject("Amira");
		player.tag = "Player";
		player.AddComponent<CharacterController>();
		player.AddComponent<StandingPlayer>();

		var enemies = new[]
		{
			Enemy(typeof(enemyWeakAController), typeof(enemyWeakAAIController), new Vector3(3, 0, 0)),
			Enemy(typeof(NomadSoldierController), typeof(NomadSoldierAIController), new Vector3(-3, 0, 0)),
			Enemy(typeof(BrimSoldierController), typeof(BrimSoldierAIController), new Vector3(0, 0, 3)),
			Enemy(typeof(StoneSoldierController), typeof(StoneSoldierAIController), new Vector3(0, 0, -3)),
			Enemy(typeof(FrightBruteController), typeof(FrightBruteAIController), new Vector3(4, 0, 4)),
			Enemy(typeof(enemyCommanderController), typeof(enemyCommanderAIController), new Vector3(-4, 0, -4)),
		};
		Engine.Run(120);

		// The player's weak swing from the ground, to the left, as amiraController sends it.
		damageParams hit = new damageParams();
		hit.mDamageAmount = 10f;
		hit.mDamageFlags = damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagGroundAttack | damageParams.kDamageFlagLeftAttack;
		foreach (GameObject e in enemies)
		{
			hit.mDamageDirection = (player.transform.position - e.transform.position).normalized;
			e.SendMessage("DamageMessage", hit);
		}
		Engine.Run(2);

		// Each takes it with its left hit reaction; the stone soldier, facing the player, takes it on
		// its shield.
		string[] reactions = { "TAKEDAMAGE_L", "TAKEDAMAGE_L", "TAKEDAMAGE_LEFT", "SHIELD_DEFEND_HIT_REACTION", "TAKEDAMAGE_L", "TAKEDMG_L" };
		float[] health = { 90, 90, 90, 100, 90, 90 };
		for (int i = 0; i < enemies.Length; i++)
		{
			Assert.Equal(reactions[i], enemies[i].GetComponentInChildren<AnimationController>().PlayingAnimationId);
			Assert.Equal(health[i], enemies[i].GetComponent<enemyController>().Health);
		}
		Engine.Run(60);
		Assert.Empty(Engine.Exceptions);
	}
}
