// The start's first scene, made in code as the engine would load it from the scene file.
using System.Collections.Generic;
using UnityEngine;

public static class FirstScene
{
	// The screens on "GUI", each added disabled: they wake with the scene and open when the game asks.
	static readonly System.Type[] sScreens =
	{
		typeof(OnslaughtMainGUI), typeof(OnslaughtOptionsGUI), typeof(OnslaughtStoryGUI), typeof(OnslaughtCreditsGUI),
		typeof(ConfirmationGUI), typeof(ConceptArtGUI), typeof(chapterLoadGUI), typeof(ChapterSelectGUI),
		typeof(onslaughtHelpGUI), typeof(ChapterCompleteGUI), typeof(onslaughtGameOverGUI), typeof(OnslaughtSaveSlotsGUI),
		typeof(GameCircleAchievementsGUI), typeof(onslaughtPlayerDeadGUI), typeof(onslaughtPlayerRestartGUI),
	};

	public static GameObject Build()
	{
		GameObject root = Engine.CreateInactive("Onslaught");
		root.AddComponent<onslaughtMain>();
		root.AddComponent<gameOptions>();
		root.AddComponent<PopUpManager>().mPopUps = PopUps(Child("PopUps", root));
		SplashScreenGUI splash = root.AddComponent<SplashScreenGUI>();
		splash.mSplashScreenTexture = Resources.Load("SplashScreen", typeof(Texture2D)) as Texture2D;
		splash.mUnityLogoTexture = Resources.Load("EngineLogo", typeof(Texture2D)) as Texture2D;
		root.AddComponent<setResolution>();

		GameObject music = Child("Music", root);
		music.AddComponent<AudioSource>();
		music.AddComponent<MusicController>();

		GameObject camera = Child("Main Camera", root);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraFollow>().enabled = false;
		GameObject effects = Child("EffectsAudio", camera);
		for (int i = 0; i < 3; i++) effects.AddComponent<AudioSource>(); // the AudioManager's sources, one a sound at once
		effects.AddComponent<AudioManager>().Clips = Clips("sfx_ThunderCrack", "sfx_ThunderB");
		GameObject guiAudio = Child("GUIAudio", camera);
		for (int i = 0; i < 3; i++) guiAudio.AddComponent<AudioSource>(); // the AudioManager's sources, one a sound at once
		guiAudio.AddComponent<OnslaughtGUIAudio>().Clips = Clips("sfx_uimove_1", "sfx_uimove_2", "sfx_uimove_3", "sfx_uiselect",
			"sfx_strongsoldier_attack2", "sfx_selectsword", "sfx_selectarmor", "sfx_levelup");
		Child("AmbientAudio", camera).AddComponent<AudioSource>();

		GameObject gui = Child("GUI", root);
		gui.SetActive(false);
		foreach (System.Type screen in sScreens)
			((Behaviour)gui.AddComponent(screen)).enabled = false;
		OnslaughtCreditsGUI credits = gui.GetComponent<OnslaughtCreditsGUI>();
		credits.m_NameStyle = new GUIStyle();
		credits.m_TitleStyle = new GUIStyle();
		credits.m_FooterStyle = new GUIStyle();
		gui.GetComponent<onslaughtPlayerDeadGUI>().mPlayerDeadScreenTexture = Resources.Load("PlayerDeadScreen", typeof(Texture2D)) as Texture2D;
		gui.GetComponent<onslaughtPlayerRestartGUI>().mPlayerAliveScreenTexture = Resources.Load("PlayerAliveScreen", typeof(Texture2D)) as Texture2D;

		// The scene is loaded: everything wakes, "Onslaught" first, then its children in order.
		root.SetActive(true);
		gui.SetActive(true);
		return root;
	}

	// The pop-ups the game asks for by name (PopUpManager.PopUpIds): each a picture in the middle of the screen that
	// fades in, holds and fades out.
	static List<PopUpManager.PopUp> PopUps(GameObject parent)
	{
		var popUps = new List<PopUpManager.PopUp>();
		foreach (System.Reflection.FieldInfo id in typeof(PopUpManager.PopUpIds).GetFields())
		{
			string name = (string)id.GetValue(null);
			GameObject go = Child(name, parent);
			GuiTexture texture = go.AddComponent<GuiTexture>();
			texture.mTexture = Resources.Load("PopUps/popup_" + name, typeof(Texture2D)) as Texture2D;
			texture.mPosition = new Vector2((1366 - texture.mTexture.width) / 2, 120);
			GuiAnimation animation = go.AddComponent<GuiAnimation>();
			AnimationCurve none = new AnimationCurve();
			var show = new GuiAnimationClip { Name = "Show", mPositionX = none, mPositionY = none, mRotation = none, mScaleX = none,
				mScaleY = none, mColorR = none, mColorG = none, mColorB = none,
				mColorA = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(1.75f, 1f), new Keyframe(2f, 0f)) };
			animation.mAnimations = new List<GuiAnimationClip> { show };
			var gui = new PopUpManager.PopUp.AnimatedGui { mTexture = texture, mAnimation = animation, mAnimationId = show.Name };
			popUps.Add(new PopUpManager.PopUp { Name = name, mGuis = new List<PopUpManager.PopUp.AnimatedGui> { gui } });
		}
		return popUps;
	}

	// The clips an AudioManager plays by name (Resources/Sounds).
	static List<AudioClip> Clips(params string[] names)
	{
		var clips = new List<AudioClip>();
		foreach (string name in names)
			clips.Add(Resources.Load("Sounds/" + name, typeof(AudioClip)) as AudioClip);
		return clips;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
