using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class ModesTests
{
	class MessageLog : MonoBehaviour
	{
		public List<string> received = new List<string>();
		void AttackMessage(inputParams.Attack p) { received.Add(p.mType.ToString()); }
		void MoveDirectionMessage(inputParams.Move p) { received.Add("Move " + p.mInput); }
	}

	// Amira as amiraController reads her: her components, and the model child with a clip for each of her animations.
	static void Amira(GameObject amira)
	{
		amira.tag = "Player";
		amira.AddComponent<CharacterController>();
		amira.AddComponent<EffectManager>();
		GameObject model = Child("Amira_Costume2", amira);
		Animation animation = model.AddComponent<Animation>();
		foreach (var f in typeof(amiraController.AnimationIds).GetFields().Where(f => f.FieldType == typeof(string)))
			animation.AddClip(new AnimationClip((string)f.GetValue(null), 0.7f), (string)f.GetValue(null));
		model.AddComponent<AnimationController>();
		model.AddComponent<AmiraEventHandler>();
		GameObject sword = Child("Amira_Sword_02", model);
		sword.AddComponent<BoxCollider>().isTrigger = true;
		WeaponController weapon = sword.AddComponent<WeaponController>();
		weapon.mOwnerTransform = amira.transform;
		weapon.mAttachPointName = "";
		Child("Trails", sword).AddComponent<WeaponTrailManager>().trailPrefabs = new List<GameObject>();
		amira.AddComponent<amiraController>().SetupWeaponArmorParameters(sword.name, model.name);
	}

	// Attract mode: the HUD loads the "AttractMode" replay and plays its inputs through its own controls, with no one
	// touching the device: the recorded stick forward, then three swings, a turn and a strong attack; and it puts Amira
	// where the recording had her.
	[Fact]
	public void AttractModePlaysTheAttractModeReplayThroughTheHud()
	{
		Start().AttractMode = true;
		GameObject.Find("Main Camera").AddComponent<CameraFollow>().SetType(CameraFollow.eCameraType.kArena);
		ChapterScene("chapter1", 1);
		chapterBase chapter = GameObject.FindWithTag("Chapter").GetComponent<chapterBase>();
		GameObject.FindWithTag("HUD").GetComponent<chapterBaseGUI>().mParent = chapter;
		Amira(chapter.Player);
		MessageLog log = chapter.Player.AddComponent<MessageLog>();
		chapter.ActivateChapterGUI();
		Engine.Run(110);
		Assert.Equal("Move " + Vector3.forward, log.received[0]);
		Assert.Equal(new[] { "kWeakAttack", "kWeakAttack", "kWeakAttack", "kStrongAttack" }, log.received.Where(m => !m.StartsWith("Move")));
		Assert.Equal("Move " + Vector3.right, log.received[log.received.Count - 2]);
		Assert.True(Vector3.Distance(new Vector3(1.891429f, 0, 6), chapter.Player.transform.position) < 0.001f);
		// At its end the chapter restarts and the replay plays again.
		int played = log.received.Count;
		Engine.Run(110);
		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Move " + Vector3.forward, log.received[played]);
	}

	class DamageLog : MonoBehaviour
	{
		public List<float> hits = new List<float>();
		void DamageMessage(damageParams p) { hits.Add(p.mDamageAmount); }
	}


	// A prefab: under an inactive holder, out of the scene as assets are; its clones wake when instantiated.
	static GameObject sPrefabs;
	static GameObject Prefab(string name, params System.Type[] components)
	{
		GameObject go = Child(name, sPrefabs);
		foreach (System.Type c in components) go.AddComponent(c);
		Onslaught.Instance.ResourceManager.AddResource(go);
		return go;
	}

	// The dragon's region as chapter 2's scene holds it: the dragon (its rig with the nose, the model with its clips, whose
	// attack clips spawn the fireball), its perch, its camera over the field, the field's ground, and the "DRAGON HUD";
	// the fireballs, splash and crosshair are prefabs the resource manager instantiates.
	static DragonMiniGameGUI DragonRegion(chapterBase chapter)
	{
		sPrefabs = Engine.CreateInactive("Prefabs");
		Prefab("Crosshairs", typeof(MeshRenderer)).renderer.sharedMaterial = new Material((Shader)null);
		Prefab("DragonFireball", typeof(SphereCollider), typeof(Rigidbody), typeof(DragonFireballController)).GetComponent<SphereCollider>().isTrigger = true;
		Prefab("DragonFireballExhaust", typeof(SphereCollider), typeof(Rigidbody), typeof(DragonFireballController)).GetComponent<SphereCollider>().isTrigger = true;
		Prefab("DragonFireballSplash");
		GameObject region = new GameObject("Region2");
		region.tag = "Region";
		GameObject dragon = Engine.CreateInactive("Dragon");
		dragon.transform.parent = region.transform;
		GameObject model = Child("Dragon_Model", dragon);
		GameObject bone = model;
		foreach (string name in dragonTurretController.mNoseBoneName.Split('/')) bone = Child(name, bone);
		Animation animation = model.AddComponent<Animation>();
		foreach (string name in new[] { "IDLE", "ATTACKFIRE", "ATTACK_NO_AMMO", "TAKEDAMAGE" })
		{
			AnimationClip clip = new AnimationClip(name, 0.6f);
			if (name.StartsWith("ATTACK"))
				clip.AddEvent(new AnimationEvent { time = 0.2f, functionName = "OnSpawnObjectEvent", stringParameter = name == "ATTACKFIRE" ? "DragonFireball" : "DragonFireballExhaust" });
			animation.AddClip(clip, name);
		}
		model.AddComponent<AnimationController>();
		model.AddComponent<DragonTurretEventHandler>();
		dragon.AddComponent<dragonTurretController>();
		dragon.SetActive(true);
		GameObject perch = Child("DragonTurretPerch", region);
		perch.transform.position = new Vector3(0, 8, -12);
		GameObject camera = Child("DragonMiniGameCamera", region);
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 30, 0);
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		camera.AddComponent<Camera>().enabled = false;
		camera.AddComponent<CameraViewer>();
		GameObject ground = Child("Field", region);
		ground.layer = LayerMask.NameToLayer("Dragon Game");
		ground.AddComponent<BoxCollider>().size = new Vector3(60, 0.2f, 60);
		GameObject hud = Engine.CreateInactive("DragonHUD");
		hud.tag = "DRAGON HUD";
		DragonMiniGameGUI gui = hud.AddComponent<DragonMiniGameGUI>();
		gui.enabled = false;
		gui.mParent = chapter;
		hud.SetActive(true);
		return gui;
	}

	// The mini game as chapter 2 opens it: ActivateDragonMiniGameGUI opens the dragon HUD and hands the view to the
	// dragon's camera; a click on an enemy aims the dragon, whose attack clip spawns a fireball that flies to the enemy
	// and burns it with the settings' damage, costing flame (the overheat bar grows, then refills); with the settings'
	// kills made (as the enemies' deaths count them) it completes, and after its end time gives the view and HUD back.
	static DragonMiniGameGUI OpenDragonMiniGame(bool gamepad = false)
	{
		onslaughtMain main = Start();
		Press("Select");
		main.Options.UseGamepad = gamepad;
		main.StartCoroutine(main.LoadChapter("chapter2"));
		Engine.Run(3);
		ChapterScene("chapter2", 4, 2);
		chapterBase chapter = main.ActiveChapter;
		GameObject.FindWithTag("HUD").GetComponent<chapterBaseGUI>().mParent = chapter;
		Amira(chapter.Player);
		DragonMiniGameGUI gui = DragonRegion(chapter);
		new GameObject("DragonTrigger").AddComponent<ActivateDragonMiniGameGUI>();
		Engine.Run(3);
		return gui;
	}

	[Fact]
	public void DragonMiniGameFiresAtWhatIsClickedAndEndsAfterItsKills()
	{
		DragonMiniGameGUI gui = OpenDragonMiniGame();
		GameObject enemy = new GameObject("Enemy");
		enemy.layer = LayerMask.NameToLayer("Enemy");
		enemy.transform.position = new Vector3(6, 0, 4);
		enemy.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		DamageLog burns = enemy.AddComponent<DamageLog>();
		onslaughtMain main = Onslaught.Instance;
		chapterBase chapter = main.ActiveChapter;
		Assert.True(gui.enabled);
		Assert.Equal("DragonMiniGameCamera", Camera.main.name);

		Vector3 screen = Camera.main.WorldToScreenPoint(enemy.transform.position);
		Input.SetMouse(new Vector2(screen.x, screen.y), false);
		Input.PressKey(KeyCode.Mouse0);
		Engine.Run(2);
		GUITexture overheat = GameObject.Find("DragonStatsDragonOverheatBarTexture").GetComponent<GUITexture>();
		Assert.True(overheat.pixelInset.width > 0);
		Engine.Run(60);
		Assert.Equal(new[] { 50f }, burns.hits);
		Assert.Null(GameObject.Find("DragonFireball"));
		Assert.Equal(0, overheat.pixelInset.width);

		for (int kill = 0; kill < main.GameSettings.GetDragonMiniGameInfo().mEnemyKillsToProgress; kill++) main.IncrementChapterKillCount();
		Engine.Run(150);
		Assert.True(gui.enabled);
		Engine.Run(60);
		Assert.False(gui.enabled);
		Assert.False(chapter.DragonTurret.activeSelf);
		Assert.Equal("Main Camera", Camera.main.name);
	}

	// On the gamepad a cell step moves the crosshair where the dragon fires; shots fired faster than the flame refills
	// bring it under its overheat level, where the dragon fires duds.
	[Fact]
	public void DragonMiniGameOnTheGamepadStepsTheCrosshairAndOverheatedFiresDuds()
	{
		OpenDragonMiniGame(true);
		Transform crosshair = GameObject.Find("Crosshairs").transform;
		float home = crosshair.position.x;
		Press(KeyCode.RightArrow);
		Engine.Run(10);
		Assert.Equal(5f, Mathf.Abs(crosshair.position.x - home), 3);
		bool dud = false;
		for (int shot = 0; shot < 30 && !dud; shot++)
		{
			Press(KeyCode.A);
			Engine.Run(10);
			dud = GameObject.Find("DragonFireballExhaust") != null;
		}
		Assert.True(dud);
	}

	// The characterCustomization scene as LoadChapter asks for it: its root (tag Chapter, named as the code expects) with
	// the chapter, its loader (no regions) that enables the customization screen, its camera and the player's start;
	// Amira stands in it with her sword on her weapon bone; Cragmore's Rage is a prefab to equip.
	static CharacterCustomizationGUI CustomizationScene(onslaughtMain main)
	{
		sPrefabs = Engine.CreateInactive("Prefabs");
		Prefab("Cragmores_Rage", typeof(BoxCollider), typeof(WeaponController));
		GameObject root = Engine.CreateInactive("CharacterCustomization");
		root.tag = "Chapter";
		characterCustomization chapter = root.AddComponent<characterCustomization>();
		chapterBaseLoader loader = root.AddComponent<chapterBaseLoader>();
		CharacterCustomizationGUI gui = root.AddComponent<CharacterCustomizationGUI>();
		gui.enabled = false;
		loader.mRegionDesc = new List<chapterBaseLoader.RegionDesc>();
		loader.mScriptsToEnableAfterLoad = new MonoBehaviour[] { gui };
		GameObject camera = Child("Camera", root);
		camera.AddComponent<Camera>().enabled = false;
		camera.AddComponent<CameraViewer>();
		camera.AddComponent<PostEffectsManager>();
		Child("PlayerStart", root).transform.position = new Vector3(0, 0, 3);
		chapter.Player = new GameObject("Amira_Costume2");
		chapter.Player.AddComponent<EffectManager>();
		GameObject bone = Child("Amira_Costume2", chapter.Player);
		foreach (string name in amiraController.BoneNames.WeaponAttach.Split('/')) bone = Child(name, bone);
		GameObject swordGo = Child("Amira_Sword_02", bone);
		swordGo.AddComponent<BoxCollider>();
		WeaponController sword = swordGo.AddComponent<WeaponController>();
		sword.mOwnerTransform = chapter.Player.transform;
		sword.mAttachPointName = bone.name;
		root.SetActive(true);
		Engine.Run(5);
		return gui;
	}

	// A first run whose chapter 1 saves at its checkpoint; returns the data folder.
	static string SavedGame()
	{
		string data = NewDataFolder();
		onslaughtMain main = Start(data);
		Press("Select");
		ChapterScene("chapter1", 1);
		main.TriggerSave(null);
		return data;
	}

	// A new run on a saved game: Story's Character Customize asks for the scene, which is then built.
	static CharacterCustomizationGUI OpenCustomization(string data)
	{
		onslaughtMain main = Start(data);
		Press("Select");
		Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.A);
		Assert.Equal("characterCustomization", Application.LevelsRequested.Last());
		return CustomizationScene(main);
	}

	// A costume not yet won (it unlocks at level 10) shows under the locked picture with its unlock level.
	[Fact]
	public void CustomizationShowsALockedCostumeWithItsUnlockLevel()
	{
		string data = SavedGame();
		Assert.True(OpenCustomization(data).enabled);
		Press(KeyCode.RightArrow, KeyCode.RightArrow);
		Press("Select");
		Assert.True(Shows("gui_amira_costume"));
		Press(KeyCode.RightArrow);
		Assert.True(Shows("item_armor_locked") && Shows("item_unlock_level_10"));
		Assert.Empty(Engine.Exceptions);
	}

	// Customization from a saved game where Cragmore's Rage has been won (as chapter 4's completion unlocks, records and
	// saves it): Story's Character Customize asks for the scene; the screen shows Amira's sword equipped, browses to
	// Cragmore's Rage (unlocked, so it offers Equip), equips it on her and in the save (a new run reads it back); Back
	// closes the popup, Back again asks to exit and Yes returns to the Story screen.
	[Fact]
	public void CustomizationEquipsAnUnlockedWeaponIntoTheSaveAndExitsToStory()
	{
		string data = SavedGame();
		onslaughtMain main = Onslaught.Instance;
		int slot = main.Options.SaveSlot;
		main.GameSettings.GetUnlockItemInfo("Cragmore's Rage").Unlock(slot);
		main.Options.SetUnlockedItem("Cragmore's Rage", 1);
		main.RecordAnyUnlockedItems(slot);
		main.SaveCharacterData(slot);

		CharacterCustomizationGUI gui = OpenCustomization(data);
		main = Onslaught.Instance;
		Assert.True(gui.enabled);

		Press(KeyCode.RightArrow);
		Press("Select");
		Assert.True(Shows("gui_amira_sword"));
		Assert.Contains("Equipped", Buttons());
		Press(KeyCode.RightArrow);
		Assert.True(Shows("gui_cragmores_rage"));
		Assert.Contains("Equip", Buttons());
		Press("Select");
		Assert.Equal("Cragmores_Rage", main.PersistentData.mCharacters[slot].mWeapon);
		Assert.Null(GameObject.Find("Amira_Sword_02"));
		Assert.Equal("A:Attach_Weapon", GameObject.Find("Cragmores_Rage").transform.parent.name);

		Press("Back");
		Press("Back");
		Assert.False(gui.enabled);
		Press(KeyCode.LeftArrow);
		Press("Select");
		Assert.True(GameObject.Find("GUI").GetComponent<OnslaughtStoryGUI>().enabled);

		main = Start(data);
		Press("Select");
		Assert.Equal("Cragmores_Rage", main.PersistentData.mCharacters[slot].mWeapon);
	}

	static GUIText ViewerText(string name, GameObject parent, float x, float y, string text)
	{
		GameObject go = Child(name, parent);
		go.transform.position = new Vector3(x, y, 0);
		GUIText label = go.AddComponent<GUIText>();
		label.text = text;
		return label;
	}

	// Holds the mouse on a viewer label (a point inside its upper-left corner) for the given frames.
	static void HoldMouseOn(GUIText label, int frames)
	{
		Input.SetMouse(new Vector2(label.transform.position.x * Screen.width + 2, label.transform.position.y * Screen.height - 2), true);
		Engine.Run(frames);
		Input.SetMouse(Vector2.zero, false);
		Engine.Run(2);
	}

	// The Amira viewer scene: the chapterAmiraView root (tag Chapter) with its loader, camera and spawn points, Amira's
	// model with her clips, a camera on a pivot that keeps looking at it (viewerCamera), and the viewer GUI: turn and
	// animation labels (viewerGuiInput) and the clip name (viewerGuiAnimLabel) under viewerGuiController. Holding the
	// right label turns her a degree a frame; a click on next plays her next clip and names it.
	[Fact]
	public void ViewerTurnsTheModelAndStepsThroughItsAnimations()
	{
		Start();
		GameObject root = Engine.CreateInactive("AmiraView");
		root.tag = "Chapter";
		chapterAmiraView chapter = root.AddComponent<chapterAmiraView>();
		chapterAmiraViewLoader loader = root.AddComponent<chapterAmiraViewLoader>();
		loader.mRegionDesc = new List<chapterBaseLoader.RegionDesc>();
		loader.mScriptsToEnableAfterLoad = new MonoBehaviour[0];
		GameObject camera = Child("Camera", root);
		camera.AddComponent<Camera>().enabled = false;
		camera.AddComponent<CameraViewer>();
		Child("SpawnPoints", root);
		chapter.Player = new GameObject("Amira");
		Animation animation = Child("Amira_Costume2", chapter.Player).AddComponent<Animation>();
		foreach (string clip in new[] { "IDLE", "RUN_FAST", "ATTACK1" }) animation.AddClip(new AnimationClip(clip, 1f), clip);
		GameObject pivot = new GameObject("Pivot");
		pivot.transform.position = new Vector3(0, 1, 0);
		GameObject orbit = Child("ViewerCamera", pivot);
		orbit.transform.localPosition = new Vector3(3, 1, -4);
		orbit.AddComponent<viewerCamera>();
		GameObject gui = Engine.CreateInactive("ViewerGUI");
		viewerGuiController controller = gui.AddComponent<viewerGuiController>();
		controller.Entity = chapter.Player;
		GUIText right = ViewerText("gRight", gui, 0.9f, 0.1f, ">");
		GUIText next = ViewerText("gNext", gui, 0.9f, 0.9f, "Next");
		ViewerText("gLeft", gui, 0.1f, 0.1f, "<");
		ViewerText("gPrev", gui, 0.1f, 0.9f, "Prev");
		foreach (GUIText label in gui.GetComponentsInChildren<GUIText>(true)) label.gameObject.AddComponent<viewerGuiInput>();
		GUIText clipName = ViewerText("gAnim", gui, 0.5f, 0.9f, "");
		clipName.gameObject.AddComponent<viewerGuiAnimLabel>();
		root.SetActive(true);
		gui.SetActive(true);
		Engine.Run(3);
		Assert.Equal("IDLE", clipName.text);
		Assert.True(animation.IsPlaying("IDLE"));
		Assert.True(camera.GetComponent<Camera>().enabled);

		HoldMouseOn(right, 30);
		Assert.Equal(30f, chapter.Player.transform.eulerAngles.y, 1);
		HoldMouseOn(next, 1);
		Assert.Equal("RUN_FAST", clipName.text);
		Assert.True(animation.IsPlaying("RUN_FAST"));
		Assert.True(Vector3.Angle(orbit.transform.forward, pivot.transform.position - orbit.transform.position) < 0.1f);
	}

	// Sound at the options' volumes and messages in the device's language: the Options screen turns music and effects
	// down a step each (the music, and the listener the effects play through); a chapter 3 boss region's music
	// controller plays its boss theme while the boss intro cinema is not playing; an ambient zone starts the camera's
	// ambient loop when Amira walks in; an AudioClipPlayer plays a loop through its object's AudioManager, and a
	// switched sound there its source's clip. The popup messages are English on an English device, and the
	// not-supported notice on another.
	[Fact]
	public void AudioPlaysAtTheOptionsVolumesAndMessagesFollowTheDeviceLanguage()
	{
		onslaughtMain main = Start();
		Assert.Equal("Collect the key to gain access", main.Localization.GetLocalizedMessage(Localization.eMessageIds.kC2R3FortGate)[0]);
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		int musicVolume = main.Options.MusicVolume, effectsVolume = main.Options.SoundFxVolume;
		Press(KeyCode.DownArrow);
		Press("Select");
		Press(KeyCode.LeftArrow);
		Press(KeyCode.DownArrow);
		Press(KeyCode.LeftArrow);
		Assert.Equal((musicVolume - 10) / 100f, music.volume, 3);
		Assert.Equal((effectsVolume - 10) / 100f, AudioListener.volume, 3);
		Press("Back");

		ChapterScene("chapter3", 3, 3);
		GameObject region = new GameObject("Region3");
		region.tag = "Region";
		Child("Cinema 3-3 - Boss Intro", Child("Cinematics", region)).AddComponent<CinemaController>();
		AudioClip theme = Resources.Load("Mus_SnapDragonDemo_2") as AudioClip;
		Child("BossMusic", region).AddComponent<BackgroundMusicController>().mMusicClip = theme;
		GameObject zone = Child("AmbientZone", region);
		zone.transform.position = new Vector3(0, 0, 10);
		zone.AddComponent<BoxCollider>().isTrigger = true;
		AudioClip wind = Resources.Load("Onslaught_death_1") as AudioClip;
		zone.AddComponent<AmbientAudioController>().mAmbientClip = wind;
		GameObject amira = main.ActiveChapter.Player;
		amira.tag = "Player";
		CharacterController walker = amira.AddComponent<CharacterController>();
		Engine.Run(3);
		Assert.Same(theme, music.clip);
		Assert.True(music.isPlaying);
		Assert.Equal((musicVolume - 10) / 100f, music.volume, 3);
		walker.Move(new Vector3(0, 0, 10));
		Engine.Run(2);
		Assert.Same(wind, main.AmbientAudio.clip);
		Assert.True(main.AmbientAudio.isPlaying);

		GameObject torch = Engine.CreateInactive("Torch");
		torch.AddComponent<AudioSource>();
		torch.AddComponent<AudioManager>();
		torch.SetActive(true);
		AudioClipPlayer player = new AudioClipPlayer();
		player.Initialize(torch);
		player.Play(wind, true);
		Assert.Same(wind, torch.audio.clip);
		Assert.True(torch.audio.isPlaying && torch.audio.loop);
		// A switched sound on such an object plays its source's own clip, and stops it.
		GameObject bell = Engine.CreateInactive("Bell");
		bell.AddComponent<AudioSource>().clip = wind;
		bell.AddComponent<AudioManager>();
		AudioActivateable ring = bell.AddComponent<AudioActivateable>();
		bell.SetActive(true);
		ring.Activate();
		Assert.Same(wind, bell.audio.clip);
		Assert.True(bell.audio.isPlaying);
		ring.Deactivate();
		Assert.False(bell.audio.isPlaying);

		System.Environment.SetEnvironmentVariable("DEVICE_LANGUAGE", "Deutsch");
		try { main = Start(); }
		finally { System.Environment.SetEnvironmentVariable("DEVICE_LANGUAGE", null); }
		Assert.Equal("This language is not supported by popup messages!", main.Localization.GetLocalizedMessage(Localization.eMessageIds.kC2R3FortGate)[0]);
	}
}
