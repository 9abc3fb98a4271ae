using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// What the player is sent: damage, the wind's push, falls.
public class Received : MonoBehaviour
{
	public List<damageParams> Damage = new List<damageParams>();
	public Vector3 Push;
	public int Falls;
	public float Health, Mana;
	public List<InventoryManager.Item> Items = new List<InventoryManager.Item>();
	void DamageMessage(damageParams damage) { Damage.Add(damage); }
	void ModifyHealthMessage(float amount) { Health += amount; }
	void ModifyManaMessage(float amount) { Mana += amount; }
	void PickupInventory(InventoryManager.Item item) { Items.Add(item); }
	void PushMessage(Vector3 force) { Push = force; }
	void FallMessage() { Falls++; }
}

public class CinemaAndLevelTests
{
	static List<string> sLog = new List<string>();

	// The first scene run to its menu, a chapter on top of it with one region, and the engine's log kept.
	static characterStats Chapter(System.Func<GameObject[]> prefabs = null)
	{
		TestGame.Start();
		CinemaManager.Reset();
		sLog.Clear();
		Application.RegisterLogCallback((text, stack, type) => sLog.Add(text));
		if (prefabs != null)
		{
			// The chapter's pools, found by the chapter as it wakes.
			GameObject pools = Engine.CreateInactive("PoolManager");
			pools.tag = "PoolManager";
			pools.AddComponent<PoolManager>().poolRecords = prefabs().Select(p => new PoolManager.PoolRecord { prefab = p, maxCount = 2 }).ToList();
			pools.SetActive(true);
		}
		characterStats stats = TestGame.ChapterScene("chapter1", 1);
		new GameObject("region").tag = "Region";
		return stats;
	}

	// The player as the scene holds her: a character controller tagged Player; her body's hit collider (the prefab's
	// kinematic body, four levels down her rig) is tagged Player too. She keeps what is sent to her.
	static CharacterController Player(Vector3 at)
	{
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.transform.position = at;
		CharacterController controller = player.AddComponent<CharacterController>();
		player.AddComponent<Received>();
		Onslaught.Instance.ActiveChapter.Player = player;
		GameObject body = new GameObject("Body");
		body.tag = "Player";
		body.transform.parent = Child("A:Spine", Child("A:Pelvis", Child("A:Root", player))).transform;
		body.transform.localPosition = Vector3.up;
		body.AddComponent<CapsuleCollider>();
		body.AddComponent<Rigidbody>().isKinematic = true;
		return controller;
	}

	// An object as a prefab holds it: active, kept out of the scene under an inactive holder.
	static GameObject Prefab(string name)
	{
		GameObject holder = GameObject.Find("Prefabs") ?? Engine.CreateInactive("Prefabs");
		GameObject go = new GameObject(name);
		go.transform.parent = holder.transform;
		return go;
	}

