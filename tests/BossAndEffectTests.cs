using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BossAndEffectTests
{
	// The chapter the fights stand in: pathfinding, the chapter with the damage numbers' pool, the level, the player
	// tagged "Player", the chapter camera's post effects.
	static void Arena()
	{
		new GameObject("A*").AddComponent<AstarPath>();
		TestGame.DamageTextPool();
		GameObject chapter = new GameObject("chapter1");
		chapter.tag = "Chapter";
		chapter.AddComponent<chapterBase>();
		new GameObject("Region").tag = "Region";
		TestGame.Floor();
		Camera.main.gameObject.AddComponent<PostEffectsManager>();
		GameObject player = new GameObject("Amira");
		player.tag = "Player";
		player.AddComponent<CharacterController>();
		player.AddComponent<StandingPlayer>();
	}

	// A bone path under a root, made where missing.
	static Transform Bone(Transform root, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform child = root.FindChild(name);
			if (child == null) { child = new GameObject(name).transform; child.parent = root; }
			root = child;
		}
		return root;
	}

	// An enemy as its prefab holds it: root "<model>(Clone)", the model child with its animations (a clip for each
	// animation id of the controller), the bones the controller looks for and, when given, its own perception.
	static enemyController Enemy(string model, Type controller, Vector3 at, string[] bones, Type perception = null)
	{
		GameObject root = Engine.CreateInactive(model + "(Clone)");
		root.layer = LayerMask.NameToLayer("Enemy");
		GameObject body = new GameObject(model);
		body.transform.parent = root.transform;
		Animation animation = body.AddComponent<Animation>();
		foreach (FieldInfo f in controller.GetNestedType("AnimationIds").GetFields().Where(f => f.FieldType == typeof(string)))
			animation.AddClip(new AnimationClip((string)f.GetValue(null), 1f), (string)f.GetValue(null));
		body.AddComponent<AnimationController>();
		foreach (string bone in new[] { "Head", "Pelvis" }.Concat(bones)) Bone(root.transform, bone);
		root.transform.position = at;
		root.AddComponent<CharacterController>();
		root.AddComponent<Seeker>();
		root.AddComponent<AudioSource>();
		root.AddComponent<AudioManager>();
		root.AddComponent<EffectManager>();
		root.AddComponent<EnemyBuffEffectController>();
		root.AddComponent<characterStats>();
		if (perception != null) root.AddComponent(perception);
		enemyController enemy = (enemyController)root.AddComponent(controller);
		TestGame.PrefabValues(enemy);
		return enemy;
	}

	static void Hit(enemyController enemy, float amount, uint flags)
	{
		enemy.SendMessage("DamageMessage", new damageParams { mDamageAmount = amount, mDamageFlags = flags });
		Engine.Run(3);
	}

	// The chapter's quick time event as its scene holds it: the manager tagged "QTE Manager", one event with its three
	// cinemas (the QTE cinema turns on bullet time and the input), and under it the touch button and the gamepad button
	// with its ring of slices.
	static QuickTimeEvent QuickTimeEventRig()
	{
		GameObject manager = Engine.CreateInactive("QTE Manager");
		manager.tag = "QTE Manager";
		manager.AddComponent<AudioSource>();
		manager.AddComponent<AudioManager>();
		manager.AddComponent<QuickTimeEventManager>();
		GameObject qte = new GameObject("QTE_Baron");
		qte.transform.parent = manager.transform;
		QuickTimeEvent quickTimeEvent = qte.AddComponent<QuickTimeEvent>();
		foreach (string name in new[] { "QTE", "Success", "Failure" })
		{
			CinemaController cinema = name == "QTE" ? qte.GetComponent<CinemaController>() : qte.AddComponent<CinemaController>();
			cinema.CinemaName = name;
			cinema.AutoPlay = false;
			cinema.CinemaData = new Cinema { Length = 15 };
		}
		CinemaTrack track = new CinemaTrack();
		foreach (string message in new[] { "BulletTimeOn", "InputOn" })
		{
			CinemaObjectCommandClip clip = CinemaClip.CreateInstance<CinemaObjectCommandClip>();
			clip.Command = CinemaObjectCommandClip.CommandType.SendMessage;
			clip.Message = message;
			clip.Object.PickedObject = qte;
			clip.BaseClip.Duration = 1;
			track.AddClip(clip);
		}
		qte.GetComponent<CinemaController>().CinemaData.Tracks.Add(track);

		GameObject touch = new GameObject("Button");
		touch.transform.parent = qte.transform;
		QuickTimeEventButton button = touch.AddComponent<QuickTimeEventButton>();
		button.mGlow = button.mRing = button.mRing2 = button.mTimer = new Texture2D(64, 64);
		button.mButton = new Texture2D(64, 64) { name = "qte_button" };

		GameObject gamepad = Engine.CreateInactive("ButtonGamepad");
		gamepad.transform.parent = qte.transform;
		QuickTimeEventButtonGamepad pad = gamepad.AddComponent<QuickTimeEventButtonGamepad>();
		pad.mScreenPosition = new Vector2(600, 300);
		pad.mProgressDepletionForce = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 0.5f));
		pad.mProgressSlice = Slice(gamepad, "ProgressSlice");
		pad.mTimeSlice = Slice(gamepad, "TimeSlice");
		pad.mButtonUp = Slice(gamepad, "ButtonUp");
		pad.mButtonDown = Slice(gamepad, "ButtonDown");
		pad.mBackground = Slice(gamepad, "Background");
		gamepad.SetActive(true);
		manager.SetActive(true);
		return quickTimeEvent;
	}

	// A picture of the gamepad button with its appear animation.
	static GuiTexture Slice(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		GuiTexture texture = go.AddComponent<GuiTexture>();
		texture.mTexture = new Texture2D(32, 32) { name = name };
		GuiAnimationClip appear = new GuiAnimationClip { Name = QuickTimeEventButtonGamepad.AnimationIds.kAppear };
		AnimationCurve none = new AnimationCurve();
		appear.mPositionX = appear.mPositionY = appear.mRotation = appear.mColorR = appear.mColorG = appear.mColorB = none;
		appear.mScaleX = appear.mScaleY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f));
		appear.mColorA = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f));
		go.AddComponent<GuiAnimation>().mAnimations = new System.Collections.Generic.List<GuiAnimationClip> { appear };
		return texture;
	}

	// The baron with the bones its fire ball and eye trail attach to, and its eye trail.
	static enemyController Baron(Vector3 at)
	{
		const string hub = "Baron/m:Compensator/m:CATRigHub001/m:CATRigSpineCATRigSpine1/m:CATRigSpine2/m:CATRigSpine3/m:CATRigHub002/";
		enemyController baron = Enemy("Baron", typeof(enemyBaronController), at, new[] { enemyBaronController.BoneNames.CameraAttach,
			enemyBaronController.BoneNames.FireBallAttach, hub + "m:CATRigSpine/m:CATRigHub003/m:Attach_Effect_Eye" });
		baron.transform.FindChild("Baron").gameObject.AddComponent<BaronEventHandler>();
		new GameObject("BaronEyeTrail").transform.parent = baron.transform;
		baron.gameObject.AddComponent<enemyBaronAIController>();
		BossPerceptionController perception = baron.GetComponent<BossPerceptionController>();
		perception.mAttackDistance = 20f;
		perception.mPursueDistance = 30f;
		perception.mViewingDistance = 40f;
		baron.gameObject.SetActive(true);
		return baron;
	}

	// Warlord Frore with its own perception and the ranges of its attacks, its event handler, and its glaive: a trigger
	// reaching in front of it that its attack clips switch on and off.
	static enemyController Warlord(Vector3 at)
	{
		enemyController warlord = Enemy("WarlordFrore", typeof(WarlordFroreController), at, new[] { WarlordFroreController.BoneNames.CameraAttach },
			typeof(WarlordFrorePerceptionController));
		GameObject model = warlord.transform.FindChild("WarlordFrore").gameObject;
		model.AddComponent<WarlordFroreEventHandler>();
		TestGame.Weapon(warlord.gameObject, model, "Glaive", new Vector3(0f, 0f, 1.5f), new Vector3(1f, 1f, 4f), "");
		BossPerceptionController perception = warlord.GetComponent<BossPerceptionController>();
		perception.mShortAttackDistance = 2f;
		perception.mMidAttackDistance = 4f;
		perception.mAttackDistance = 6f;
		perception.mPursueDistance = 20f;
		perception.mViewingDistance = 30f;
		warlord.gameObject.SetActive(true);
		return warlord;
	}

	static Vector2 ScreenPoint(Transform t) { return Camera.main.WorldToScreenPoint(t.position); }

	[Fact]
	public void TheBaronFightsToItsQuickTimeEventWhichAnEarlyTouchFailsAndAMashedGamepadWins()
	{
		TestGame.Start();
		Arena();
		QuickTimeEvent qte = QuickTimeEventRig();
		enemyController baron = Baron(new Vector3(0, 1, 12));
		Engine.Run(150);
		Assert.False(string.IsNullOrEmpty(baron.AnimationController.PlayingAnimationId));

		// A storm special stuns it; a hit while stunned brings it under its quick time event's health.
		Hit(baron, 30, damageParams.kDamageFlagSpecialAttack | damageParams.kDamageFlagStormAttack);
		Assert.Equal(enemyBaronController.AnimationIds.Stunned, baron.AnimationController.PlayingAnimationId);
		Hit(baron, 30, damageParams.kDamageFlagNormalAttack);
		Engine.Run(5);
		Assert.Equal(40f, baron.Health);
		Assert.Equal(0.1f, Time.timeScale);
		Assert.True(TestGame.Shows("qte_button"));

		// Touched while it appears: the event fails, time runs again and the baron gets its health back.
		Input.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began, position = ScreenPoint(qte.GetComponentInChildren<QuickTimeEventButton>().transform) });
		Engine.Run(20);
		Assert.Equal(1f, Time.timeScale);
		Engine.Run(20);
		Assert.Equal(100f, baron.Health);
		Assert.False(qte.enabled);

		// Brought down again with the gamepad on: the button is mashed and the baron dies.
		Onslaught.Instance.Options.UseGamepad = true;
		Hit(baron, 60, damageParams.kDamageFlagNormalAttack);
		Engine.Run(30);
		Assert.True(TestGame.Shows("TimeSlice"));
		for (int i = 0; i < 40; i++) { Input.PressKey(KeyCode.A); Engine.Run(2); }
		Engine.Run(20);
		Assert.True(baron.IsDead);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WarlordFroreWalksUpToThePlayerStrikesHerAndTakesHitsDownToItsQuickTimeEvent()
	{
		amiraController amira = PlayerScene.Build();
		TestGame.Floor();
		Camera.main.gameObject.AddComponent<PostEffectsManager>();
		QuickTimeEventRig();
		// Twelve metres from her, facing her.
		enemyController warlord = Warlord(new Vector3(0, 1, -12));

		// It sees her and walks up to her, into its attack distance.
		Engine.Run(30);
		Assert.Equal(WarlordFroreController.AnimationIds.Walk, warlord.AnimationController.PlayingAnimationId);
		Engine.Run(150);
		Assert.InRange(Vector3.Distance(warlord.transform.position, amira.transform.position), 0f, 6f);

		// Its attacks swing the glaive until one meets her: she staggers, hit for its 5 damage less her armor.
		for (int i = 0; i < 600 && amira.Health == amira.kMaxHealth; i++) Engine.Run(1);
		Assert.True(amira.IsHit, amira.AnimationController.PlayingAnimationId);
		Assert.InRange(amira.Health, 2000f - 5f * (1f - 0.4f * 0.5f * 0.75f), 2000f - 5f * (1f - 0.4f * 0.5f * 1.25f));

		// Hits take its health; brought under half of it, it starts its quick time event.
		Hit(warlord, 30, damageParams.kDamageFlagNormalAttack);
		Assert.Equal(70f, warlord.Health);
		Hit(warlord, 30, damageParams.kDamageFlagNormalAttack);
		Engine.Run(5);
		Assert.Equal(40f, warlord.Health);
		Assert.Equal(0.1f, Time.timeScale);
		Assert.True(TestGame.Shows("qte_button"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFireBallBurnsTheBaronInItsPathABladeStormTheOneInItsCircleAndASpearsParticleTheOneItReaches()
	{
		TestGame.Start();
		Arena();
		enemyController inPath = Baron(new Vector3(0, 1, 10));
		enemyController aside = Baron(new Vector3(6, 1, 0));
		Engine.Run(5);

		// A fire ball thrown down the z axis, as the baron's power attack throws it.
		GameObject prefab = Engine.CreateInactive("FireBall");
		prefab.AddComponent<SphereCollider>().isTrigger = true;
		prefab.AddComponent<ParticleEmitter>();
		prefab.AddComponent<fireBallController>();
		GameObject ball = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(0, 1, 0), Quaternion.identity);
		ball.SetActive(true);
		fireBallController fireBall = ball.GetComponent<fireBallController>();
		fireBall.Direction = Vector3.forward;
		fireBall.Speed = 15f;
		fireBall.DamageAmount = 20f;
		Engine.Run(50);
		Assert.Equal(80f, inPath.Health);
		Assert.Equal(100f, aside.Health);
		Assert.False(ball.GetComponent<ParticleEmitter>().emit);

		// A blade storm let loose beside the other: it stuns that one only, then ends.
		GameObject storm = Engine.CreateInactive("BladeStorm");
		storm.transform.position = new Vector3(5, 1, 0);
		ParticleSystem vortex = new GameObject("Vortex").AddComponent<ParticleSystem>();
		vortex.transform.parent = storm.transform;
		vortex.startLifetime = 0.5f;
		bladeStormEffectController blades = storm.AddComponent<bladeStormEffectController>();
		blades.AttackDamage = 30f;
		storm.SetActive(true);
		blades.Activate();
		Engine.Run(60);
		Assert.Equal(70f, aside.Health);
		Assert.Equal(80f, inPath.Health);
		Assert.Equal(enemyBaronController.AnimationIds.Stunned, aside.AnimationController.PlayingAnimationId);
		Engine.Run(200);
		Assert.False(storm.activeSelf);

		// A particle sent from a damaging effect (as the tombre's spears are) hurts the enemy it reaches.
		GameObject spear = Engine.CreateInactive("SpearParticles");
		spear.transform.position = inPath.transform.position - new Vector3(0, 0, 1.5f);
		ParticleSystem particles = spear.AddComponent<ParticleSystem>();
		particles.playOnAwake = false;
		DamageOnCollisionController damage = spear.AddComponent<DamageOnCollisionController>();
		damage.mDamage = 10f;
		damage.mLayerMask = 1 << LayerMask.NameToLayer("Enemy");
		damage.mDamageFlagList = new System.Collections.Generic.List<damageParams.eDamageFlag> { damageParams.eDamageFlag.kNormal };
		spear.SetActive(true);
		particles.Emit(1);
		Engine.Run(60);
		Assert.Equal(70f, inPath.Health);
		Assert.Empty(Engine.Exceptions);
	}
}
