using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CinemaAndLevelTests
{
	static List<string> sLog = new List<string>();

	// The first scene run to its menu, a chapter on top of it with one region, and the engine's log kept.
	static characterStats Chapter()
	{
		TestGame.Start();
		CinemaManager.Reset();
		sLog.Clear();
		Application.RegisterLogCallback((text, stack, type) => sLog.Add(text));
		characterStats stats = TestGame.ChapterScene("chapter1", 1);
		new GameObject("region").tag = "Region";
		return stats;
	}

	// The player as the scene holds her: a character controller tagged Player; her body's hit collider (the prefab's
	// kinematic body under the rig) is tagged Player too.
	static CharacterController Player(Vector3 at)
	{
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.transform.position = at;
		CharacterController controller = player.AddComponent<CharacterController>();
		GameObject body = new GameObject("Body");
		body.tag = "Player";
		body.transform.parent = player.transform;
		body.transform.localPosition = Vector3.up;
		body.AddComponent<CapsuleCollider>();
		body.AddComponent<Rigidbody>().isKinematic = true;
		return controller;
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

	[Fact]
	public void TheTriggerPlaysTheCinemasTracksInTimeThenTheSkipAndTheAbortButtonsEndThem()
	{
		Chapter();
		GameObject camera = Camera.main.gameObject;
		camera.AddComponent<CameraFollow>();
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
		Assert.Empty(Engine.Exceptions);
		Application.RegisterLogCallback(null);
	}
}