	static GameObject Box(string name, Vector3 at, Vector3 size, bool trigger = true)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		go.transform.localScale = size;
		go.AddComponent<BoxCollider>().isTrigger = trigger;
		return go;
	}

	static T Clip<T>(CinemaTrack track, int start, int duration) where T : class, ICinemaClip, new()
	{
		T clip = CinemaClip.CreateInstance<T>();
		clip.Name = typeof(T).Name;
		clip.StartTime = start;
		clip.Duration = duration;
		track.AddClip(clip);
		return clip;
	}

	static CinemaController Cinema(string name, Transform parent, params CinemaTrack[] tracks)
	{
		GameObject go = Engine.CreateInactive(name);
		go.transform.parent = parent;
		CinemaController controller = go.AddComponent<CinemaController>();
		controller.AutoPlay = false;
		controller.CinemaData.Tracks.AddRange(tracks);
		go.SetActive(true);
		return controller;
	}

	static Texture2D Texture(string name, int width, int height) { Texture2D t = new Texture2D(width, height); t.name = name; return t; }

	// What a switch turns on: objects that are switched on and off as a whole.
	static ActivateableGameObjects Targets(params GameObject[] objects)
	{
		var targets = new ActivateableGameObjects();
		foreach (GameObject go in objects)
		{
			if (go.GetComponent<MonoBehaviour>() == null) go.AddComponent<GameObjectActivateable>();
			targets.mActivateables.Add(new ActivateableGameObject { mGameObject = go });
		}
		return targets;
	}

	// An object with an Animation holding the named clips, each a second long unless given.
	static GameObject Animated(string name, Vector3 at, params string[] clips)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		Animation animation = go.AddComponent<Animation>();
		foreach (string clip in clips) animation.AddClip(new AnimationClip(clip, 1f), clip);
		return go;
	}

	static AnimatableObject Animatable(GameObject go, string clip)
	{
		return new AnimatableObject { gameObj = go, animationClip = go.animation.GetClip(clip) };
	}

	// The chapter's dragonfly, which levers and chests send about.
	static dragonflyController DragonFly()
	{
		GameObject df = new GameObject("DragonFly");
		df.transform.position = new Vector3(0, 1, 0);
		new GameObject("ParticleTrail01").AddComponent<ParticleEmitter>().transform.parent = df.transform;
		Onslaught.Instance.ActiveChapter.DragonFly = df;
		return df.AddComponent<dragonflyController>();
	}

	[Fact]
	public void TheTriggerPlaysTheCinemasTracksInTimeThenTheSkipAndTheAbortButtonsEndThem()
	{
		Chapter();
		GameObject camera = Camera.main.gameObject;
		Assert.True(camera.GetComponent<CameraFollow>().enabled);
		GameObject actor = new GameObject("Priest");
		actor.AddComponent<Animation>().AddClip(new AnimationClip("PRIEST_RAISE", 2f), "PRIEST_RAISE");
		actor.AddComponent<AudioSource>();
		GameObject gate = new GameObject("Gate");
		GameObject mark = new GameObject("Mark");
		mark.transform.position = new Vector3(0, 5, -20);
		GameObject prefab = Engine.CreateInactive("Smoke");
		GameObject cinemas = new GameObject("Cinemas");

		// Four tracks, at 30 frames a second: the camera moves to (0,10,0) over 1 s, then warps to the mark; the
		// priest's animation and voice start at once, the gate is hidden at 0.5 s and smoke spawns there; the screen
		// fades to black over 2 s under a title, in fog for 2 s, with the game's camera control handed over; a skip button.
		var cameraTrack = new CinemaTrack { Name = "Camera" };
		var move = Clip<CinemaGoToTransformClip>(cameraTrack, 0, 30);
		move.Actor.Type = CinemaObject.ObjectType.ByName;
		move.Actor.ObjectName = "Onslaught/Main Camera";
		move.TargetPosition = new Vector3(0, 10, 0);
		move.AffectRotation = move.AffectScale = false;
		var warp = Clip<CinemaWarpToObjectClip>(cameraTrack, 60, 1);
		warp.Actor.PickedObject = camera;
		warp.Target.PickedObject = mark;
		var actorTrack = new CinemaTrack { Name = "Priest" };
		var anim = Clip<CinemaPlayAnimationClip>(actorTrack, 0, 60);
		anim.Actor.PickedObject = actor;
		anim.AnimClipName = "PRIEST_RAISE";
		var sound = Clip<CinemaPlaySoundClip>(actorTrack, 0, 1);
		sound.Actor.PickedObject = actor;
		sound.SoundClip = AudioClip.Create("vo_priest", 44100 * 3, 1, 44100, false, false);
		var hide = Clip<CinemaObjectCommandClip>(actorTrack, 15, 1);
		hide.Object.Type = CinemaObject.ObjectType.ByTag;
		gate.tag = "Respawn";
		hide.Object.ObjectTag = "Respawn";
		hide.Command = CinemaObjectCommandClip.CommandType.DisableObject;
		var spawn = Clip<CinemaSpawnObjectClip>(actorTrack, 15, 1);
		spawn.PrefabSource = prefab;
		spawn.Rename = true;
		spawn.NewName = "GateSmoke";
		spawn.Parent.PickedObject = cinemas;
		spawn.Position = new Vector3(1, 0, 0);
		var screenTrack = new CinemaTrack { Name = "Screen" };
		var fade = Clip<CinemaFadeScreenClip>(screenTrack, 0, 60);
		fade.FadeMode = CinemaFadeScreenClip.FadeType.FadeTo;
		var title = Clip<CinemaGUITextureClip>(screenTrack, 0, 90);
		title.texture = Texture("CinemaTitle", 200, 50);
		var fog = Clip<CinemaChangeRenderSettingsClip>(screenTrack, 0, 60);
		fog.Fog = true;
		fog.FogColor = Color.red;
		fog.RevertToPreviousSettingsOnFinish = true;
		Clip<CinemaChangeGameStateClip>(screenTrack, 0, 1).ChangeAction = CinemaChangeGameStateClip.ChangeType.DisableGameCameraControl;
		var controlTrack = new CinemaTrack { Name = "Control" };
		Clip<CinemaSkipCinemaClip>(controlTrack, 0, 600).SkipButtonTexture = Texture("SkipButton", 100, 40);
		CinemaController intro = Cinema("Intro", cinemas.transform, cameraTrack, actorTrack, screenTrack, controlTrack);
		// The skip cinema beside it puts the camera at its last place and hands it back to the game.
		var skipTrack = new CinemaTrack();
		var place = Clip<CinemaWarpToTransformClip>(skipTrack, 0, 1);
		place.Actor.PickedObject = camera;
		place.TargetPosition = new Vector3(0, 5, -20);
		Clip<CinemaChangeGameStateClip>(skipTrack, 0, 1).ChangeAction = CinemaChangeGameStateClip.ChangeType.EnableGameCameraControl;
		CinemaController introSkip = Cinema("Intro Skip", cinemas.transform, skipTrack);
		Assert.Equal(600, intro.LengthInFrames);
		// Each clip kind is registered under its name for the cinema editor.
		Assert.Equal(15, CinemaClipRegistry.ClipDescriptors.Count);
		Assert.Same(move.GetDescriptor(), CinemaClipRegistry.FindDescriptorByUiName("Go To Transform"));

		// The trigger in front of the player, with the cutscene flag on it.
		GameObject trigger = Box("CinemaTrigger", new Vector3(0, 1, 5), new Vector3(4, 4, 2));
		trigger.transform.parent = cinemas.transform;
		trigger.AddComponent<CinemaTriggerController>().mCinematic = intro;
		trigger.AddComponent<cutsceneController>();
		CharacterController player = Player(Vector3.zero);
		Engine.Run(5);
		Assert.False(CinemaManager.IsCinemaPlaying);

		player.Move(new Vector3(0, 0, 4.5f));
		Engine.Run(2);
		Assert.True(intro.IsPlaying);
		Assert.True(CinemaManager.IsCinemaPlaying);
		Assert.Contains("Cutscene activated", sLog);
		Assert.False(camera.GetComponent<CameraFollow>().enabled);
		Assert.True(actor.animation.IsPlaying("PRIEST_RAISE"));
		Assert.True(actor.audio.isPlaying);
		Assert.True(RenderSettings.fog);
		Assert.Equal(Color.red, RenderSettings.fogColor);

		// Half a second in: the camera is halfway, the screen a quarter dark, the title and skip button drawn.
		Engine.Run(23);
		float t = intro.CinemaTime;
		Assert.InRange(camera.transform.position.y, 10f * t - 0.5f, 10f * t + 0.5f);
		GUITexture overlay = GameObject.Find("CinemaFadeScreen").GetComponent<GUITexture>();
		Assert.InRange(overlay.color.a, 0.5f * t / 2f - 0.02f, 0.5f * t / 2f + 0.02f);
		Assert.True(TestGame.Shows("CinemaTitle"));
		Assert.True(TestGame.Shows("SkipButton"));
		Assert.False(gate.activeSelf);
		Assert.Equal(new Vector3(1, 0, 0), cinemas.transform.Find("GateSmoke").localPosition);

		// Past 2 s: the camera warped to the mark, the fade and the fog are gone, the animation stopped; the cinema
		// holds on.
		Engine.Run(80);
		Assert.False(RenderSettings.fog);
		Assert.Equal(new Vector3(0, 5, -20), camera.transform.position);
		Assert.Null(GameObject.Find("CinemaFadeScreen"));
		Assert.False(actor.animation.IsPlaying("PRIEST_RAISE"));
		Assert.True(intro.IsPlaying);

		// The skip key: the intro stops, its skip cinema plays and ends.
		camera.transform.position = Vector3.zero;
		Input.PressKey(KeyCode.A);
		Engine.Run(5);
		Assert.False(intro.IsPlaying);
		Assert.True(introSkip.IsFinished);
		Assert.Equal(new Vector3(0, 5, -20), camera.transform.position);
		Assert.True(camera.GetComponent<CameraFollow>().enabled);
		Assert.False(CinemaManager.IsCinemaPlaying);

		// A cinema with an abort button: clicking it aborts every clip, the fade goes at once and the abort's
		// prefab takes the cinema's place.
		var abortTrack = new CinemaTrack();
		var abortFade = Clip<CinemaFadeScreenClip>(abortTrack, 0, 300);
		abortFade.FadeMode = CinemaFadeScreenClip.FadeType.FadeFrom;
		var abort = Clip<CinemaAbortCinemaClip>(abortTrack, 0, 300);
		abort.AbortButtonTexture = Texture("AbortButton", 100, 40);
		abort.AbortButtonPosition = new Vector2(600, 700);
		abort.PrefabSource = Engine.CreateInactive("AfterAbort");
		abort.Parent.PickedObject = cinemas;
		CinemaController outro = Cinema("Outro", cinemas.transform, abortTrack);
		outro.GetComponent<CinemaController>().PlayCinema();
		Engine.Run(10);
		Assert.NotNull(GameObject.Find("CinemaFadeScreen"));
		Assert.True(TestGame.Shows("AbortButton"));
		Input.SetMouse(new Vector2(650f * Screen.width / 1366f, Screen.height - 720f * Screen.height / 768f), false);
		Input.PressKey(KeyCode.Mouse0);
		Engine.Run(3);
		Assert.NotNull(cinemas.transform.Find("AfterAbort(Clone)"));
		Assert.Null(GameObject.Find("CinemaFadeScreen"));
		Assert.False(outro.IsPlaying);
		Assert.False(CinemaManager.IsCinemaPlaying);

		// A skip clicked on the frame before time stops, with no skip cinema beside it: the cinema still runs to its
		// end on the next frame (a frame of its own, so a fast-forward that never ends fails the test).
		var endTrack = new CinemaTrack();
		Clip<CinemaSkipCinemaClip>(endTrack, 0, 300).SkipButtonTexture = Texture("EndSkip", 100, 40);
		CinemaController ending = Cinema("Ending", cinemas.transform, endTrack);
		ending.PlayCinema();
		Engine.Run(3);
		Input.SetMouse(new Vector2(50f * Screen.width / 1366f, Screen.height - 20f * Screen.height / 768f), false);
		Input.PressKey(KeyCode.Mouse0);
		Engine.Run(1);
		Time.timeScale = 0f;
		var frame = new System.Threading.Thread(() => Engine.Run(1)) { IsBackground = true };
		frame.Start();
		Assert.True(frame.Join(5000));
		Time.timeScale = 1f;
		Assert.True(ending.IsFinished);
		Assert.Empty(Engine.Exceptions);
		Application.RegisterLogCallback(null);
	}

	[Fact]
	public void TriggersAndSwitchesFireWhatTheyHoldWhenThePlayerStepsOnThem()
	{
		Chapter();
		dragonflyController dragonfly = DragonFly();
		CharacterController player = Player(new Vector3(0, 0, -10));
		InventoryManager inventory = player.gameObject.AddComponent<InventoryManager>();
		GameObject.FindWithTag("Chapter").AddComponent<OnslaughtMessageGUI>().enabled = false;

		// A one-time floor trigger that opens a door, and a one-shot trigger that lowers a bridge.
		GameObject door = Engine.CreateInactive("Door");
		SimpleTrigger simple = Box("SimpleTrigger", new Vector3(0, 1, 0), new Vector3(2, 2, 2)).AddComponent<SimpleTrigger>();
		simple.onTriggered = Targets(door);
		GameObject bridge = Animated("Bridge", new Vector3(0, 0, 20), "BRIDGE_LOWER");
		OneShotTrigger oneShot = Box("OneShotTrigger", new Vector3(5, 1, 0), new Vector3(2, 2, 2)).AddComponent<OneShotTrigger>();
		oneShot.affectedObjects = new[] { Animatable(bridge, "BRIDGE_LOWER") };
		// A crank the player holds for its delay and turn, then a cinema opens the gate; a non-reversing one let go early.
		GameObject gate = Engine.CreateInactive("CrankGate");
		var track = new CinemaTrack();
		CinemaObjectCommandClip open = Clip<CinemaObjectCommandClip>(track, 0, 1);
		open.Object.PickedObject = gate;
		open.Command = CinemaObjectCommandClip.CommandType.EnableObject;
		CinemaController gateCinema = Cinema("GateCinema", null, track);
		GameObject crankObject = Animated("Crank", new Vector3(10, 1, 0), "CRANK_TURN");
		crankObject.AddComponent<BoxCollider>().isTrigger = true;
		crankObject.transform.localScale = new Vector3(2, 2, 2);
		CrankController crank = crankObject.AddComponent<CrankController>();
		crank.affectedObjects = new[] { Animatable(crankObject, "CRANK_TURN") };
		crank.animationStartDelay = 0.5f;
		crank.dragonFlyTarget = crankObject;
		crank.cinematicAfterActivation = gateCinema;
		crank.interactiveAssets = new InteractiveEffectController[0];
		GameObject wheelObject = Animated("Wheel", new Vector3(15, 1, 0), "WHEEL_TURN");
		wheelObject.AddComponent<BoxCollider>().isTrigger = true;
		wheelObject.transform.localScale = new Vector3(2, 2, 2);
		NonReversingCrankController wheel = wheelObject.AddComponent<NonReversingCrankController>();
		wheel.affectedObjects = new[] { Animatable(wheelObject, "WHEEL_TURN") };
		wheel.dragonFlyTarget = wheelObject;
		wheel.interactiveAssets = new InteractiveEffectController[0];
		// A hammer switch that asks for its key, and three power-pod switches to be stepped on in order.
		GameObject hammerDoor = Engine.CreateInactive("HammerDoor");
		HammerSwitchTrigger hammer = Box("HammerSwitch", new Vector3(20, 1, 0), new Vector3(2, 2, 2)).AddComponent<HammerSwitchTrigger>();
		hammer.requiredInventoryItem = InventoryManager.Item.kHammerKey1C5R1;
		hammer.promptForKey = true;
		hammer.keyObject = new GameObject("HammerKey").AddComponent<InventoryObject>();
		hammer.onActivated = Targets(hammerDoor);
		GameObject podObject = Animated("PowerPod", new Vector3(30, 3, 10), "C3_R1_PowerPod_Vert_0", "C3_R1_PowerPod_Vert_1", "C3_R1_PowerPod_Vert_2", "C3_R1_PowerPod_Vert_3");
		podObject.AddComponent<AudioSource>();
		podObject.AddComponent<AudioManager>();
		podObject.AddComponent<Rotatable>();
		PowerPodController pod = podObject.AddComponent<PowerPodController>();
		GameObject[] lights = { Engine.CreateInactive("Light1"), Engine.CreateInactive("Light2"), Engine.CreateInactive("Light3") };
		pod.stages = lights.Select(l => Targets(l)).ToArray();
		GameObject podDoor = Engine.CreateInactive("PodDoor");
		pod.onComplete = Targets(podDoor);
		var podSwitches = new Vector3[3];
		for (int stage = 1; stage <= 3; stage++)
		{
			podSwitches[stage - 1] = new Vector3(25 + 5 * stage, 1, 0);
			PowerPodSwitchController podSwitch = Box("PodSwitch" + stage, podSwitches[stage - 1], new Vector3(2, 2, 2)).AddComponent<PowerPodSwitchController>();
			podSwitch.powerPod = pod;
			podSwitch.stage = stage;
			podSwitch.onActivated = new ActivateableGameObjects();
		}
		Engine.Run(3);

		// The floor trigger opens the door once; the bridge trigger lowers the bridge once.
		player.Move(new Vector3(0, 0, 10));
		Engine.Run(2);
		Assert.True(door.activeSelf);
		Assert.False(simple.collider.enabled);
		player.transform.position = new Vector3(5, 0, 0);
		Engine.Run(2);
		Assert.True(bridge.animation.IsPlaying("BRIDGE_LOWER"));
		Assert.False(oneShot.collider.enabled);

		// On the crank: it turns after its delay while the dragonfly flies to orbit it, then it hides and its cinema
		// opens the gate.
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Run(10);
		Assert.Equal(SimpleStateMachine.eState.kActivating, crank.State);
		Assert.False(crankObject.animation.IsPlaying("CRANK_TURN"));
		Assert.True(Vector3.Distance(dragonfly.transform.position, crankObject.transform.position) < 3f);
		Engine.Run(30);
		Assert.True(crankObject.animation.IsPlaying("CRANK_TURN"));
		Engine.Run(55);
		Assert.False(crankObject.activeSelf);
		Assert.True(gate.activeSelf);

		// The wheel let go before it is round turns back and is left as it was.
		player.transform.position = new Vector3(15, 0, 0);
		Engine.Run(20);
		Assert.Equal(SimpleStateMachine.eState.kActivating, wheel.State);
		player.transform.position = new Vector3(15, 0, -10);
		Engine.Run(2);
		Assert.Equal(SimpleStateMachine.eState.kInactive, wheel.State);
		Assert.Equal(-1f, wheelObject.animation["WHEEL_TURN"].speed);
		Assert.True(wheelObject.activeSelf);

		// Without the key the hammer switch stays shut and pauses the game on its prompt until answered; with the key
		// it takes it and opens its door.
		player.transform.position = new Vector3(20, 0, 0);
		Engine.Run(2);
		Assert.False(hammerDoor.activeSelf);
		Assert.True(TestGame.Shows("Message_box"));
		Assert.Equal(0f, Time.timeScale);
		TestGame.Press(KeyCode.A);
		Assert.Equal(1f, Time.timeScale);
		player.transform.position = new Vector3(20, 0, -10);
		Engine.Run(2);
		inventory.Acquire(InventoryManager.Item.kHammerKey1C5R1);
		player.transform.position = new Vector3(20, 0, 0);
		Engine.Run(2);
		Assert.True(hammerDoor.activeSelf);
		Assert.False(inventory.IsAcquired(InventoryManager.Item.kHammerKey1C5R1));

		// The pod: the first switch lights the first stage and speeds it; a switch out of turn puts it back to the
		// start; the three in order light all three and open its door.
		System.Action<int> stepOn = stage =>
		{
			player.transform.position = podSwitches[stage - 1] - Vector3.up;
			Engine.Run(2);
			player.transform.position = podSwitches[stage - 1] + new Vector3(0, -1, -10);
			Engine.Run(2);
		};
		stepOn(1);
		Assert.Equal(1, pod.GetCurrentStage());
		Assert.True(lights[0].activeSelf);
		Assert.Equal(162f, podObject.GetComponent<Rotatable>().speed);
		Assert.True(podObject.animation.IsPlaying("C3_R1_PowerPod_Vert_1"));
		stepOn(3);
		Assert.Equal(0, pod.GetCurrentStage());
		Assert.False(lights[0].activeSelf);
		stepOn(1);
		stepOn(2);
		Assert.False(podDoor.activeSelf);
		stepOn(3);
		Assert.Equal(3, pod.GetCurrentStage());
		Assert.True(lights.All(l => l.activeSelf));
		Assert.True(podDoor.activeSelf);
		Assert.Empty(Engine.Exceptions);
		Application.RegisterLogCallback(null);
	}


	// A light-puzzle statue with its beam, its glow and the button that turns it.
	static LightPuzzlePriestController Priest(string name, Vector3 at, float targetAngle, LightPuzzleConnector previous, LightPuzzleConnector next)
	{
		GameObject go = Engine.CreateInactive(name);
		go.transform.position = at;
		go.AddComponent<LineRenderer>();
		LightPuzzlePriestController priest = go.AddComponent<LightPuzzlePriestController>();
		priest.mRotationSpeed = 30f;
		priest.targetAngle = targetAngle;
		priest.previousConnector = previous;
		priest.next = next;
		priest.start = Child("BeamStart", go, Vector3.up).transform;
		priest.targetPosition = Child("BeamTarget", go, Vector3.up).transform;
		priest.onActivePSGameObject = Child("Glow", go);
		priest.onActivePSGameObject.AddComponent<ParticleSystem>();
		go.SetActive(true);
		return priest;
	}

	// A turning symbol block, and beside it its effects: the glow, the grinding dust, the floor button and its trigger.
	static SymbolBlockController SymbolBlock(string name, Vector3 at)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		GameObject effects = new GameObject(name + "Effects");
		effects.transform.position = at;
		Child("Glow", effects).AddComponent<ParticleSystem>();
		Child("Grind", effects).AddComponent<ParticleSystem>();
		Child("Button", effects).AddComponent<ParticleSystem>();
		GameObject trigger = Child("Trigger", effects, new Vector3(0, 1, -3));
		trigger.transform.localScale = new Vector3(2, 2, 2);
		trigger.AddComponent<BoxCollider>().isTrigger = true;
		trigger.AddComponent<SymbolBlockTrigger>();
		SymbolBlockController block = go.AddComponent<SymbolBlockController>();
		block.effectsGroup = effects;
		block.waitTime = 5f;
		return block;
	}

	[Fact]
	public void PuzzlesOpenWhenThePlayerTurnsTheStatuesAndHoldsTheSymbolBlocks()
	{
		Chapter();
		CameraFollow camera = Camera.main.GetComponent<CameraFollow>();
		CharacterController player = Player(new Vector3(0, 0, -10));

		// Two statues whose light must reach the bridge, each turned while the player stands on its button; the
		// bridge's cinema lowers it.
		GameObject bridgeSpan = Engine.CreateInactive("BridgeSpan");
		var track = new CinemaTrack();
		CinemaObjectCommandClip lower = Clip<CinemaObjectCommandClip>(track, 0, 1);
		lower.Object.PickedObject = bridgeSpan;
		lower.Command = CinemaObjectCommandClip.CommandType.EnableObject;
		GameObject bridgeObject = Engine.CreateInactive("LightBridge");
		LightPuzzleBridgeController bridge = bridgeObject.AddComponent<LightPuzzleBridgeController>();
		bridge.cinematic = Cinema("BridgeCinema", null, track);
		bridge.darkGem = Child("DarkGem", bridgeObject);
		bridge.lightGem = Child("LightGem", bridgeObject);
		bridge.targetPosition = bridgeObject.transform;
		LightPuzzlePriestController first = Priest("Priest1", new Vector3(0, 0, 5), 30f, null, null);
		LightPuzzlePriestController second = Priest("Priest2", new Vector3(10, 0, 5), 45f, first, bridge);
		first.next = second;
		bridge.previousConnector = second;
		var buttons = new LightPuzzleButtonTrigger[2];
		for (int i = 0; i < 2; i++)
		{
			buttons[i] = Box("LightButton" + (i + 1), new Vector3(10 * i, 1, 0), new Vector3(2, 2, 2)).AddComponent<LightPuzzleButtonTrigger>();
			buttons[i].targetPriest = i == 0 ? first : second;
		}
		bridge.triggers = buttons;
		bridgeObject.SetActive(true);

		// Two symbol blocks on a console that must both face forward at once; the console then opens its gate.
		GameObject gate = Animated("SymbolGate", new Vector3(20, 0, 20), "GATE_OPEN");
		SymbolBlockController[] blocks = { SymbolBlock("Block1", new Vector3(20, 0, 5)), SymbolBlock("Block2", new Vector3(30, 0, 5)) };
		SymbolConsoleController console = new GameObject("Console").AddComponent<SymbolConsoleController>();
		console.triggers = blocks.Select(b => b.effectsGroup.GetComponentInChildren<SymbolBlockTrigger>()).ToArray();
		console.onCompletionAOs = new AnimatableObject[0];
		console.gateObject = Animatable(gate, "GATE_OPEN");
		console.keyObject = new GameObject("ConsoleKey").AddComponent<InventoryObject>();
		Engine.Run(3);

		// On the first button the camera closes in and the statue turns until its light lines up, where it lingers;
		// off the button the camera is handed back and the statue stays lit.
		player.transform.position = new Vector3(0, 0, 0);
		Engine.Run(20);
		Assert.Equal(CameraFollow.eCameraMode.kGameplayOverride, camera.CameraMode);
		Assert.Equal(0.75f, camera.CameraZoom);
		Assert.False(first.isActivated);
		Engine.Run(40);
		Assert.True(first.isActivated);
		Assert.True(first.onActivePSGameObject.GetComponent<ParticleSystem>().isPlaying);
		Assert.InRange(first.transform.eulerAngles.y, 25f, 35f);
		player.transform.position = new Vector3(0, 0, -10);
		Engine.Run(100);
		Assert.Equal(CameraFollow.eCameraMode.kAction, camera.CameraMode);
		Assert.True(first.isActivated);
		Assert.False(bridgeSpan.activeSelf);

		// The second statue lit behind the first: the bridge's cinema lowers the bridge and both buttons go dead.
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Run(80);
		Assert.True(second.isActivated);
		Engine.Run(3);
		Assert.True(bridge.isActivated);
		Assert.True(bridgeSpan.activeSelf);
		Assert.All(buttons, b => Assert.False(b.collider.enabled));
		player.transform.position = new Vector3(10, 0, -10);
		Engine.Run(2);

		// A block held turns to face forward and glows; let go, it turns back after its wait.
		player.transform.position = new Vector3(20, 0, 2);
		Engine.Run(100);
		Assert.True(blocks[0].IsActivated());
		Assert.InRange(blocks[0].transform.eulerAngles.y, 175f, 185f);
		player.transform.position = new Vector3(20, 0, -10);
		Engine.Run(240);
		Assert.True(blocks[0].IsActivated());
		Engine.Run(120);
		Assert.False(blocks[0].IsActivated());
		Assert.True(blocks[0].transform.eulerAngles.y < 5f || blocks[0].transform.eulerAngles.y > 355f);
		Assert.False(gate.animation.IsPlaying("GATE_OPEN"));

		// Both held within the wait: the console opens its gate, and the blocks stay as they are.
		player.transform.position = new Vector3(20, 0, 2);
		Engine.Run(100);
		player.transform.position = new Vector3(30, 0, 2);
		Engine.Run(100);
		Assert.True(gate.animation.IsPlaying("GATE_OPEN"));
		Assert.All(console.triggers, t => Assert.False(t.collider.enabled));
		Assert.True(blocks[0].IsActivated() && blocks[1].IsActivated());
		Assert.Empty(Engine.Exceptions);
		Application.RegisterLogCallback(null);
	}

	[Fact]
	public void HazardsAndTrapsHurtPushAndDropThePlayerWhereSheStands()
	{
		Chapter(() =>
		{
			GameObject spark = Prefab("Spark");
			spark.AddComponent<effectInstanceManager>();
			GameObject fireball = Prefab("HiveLampTrapBreak");
			fireball.AddComponent<BoxCollider>().isTrigger = true;
			for (int i = 0; i < 5; i++) Child("Particles" + i, fireball).AddComponent<ParticleSystem>();
			fireball.AddComponent<HiveLampFireballController>();
			GameObject crosshair = Prefab("HiveLampTrapTarget");
			crosshair.AddComponent<ParticleSystem>().playOnAwake = false;
			return new[] { spark, fireball, crosshair };
		});
		CharacterController player = Player(new Vector3(0, 0, -10));
		Received received = player.GetComponent<Received>();
		System.Func<int> hazards = () => sLog.Count(l => l.StartsWith("Incremented Hazard Count"));

		// A spike trap switched on by its lever: its warning first, its spikes and hurt after the delay, every step.
		GameObject warning = Engine.CreateInactive("Warning"), spikes = Engine.CreateInactive("Spikes");
		GameObject trapObject = Box("SpikeTrap", new Vector3(0, 1, 0), new Vector3(3, 2, 3));
		trapObject.SetActive(false);
		trapObject.collider.enabled = false;
		HazardController trap = trapObject.AddComponent<HazardController>();
		trap.damageAmount = 10f;
		trap.damageFlags = new[] { damageParams.eDamageFlag.kNormal };
		trap.onPreActivate = Targets(warning);
		trap.onActivated = Targets(spikes);
		trap.colliderActivateDelay = 0.5f;
		trapObject.SetActive(true);
		// A fire, a wind blowing along +x, an electric wall of one arc that is on and off a second each.
		GameObject fire = Box("Fire", new Vector3(10, 1, 0), new Vector3(3, 2, 3));
		Child("Flames", fire).AddComponent<ParticleSystem>();
		fire.AddComponent<FireHazardController>();
		GameObject windObject = new GameObject("Wind");
		windObject.transform.position = new Vector3(20, 1, 0);
		windObject.transform.rotation = Quaternion.LookRotation(Vector3.right);
		windObject.AddComponent<CapsuleCollider>().isTrigger = true;
		windObject.transform.localScale = new Vector3(3, 2, 3);
		GameObject gust = Child("Gust", windObject);
		gust.AddComponent<MeshRenderer>();
		WindHazardController wind = windObject.AddComponent<WindHazardController>();
		wind.onActivated = new ActivateableGameObjects();
		GameObject wallObject = Engine.CreateInactive("ElectricWall");
		wallObject.transform.position = new Vector3(30, 1, 0);
		wallObject.transform.localScale = new Vector3(3, 2, 3);
		wallObject.AddComponent<BoxCollider>().isTrigger = true;
		GameObject arc = Child("Arc", wallObject);
		arc.AddComponent<ParticleSystem>();
		Child("ArcShadow", arc).AddComponent<ParticleSystem>();
		Child("SparkPoint", arc);
		wallObject.AddComponent<ElectricWallController>().enableDisableSequence = new[] { 1f, 1f };
		wallObject.SetActive(true);
		// A button that turns a pole until it connects and powers a door; floor tiles that flip in a wave; a
		// hive lamp over the player that drops, bursts and burns.
		GameObject poweredDoor = Engine.CreateInactive("PoweredDoor");
		ElectricPoleController pole = new GameObject("Pole").AddComponent<ElectricPoleController>();
		pole.transform.position = new Vector3(40, 0, 5);
		pole.targetAngle = 90f;
		pole.speed = 4f;
		pole.onConnected = Targets(poweredDoor);
		Box("PoleButton", new Vector3(40, 1, 0), new Vector3(2, 2, 2)).AddComponent<ButtonTrigger>().onActivated = Targets(pole.gameObject);
		GameObject floor = Engine.CreateInactive("FloorTiles");
		var tiles = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			tiles[i] = Box("Tile" + i, new Vector3(50 + 2 * i, 0, 0), new Vector3(2, 0.2f, 2));
			tiles[i].AddComponent<Spinable>().tileIndex = i;
		}
		FloorTileController floorTiles = floor.AddComponent<FloorTileController>();
		floorTiles.TileCount = 3;
		floorTiles.pulses = new[] { Targets(tiles) };
		floorTiles.TimeBetweenWaves = new[] { 4f };
		floorTiles.WaveSpeeds = new[] { 0.5f };
		floorTiles.TileFlipSpeeds = new[] { 1f };
		floorTiles.WaitForEachTile = new[] { false };
		floorTiles.ReverseDirection = new[] { false };
		floorTiles.StartDelay = new[] { 0f };
		var lamps = new DroppingLampController[2];
		for (int i = 0; i < 2; i++)
		{
			lamps[i] = new GameObject("HiveLamp" + i).AddComponent<DroppingLampController>();
			lamps[i].transform.position = new Vector3(70, 6, 0.4f * i);
		}
		DroppingLampTrigger lampTrigger = Box("LampTrigger", new Vector3(70, 1, 0), new Vector3(6, 2, 6)).AddComponent<DroppingLampTrigger>();
		lampTrigger.mAffectedObjects = lamps.ToArray();
		lampTrigger.mDropTime = 0.5f;
		Engine.Run(3);

		// The trap hurts nobody until its lever; then the warning, and after the delay the spikes and hurt.
		player.Move(new Vector3(0, 0, 10));
		Engine.Run(10);
		Assert.Empty(received.Damage);
		trap.Activate();
		Engine.Run(10);
		Assert.True(warning.activeSelf);
		Assert.Empty(received.Damage);
		Engine.Run(30);
		Assert.False(warning.activeSelf);
		Assert.True(spikes.activeSelf);
		Assert.InRange(received.Damage.Count, 5, 20);
		Assert.All(received.Damage, d => Assert.Equal(10f, d.mDamageAmount));
		Assert.Equal(received.Damage.Count, hazards());
		trap.Deactivate();
		Engine.Run(2);
		int hurt = received.Damage.Count;
		Engine.Run(10);
		Assert.Equal(hurt, received.Damage.Count);

		// The fire burns her while she stands in it.
		received.Damage.Clear();
		player.transform.position = new Vector3(10, 0, 0);
		Engine.Run(10);
		Assert.InRange(received.Damage.Count, 5, 10);
		Assert.All(received.Damage, d => Assert.Equal(20f, d.mDamageAmount));

		// The wind pushes her along it, and stops pushing when switched off or when she leaves.
		player.transform.position = new Vector3(20, 0, 0);
		Engine.Run(3);
		Assert.True((received.Push - Vector3.right).magnitude < 1e-4f);
		wind.Deactivate();
		Engine.Run(3);
		Assert.Equal(Vector3.zero, received.Push);
		Assert.False(gust.renderer.enabled);
		wind.Activate();
		Engine.Run(3);
		Assert.True((received.Push - Vector3.right).magnitude < 1e-4f);
		player.transform.position = new Vector3(20, 0, -10);
		Engine.Run(3);
		Assert.Equal(Vector3.zero, received.Push);

		// The electric wall zaps her as she steps in, and again each time it comes back on.
		received.Damage.Clear();
		player.transform.position = new Vector3(30, 0, 0);
		Engine.Run(3);
		int zaps = received.Damage.Count(d => d.mDamageAmount == 75f);
		Engine.Run(100);
		Assert.Equal(zaps + 1, received.Damage.Count(d => d.mDamageAmount == 75f));
		player.transform.position = new Vector3(30, 0, -10);
		Engine.Run(2);

		// On the button the pole turns until it connects and powers its door.
		player.transform.position = new Vector3(40, 0, 0);
		Engine.Run(10);
		Assert.False(poweredDoor.activeSelf);
		Engine.Run(100);
		Assert.Equal(90f, pole.transform.eulerAngles.y, 1);
		Assert.True(poweredDoor.activeSelf);

		// On the last tile as the floor starts: the wave flips the tiles one after another, reaching hers after 1 s,
		// and again with the next wave.
		player.transform.position = new Vector3(54, 0, 0);
		floor.SetActive(true);
		Engine.Run(45);
		Assert.Equal(0, received.Falls);
		Assert.NotEqual(Quaternion.identity, tiles[1].transform.rotation);
		Engine.Run(15);
		Assert.Equal(1, received.Falls);
		Engine.Run(200);
		Assert.Equal(2, received.Falls);

		// Under the lamps: one is let go after the drop time, its mark lit, falls, bursts and burns her; then the other.
		received.Damage.Clear();
		player.transform.position = new Vector3(70, 0, 0);
		Engine.Run(40);
		Assert.True(GameObject.Find("PoolManager/HiveLampTrapTargetPool/HiveLampTrapTarget").GetComponent<ParticleSystem>().isPlaying);
		Assert.Empty(received.Damage);
		Engine.Run(250);
		Assert.Equal(0.5f, lampTrigger.mAffectedObjects[0].transform.position.y);
		Assert.Equal(6f, lampTrigger.mAffectedObjects[1].transform.position.y);
		Assert.Equal(1, received.Damage.Count(d => d.mDamageAmount == 100f));
		Engine.Run(250);
		Assert.Equal(0.5f, lampTrigger.mAffectedObjects[1].transform.position.y);
		Assert.Equal(2, received.Damage.Count(d => d.mDamageAmount == 100f));
		Assert.Empty(Engine.Exceptions);
		Application.RegisterLogCallback(null);
	}

	// The player's swing as her controller sends it to what it reaches.
	static void Swing(GameObject target, uint flags, float amount = 50f)
	{
		damageParams hit = new damageParams();
		hit.mDamageAmount = amount;
		hit.mDamageFlags = flags;
		target.SendMessage("DamageMessage", hit);
		Engine.Run(2);
	}

	static GameObject Effect(string name)
	{
		GameObject effect = Prefab(name);
		Child("Particles", effect).AddComponent<ParticleSystem>().loop = false;
		effect.AddComponent<effectInstanceManager>();
		return effect;
	}

	[Fact]
	public void BreakablesBreakUnderThePlayersSwingsAndTheChestOpensForHer()
	{
		Chapter(() =>
		{
			GameObject healthPickup = Prefab("HealthPickup");
			healthPickup.AddComponent<Pickup>().PickupType = Pickup.ePickupType.kHealth;
			GameObject mana = Prefab("ManaPickup");
			mana.AddComponent<Pickup>().PickupType = Pickup.ePickupType.kMana;
			return new[] { Effect("BarrelParticles"), Effect("BarrelWaterSpray"), Effect("FireSteam"), Effect("BarricadeParticles"), Effect("PillarSmash"), healthPickup, mana };
		});
		dragonflyController dragonfly = DragonFly();
		CharacterController player = Player(new Vector3(0, 0, -2));
		Received received = player.GetComponent<Received>();
		uint special = damageParams.kDamageFlagGroundAttack, swing = damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagGroundAttack;

		// A barrel of three looks, a water barrel by a fire, a barricade of three sets of planks, a debris pile of
		// three, a pillar, a vase that breaks by its animation.
		GameObject barrel = Engine.CreateInactive("Barrel");
		for (int i = 0; i < 3; i++) Child("Barrel_" + i, barrel);
		barrel.AddComponent<BoxCollider>();
		barrel.AddComponent<BarrelController>();
		barrel.SetActive(true);
		GameObject fire = Engine.CreateInactive("BarrelFire");
		fire.transform.position = new Vector3(10, 0, 2);
		fire.AddComponent<BoxCollider>().isTrigger = true;
		Child("Flames", fire).AddComponent<ParticleSystem>();
		GameObject waterBarrel = Engine.CreateInactive("WaterBarrel");
		waterBarrel.transform.position = new Vector3(10, 0, 0);
		for (int i = 0; i < 3; i++) Child("WaterBarrel_" + i, waterBarrel);
		waterBarrel.AddComponent<BoxCollider>();
		waterBarrel.AddComponent<AudioSource>();
		WaterBarrelController water = waterBarrel.AddComponent<WaterBarrelController>();
		water.fireEffects = new[] { fire.AddComponent<effectInstanceManager>() };
		water.fireColliderDelay = 0.5f;
		fire.SetActive(true);
		waterBarrel.SetActive(true);
		GameObject barricade = Engine.CreateInactive("Barricade");
		barricade.transform.position = new Vector3(20, 0, 0);
		for (int i = 0; i < 3; i++) Child("Plank", Child("Set" + i, barricade));
		barricade.AddComponent<BoxCollider>();
		barricade.AddComponent<BarricadeController>();
		barricade.SetActive(true);
		GameObject debris = Engine.CreateInactive("DebrisPile");
		debris.transform.position = new Vector3(30, 0, 0);
		debris.AddComponent<BoxCollider>();
		BarricadeDebrisController pile = debris.AddComponent<BarricadeDebrisController>();
		pile.mSetOrderList = Enumerable.Range(0, 3).Select(i => Child("Debris" + i, debris)).ToList();
		debris.SetActive(true);
		GameObject pillar = Engine.CreateInactive("Pillar");
		pillar.transform.position = new Vector3(40, 0, 0);
		GameObject whole = Child("Pillar_Normal", pillar), broken = Child("Pillar_Broken", pillar);
		pillar.AddComponent<BreakableObjectController>().mEffectName = "PillarSmash";
		pillar.SetActive(true);
		GameObject vase = Engine.CreateInactive("Vase");
		vase.transform.position = new Vector3(50, 0, 0);
		vase.AddComponent<BoxCollider>();
		Animation vaseBreak = vase.AddComponent<Animation>();
		vaseBreak.AddClip(new AnimationClip("VASE_BREAK", 1f), "VASE_BREAK");
		vaseBreak.clip = vaseBreak.GetClip("VASE_BREAK");
		vaseBreak.playAutomatically = false;
		vase.AddComponent<BreakableObjectAnimatedController>().mEffectName = "PillarSmash";
		vase.SetActive(true);
		// A treasure chest, its dummy rig holding the dragonfly's perch and the key, and the trigger before it.
		GameObject chestRoot = new GameObject("TreasureChest");
		chestRoot.transform.position = new Vector3(60, 0, 0);
		GameObject chest = Animated("Treasure_Chest", new Vector3(60, 0, 3), "TREASURE_CHEST_OPEN");
		chest.transform.parent = chestRoot.transform;
		chest.AddComponent<AudioSource>();
		chest.AddComponent<AudioManager>();
		GameObject dummy = Child("DummyAnimation_Treasure_Chest", chestRoot);
		GameObject rig = Animated("DummyAnimation_Treasure_Chest", new Vector3(60, 0, 3), "DUMMY_TREASURE_CHEST_OPEN", "DUMMY_TREASURE_CHEST_LOOP");
		rig.transform.parent = dummy.transform;
		Child("Attach_Dragonfly", rig, new Vector3(0, 2, 0));
		InventoryObject key = Child("Attach_Treasure", rig, Vector3.up).AddComponent<InventoryObject>();
		key.item = InventoryManager.Item.kGateKey;
		GameObject chestTrigger = Box("ChestTrigger", new Vector3(60, 1, 1), new Vector3(3, 2, 2));
		chestTrigger.transform.parent = chestRoot.transform;
		chestTrigger.AddComponent<TreasureChestController>();
		Engine.Run(3);

		// The barrel: a light blow cracks it one look further; her swing breaks it, drops a pickup that flies to her.
		Swing(barrel, special);
		Assert.True(barrel.transform.GetChild(1).gameObject.activeSelf);
		Assert.False(barrel.transform.GetChild(0).gameObject.activeSelf);
		Swing(barrel, swing);
		Assert.True(barrel.transform.GetChild(2).gameObject.activeSelf);
		Assert.False(barrel.collider.enabled);
		Engine.Run(150);
		Assert.Equal(25f, received.Health + received.Mana);

		// The water barrel's first blow only spills it, putting out the fire beside it; its next swing breaks it.
		player.transform.position = new Vector3(10, 0, -2);
		Swing(waterBarrel, swing);
		Assert.True(waterBarrel.transform.GetChild(1).gameObject.activeSelf);
		Assert.True(fire.collider.enabled);
		Engine.Run(30);
		Assert.False(fire.collider.enabled);
		Swing(waterBarrel, swing);
		Assert.True(waterBarrel.transform.GetChild(2).gameObject.activeSelf);

		// The barricade loses a set of planks for each third of its health, and is down at the last.
		Swing(barricade, swing, 40f);
		Assert.False(barricade.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(barricade.transform.GetChild(1).gameObject.activeSelf);
		Swing(barricade, swing, 40f);
		Swing(barricade, swing, 40f);
		Assert.False(barricade.transform.GetChild(2).gameObject.activeSelf);
		Assert.False(barricade.collider.enabled);

		// The debris pile shows its next heap each time a heap's health is spent, and is cleared at the last.
		Swing(debris, swing, 120f);
		Assert.True(pile.mSetOrderList[1].activeSelf);
		Assert.False(pile.mSetOrderList[0].activeSelf);
		Swing(debris, swing, 120f);
		Assert.True(pile.mSetOrderList[2].activeSelf);
		Assert.False(debris.collider.enabled);

		// The pillar shows its broken model; the vase plays its breaking and drops a health pickup.
		Swing(pillar, swing);
		Assert.False(whole.activeSelf);
		Assert.True(broken.activeSelf);
		float health = received.Health;
		player.transform.position = new Vector3(50, 0, -2);
		Swing(vase, swing);
		Assert.True(vaseBreak.IsPlaying("VASE_BREAK"));
		Assert.False(vase.collider.enabled);
		Engine.Run(150);
		Assert.Equal(health + 25f, received.Health);

		// At the chest: it opens and the dragonfly perches on it while it does; after 3 s the key is hers to take.
		player.transform.position = new Vector3(60, 0, 0);
		Engine.Run(2);
		Assert.True(chest.animation.IsPlaying("TREASURE_CHEST_OPEN"));
		Assert.True(rig.animation.IsPlaying("DUMMY_TREASURE_CHEST_OPEN"));
		Assert.False(chestTrigger.activeSelf);
		Engine.Run(30);
		Vector3 perch = rig.transform.Find("Attach_Dragonfly").position;
		Assert.True(Vector3.Distance(dragonfly.transform.position, perch) < 1f);
		Engine.Run(30);
		Assert.True(Vector3.Distance(dragonfly.transform.position, perch) > 1f);
		Assert.Empty(received.Items);
		Engine.Run(100);
		Assert.Empty(received.Items);
		player.transform.position = new Vector3(60, 0, 2);
		Engine.Run(2);
		Assert.Equal(InventoryManager.Item.kGateKey, Assert.Single(received.Items));
		Assert.False(key.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
		Application.RegisterLogCallback(null);
	}

	[Fact]
	public void AButtonSwitchesEveryKindOfActivateableAndCameraVolumesReframeThePlayer()
	{
		Chapter(() =>
		{
			GameObject flamePrefab = Prefab("TorchFlame");
			flamePrefab.AddComponent<ParticleSystem>().playOnAwake = false;
			flamePrefab.AddComponent<ParticleSystemActivateable>();
			return new[] { flamePrefab };
		});
		CameraFollow camera = Camera.main.GetComponent<CameraFollow>();
		CharacterController player = Player(new Vector3(0, 0, -10));

		// What one floor button holds: a bridge that appears, an invisible wall that goes (turned off), a chime, a gate
		// whose opening raises dust and then plays a cinema, a torch lit from the pool, a brazier's flames.
		GameObject bridge = Engine.CreateInactive("Bridge");
		bridge.AddComponent<GameObjectActivateable>();
		GameObject wall = Box("InvisibleWall", new Vector3(0, 1, 10), new Vector3(4, 2, 1), false);
		wall.AddComponent<ColliderActivateable>();
		GameObject chime = new GameObject("Chime");
		chime.AddComponent<AudioSource>().clip = AudioClip.Create("sfx_chime", 44100 * 2, 1, 44100, false, false);
		chime.AddComponent<AudioActivateable>();
		GameObject dust = new GameObject("Dust");
		dust.AddComponent<ParticleSystem>().playOnAwake = false;
		dust.AddComponent<ParticleSystemActivateable>();
		GameObject opened = Engine.CreateInactive("GateOpenedMarker");
		var track = new CinemaTrack();
		CinemaObjectCommandClip mark = Clip<CinemaObjectCommandClip>(track, 0, 1);
		mark.Object.PickedObject = opened;
		mark.Command = CinemaObjectCommandClip.CommandType.EnableObject;
		GameObject cinemaHolder = new GameObject("GateCinemaTrigger");
		cinemaHolder.AddComponent<CinematicActivateable>().cinema = Cinema("GateCinema", null, track);
		GameObject gate = Animated("Gate", new Vector3(0, 0, 12), "GATE_RAISE");
		AnimationActivateable gateOpening = gate.AddComponent<AnimationActivateable>();
		gateOpening.ao = Animatable(gate, "GATE_RAISE");
		gateOpening.onAnimating = Targets(dust);
		gateOpening.onComplete = Targets(cinemaHolder);
		GameObject torchHolder = new GameObject("TorchHolder");
		torchHolder.transform.position = new Vector3(3, 2, 0);
		InstancedPSActivateable torch = torchHolder.AddComponent<InstancedPSActivateable>();
		torch.particleSystemName = "TorchFlame";
		torch.looping = true;
		GameObject brazier = new GameObject("Brazier");
		brazier.AddComponent<ParticleSystem>().playOnAwake = false;
		Child("Embers", brazier).AddComponent<ParticleSystem>().playOnAwake = false;
		brazier.AddComponent<ParticleSystemActivateable>();
		ButtonTrigger button = Box("FloorButton", new Vector3(0, 1, 0), new Vector3(2, 2, 2)).AddComponent<ButtonTrigger>();
		button.onActivated = Targets(bridge, wall, chime, gate, torchHolder, brazier);
		button.onActivated.mActivateables[1].mTurnOn = false;

		// Camera volumes on her way: an offset, a far clip plane, a close-up volume, and two side triggers that set
		// the camera's mode and turn as she leaves them to one side.
		Box("CameraOffset", new Vector3(20, 1, 0), new Vector3(2, 2, 2)).AddComponent<CameraOffsetTrigger>().cameraOffset = new Vector3(0, 5, 0);
		Box("FarClip", new Vector3(25, 1, 0), new Vector3(2, 2, 2)).AddComponent<CameraFarClipPlaneTrigger>().mfarClipDistance = 80f;
		Box("CloseUp", new Vector3(30, 1, 0), new Vector3(2, 2, 2)).AddComponent<CameraModeVolumeTrigger>().cameraZoom = 0.2f;
		CameraModeTrigger modes = Box("ModeSides", new Vector3(35, 1, 0), new Vector3(2, 2, 2)).AddComponent<CameraModeTrigger>();
		modes.rightSideMode = CameraFollow.eCameraMode.kMovement;
		modes.leftSideMode = CameraFollow.eCameraMode.kAction;
		CameraRotationTrigger turns = Box("TurnSides", new Vector3(40, 1, 0), new Vector3(2, 2, 2)).AddComponent<CameraRotationTrigger>();
		turns.rightSideRotation = new CameraFollow.RotateParams { targetAngle = 45f, smoothTime = 1f };
		turns.leftSideRotation = new CameraFollow.RotateParams { targetAngle = -45f, smoothTime = 2f };
		Engine.Run(3);

		// On the button: everything it holds switches; the gate's dust while it rises, then its cinema.
		player.Move(new Vector3(0, 0, 10));
		Engine.Run(2);
		Assert.True(bridge.activeSelf);
		Assert.False(wall.collider.enabled);
		Assert.True(chime.audio.isPlaying);
		Assert.True(gate.animation.IsPlaying("GATE_RAISE"));
		Assert.True(dust.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(brazier.GetComponent<ParticleSystem>().isPlaying && brazier.transform.Find("Embers").GetComponent<ParticleSystem>().isPlaying);
		GameObject flame = GameObject.Find("PoolManager/TorchFlamePool/TorchFlame");
		Assert.Equal(torchHolder.transform.position, flame.transform.position);
		Assert.True(flame.GetComponent<ParticleSystem>().isPlaying);
		Assert.False(opened.activeSelf);
		Engine.Run(55);
		Assert.False(dust.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(opened.activeSelf);

		// Off the button: the bridge goes, the wall is back, the chime stops, the torch and brazier go out.
		player.transform.position = new Vector3(0, 0, -10);
		Engine.Run(2);
		Assert.False(bridge.activeSelf);
		Assert.True(wall.collider.enabled);
		Assert.False(chime.audio.isPlaying);
		Assert.False(flame.GetComponent<ParticleSystem>().isPlaying);
		Assert.False(brazier.GetComponent<ParticleSystem>().isPlaying);

		// The camera follows her: an offset volume lifts it while she is inside and lets it back down after.
		camera.Target = player.transform;
		player.transform.position = new Vector3(20, 0, -10);
		Engine.Run(200);
		float height = camera.transform.position.y;
		player.transform.position = new Vector3(20, 0, 0);
		Engine.Run(200);
		Assert.True(camera.transform.position.y > height + 0.5f);
		player.transform.position = new Vector3(20, 0, -10);
		Engine.Run(200);
		Assert.Equal(height, camera.transform.position.y, 1);

		// The far clip plane is short inside its volume and restored after.
		float far = Camera.main.farClipPlane;
		player.transform.position = new Vector3(25, 0, 0);
		Engine.Run(2);
		Assert.Equal(80f, Camera.main.farClipPlane);
		player.transform.position = new Vector3(25, 0, -10);
		Engine.Run(2);
		Assert.Equal(far, Camera.main.farClipPlane);

		// The close-up volume overrides the zoom while she is in it.
		player.transform.position = new Vector3(30, 0, 0);
		Engine.Run(2);
		Assert.Equal(CameraFollow.eCameraMode.kGameplayOverride, camera.CameraMode);
		Assert.Equal(0.2f, camera.CameraZoom);
		player.transform.position = new Vector3(30, 0, -10);
		Engine.Run(2);
		Assert.Equal(CameraFollow.eCameraMode.kReset, camera.CameraMode);

		// Leaving the side triggers to their right and to their left.
		System.Action<float, float> leave = (inside, outside) =>
		{
			player.transform.position = new Vector3(inside, 0, 0);
			Engine.Run(2);
			player.transform.position = new Vector3(outside, 0, 0);
			Engine.Run(2);
		};
		leave(35, 37);
		Assert.Equal(CameraFollow.eCameraMode.kMovement, camera.CameraMode);
		leave(35, 33);
		Assert.Equal(CameraFollow.eCameraMode.kAction, camera.CameraMode);
		leave(40, 42);
		Assert.Equal(45f, camera.RequestedRotation.targetAngle);
		leave(40, 38);
		Assert.Equal(-45f, camera.RequestedRotation.targetAngle);
		Assert.Equal(2f, camera.RequestedRotation.smoothTime);
		Assert.Empty(Engine.Exceptions);
		Application.RegisterLogCallback(null);
	}
}
