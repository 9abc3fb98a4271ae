using UnityEngine;

public class characterCustomization : chapterBase
{
	public	Color mAmbientColor;
	public	Color mFogColor;
	public	Material mSkyBox;
	
	//-------------------------------------------
	protected override void Awake()
	{
		//Make sure any customizations to this level is done first
		base.Awake();

		// Set again at the end of Start in case base.Start turns pausing back on.
		mPauseEnabled = false;

		// Applied after base.Awake so these settings override any that the base applies.
		RenderSettings.fogColor = mFogColor;
		RenderSettings.skybox = mSkyBox;
		RenderSettings.ambientLight = mAmbientColor;
	}

	//-------------------------------------------
	protected override void Start()
	{
		base.Start();

		// before we mess with the character we should set its initial position to
		// match the PlayerStart
		//	Setup the models transforms/setup
		GameObject spawnObject = GameObject.Find("PlayerStart");
		if(spawnObject != null && mPlayerGo != null)
		{
			// setup transform to match, and disable special effects
			mPlayerGo.transform.rotation = spawnObject.transform.rotation;
			mPlayerGo.transform.position = spawnObject.transform.position;
			mPlayerGo.GetComponent<EffectManager>().enabled = false;
		}

		// get a reference to our camera
		GameObject cameraObject = ((Transform)transform.FindChild("Camera")).gameObject;
		if(cameraObject == null)
		{
			Debug.LogError("Failed to locate the camera object in characterCustomization!");
			return;
		}

		// setup the camera for customization		
		CameraViewer cameraViewer = cameraObject.GetComponent<CameraViewer>();
		if(cameraViewer == null)
		{
			Debug.LogError("Failed to locate the camera viewer in characterCustomization!");
			return;
		}
		// Throws if the player was not set, even though the spawn block above allowed for that.
		cameraViewer.Target = mPlayerGo.transform;
		cameraViewer.XRotation = -128.0f;
		cameraViewer.YRotation = -10.0f;
				
		// setup pseudo fade in
		PostEffectsManager postEffectsManager = cameraObject.GetComponent<PostEffectsManager>();
		if(postEffectsManager == null)
		{
			Debug.LogError("Failed to locate the Post Effects Manager in characterCustomization!");
			return;
		}
		// The main camera is switched off before this scene's camera is turned on, so two cameras
		// are never active together.
		Onslaught.Instance.DeactivateMainCamera();
		
		// reverse the fade
		postEffectsManager.TriggerVignette(OnslaughtPostEffects.eFadeMode.kFadeOut, 1.0f);
						
		// enable our camera
		cameraObject.GetComponent<Camera>().enabled = true;
		
		// get a reference to the HUD and disable it
		GameObject hud =  GameObject.FindWithTag("HUD");
		if( hud != null )
		{
			hud.GetComponent<chapterBaseGUI>().enabled = false;
		}
		
		mPauseEnabled = false;
	}
	
	//-------------------------------------------
	protected override void Update()
	{
		base.Update();
	}
}
