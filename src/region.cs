using UnityEngine;
using System.Collections;


/// <summary>
/// Per-region lighting, fog, skybox and post-effect settings, plus player placement at the last
/// checkpoint.
/// </summary>
public class region : MonoBehaviour, IMustReset
{
	/// <summary>
	/// Skybox
	/// </summary>
	public Material mSkyBox;														
	
	
	/// <summary>
	/// Does this region have fog?
	/// </summary>
	public bool mFog = true;														
	
	
	/// <summary>
	/// Color of the fog.
	/// </summary>
	public Color mFogColor;														
	
	
	/// <summary>
	/// Fog type
	/// </summary>
	public FogMode mFogMode;														
	
	
	/// <summary>
	/// Density of the fog, this only applies if the fog mode is exponential.
	/// </summary>
	public float mFogDensity;														
	
	
	/// <summary>
	/// When fog starts, this applies to linear fog mode only.
	/// </summary>
	public float mFogStartDistance;												
	
	
	/// <summary>
	/// When fog is at max color this applies to linear fog mode only.
	/// </summary>
	public float mFogEndDistance;													
	
	
	/// <summary>
	/// Some ambient light to augment lighting.
	/// </summary>
	public Color mAmbientLight;													
	
	/// <summary>
	/// Color of the disc shadow
	/// </summary>
	public Color mDiscShadowColor = new Color( 0.0f, 0.0f, 0.0f, 1.0f );			

	public RawImageHolder mLookUp;					// lighting lookup texture
	public bool mLookupOverride = false;			// use the origin and size below instead of the active terrain
	public Vector3 mShadowLookupOrigin;
	public Vector3 mShadowLookupSize;

	bool	mIsStoryCinematic;

    private bool mFirstRun = false;
    public bool FirstRun { get { return mFirstRun; } }
	
	public bool mTemporaryDisablePSOptimization = false;

    public Color ShadowDiscColor
    {
        get
        {
            return mDiscShadowColor;
        }
    }

    public OnslaughtResourceManager ResourceManager
    {
       get
       {
          return Onslaught.Instance.ResourceManager;
       }       
    }

    /// <summary>
    /// Parents the region to the chapter and updates the progress data.
    /// </summary>
    void Awake()
    {
        // parent to chapter
        GameObject lChapter = GameObject.FindWithTag("Chapter");

        if (null != lChapter)
        {
            transform.parent = lChapter.transform;
        }

        // From here on ActiveChapter and its chapterBaseLoader are assumed to exist.
        if (null == Onslaught.Instance)
            return;

        // check if this level is a first intro
        LoadSavePersistentData instance = Onslaught.Instance.PersistentData;

        int slot = instance.mCurrentSlot;
        chapterBaseLoader loader = Onslaught.Instance.ActiveChapter.GetComponent<chapterBaseLoader>();
        if(!instance.IsChapterRegionAlreadyViewed(slot,loader.RegionName))
        {
            mFirstRun = true;
        }
        else
        {
            mFirstRun = false;
        }
		
		// Region names are compared lowercased here, so case in the name does not matter.
		if(loader.RegionName.ToLower() == "chapter1_region1")
		{
			Onslaught.Instance.SetAchievementProgress(GameCircleAchievements.eAchievementID.kRiver, 50.0f);
		}

		if(loader.RegionName.ToLower() == "chapter1_region2")
		{
			Onslaught.Instance.SetAchievementProgress(GameCircleAchievements.eAchievementID.kRiver, 100.0f);
		}
		
		Onslaught.Instance.SetPlayingTime();
		
		Onslaught.Instance.StartTimers();
		
		// Every region except chapter1_region1 completes the chapter after the current one.
		if(loader.RegionName.ToLower() != "chapter1_region1")
		{
			int lChapterIndex = Onslaught.Instance.CurrentChapter;
			int lSnowLandChapterIndex = lChapterIndex + 1;
			Onslaught.Instance.ChapterComplete(lSnowLandChapterIndex);
		}

        // The chapter GUI is not shown in the dragon mini game.
        if (!Onslaught.Instance.ActiveChapter.IsDragonMiniGame)
        {
            Onslaught.Instance.ActiveChapter.ActivateChapterGUI();
        }

    }
    /// <summary>
    /// Sets up dynamic character lighting, resets the player to the last checkpoint
    /// and sets settings for fog, ambient light and skybox. 
    /// </summary>
    IEnumerator Start()
    {
      // generate the shadow manager if lighting data exists
      RawImageHolder holder = mLookUp;
      if(holder != null)
      {
         // The shadow manager is created as a child, so it is destroyed with the region.
         dynamicShadowManager shadowMan = new GameObject(){transform = {parent = transform}, name = "ShadowManager"}.AddComponent<dynamicShadowManager>();
      
         // An active terrain takes precedence over the override origin and size.
         if(Terrain.activeTerrain)
         {
            Terrain t = Terrain.activeTerrain;
            TerrainData td = t.terrainData;
  
            shadowMan.Initialize( t.GetPosition(), td.size, holder.image.mWidth, holder.image.mHeight, holder.image.mData );
         }
         else if(mLookupOverride)
         {                  
            shadowMan.Initialize( mShadowLookupOrigin, 
                                  mShadowLookupSize, 
                                  holder.image.mWidth, 
                                  holder.image.mHeight,
                                  holder.image.mData );         
         }
         else
         {
            Debug.LogWarning("Lookup data found, but there is no active terrain or override set up in the region component. Dynamic character lighting will be disabled");                
         }  
      }
      else
      {
         Debug.LogWarning("Lighting lookup texture could not be found, dynamic character lighting will be disabled");     
      }
      
      
       // Defers the rest to the end of the frame, after every object started this frame has run
       // Start.
       yield return new WaitForEndOfFrame();
       // Must run before SetPostEffectSettings, which reads mIsStoryCinematic set here.
       Reset();      	   
       SetRenderSettings();
       SetShadowDiscColor();
	   SetPostEffectSettings();
	   
       SetDynamicComponents();
    }
    
    
    /// <summary>
    /// Sets the shadow disc color on all currently loaded blob shadows
    /// </summary>
    void SetShadowDiscColor()
    {
        // Only blob shadows active at this moment get the colour.
        blobShadowController[] bShadows = FindObjectsOfType<blobShadowController>();
        if(bShadows != null)
        {
            for(int i = 0; i < bShadows.Length; i++)
            {
                bShadows[i].ShadowColor = mDiscShadowColor;
            }
        }
    }
    
    void SetDynamicComponents()
    {
	   if(!mTemporaryDisablePSOptimization)
	   {
	      gameObject.AddComponent<ShurikenParticleSystemManager>();	
	   }
    }

    /// <summary>
    /// Puts the player in the last checkpoint and sets up the camera.		
    /// </summary>
    public void Reset()
    {
        chapterBase lChapter = Onslaught.Instance.ActiveChapter;
        bool lLoadLastCheckpoint = false;
        chapterBaseLoader loader = Onslaught.Instance.ActiveChapter.GetComponent<chapterBaseLoader>();
        // Case-sensitive; regions named with "Intro" or "Outro" count as story cinematics: no
        // save, lower bloom, and no warning without a checkpoint manager.
        if (loader.RegionName.Contains("Outro") || loader.RegionName.Contains("Intro"))
        {
            mIsStoryCinematic = true;
        }
        else
        {
            lLoadLastCheckpoint = true;
            mIsStoryCinematic = false;
        }

        GameObject lCheckPointManagerObject = GameObject.FindWithTag("Check Point Manager");

        // The MainCamera-tagged object must carry a CameraFollow.
        CameraFollow lCameraFollow = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
        lCameraFollow.Reset();

        if (lCheckPointManagerObject != null)
        {
            checkPointManager lCheckPointManager = lCheckPointManagerObject.GetComponent<checkPointManager>();

            if (lCheckPointManager != null)
            {
                if(lLoadLastCheckpoint)
                {
                    // Saves before activating the last checkpoint.
                    Onslaught.Instance.TriggerSave(lCheckPointManager, false);
                }
                lCheckPointManager.ActivateToLastActiveCheckPointIndex(lCheckPointManager.GetLastActiveCheckPointIndex());

                checkPoint lCheckPointController = lCheckPointManager.GetLastActiveCheckPoint();

                if (lCheckPointController != null)
                {
                    // In the dragon mini game the player is not moved, but the camera still
                    // targets the player.
                    if(!lChapter.IsDragonMiniGame)
                    {
                        lChapter.Player.transform.position = lCheckPointController.transform.position;
                        lChapter.Player.transform.rotation = lCheckPointController.transform.rotation;
                    }
                    Transform targetTransform = lChapter.Player.GetComponent<amiraController>().GetCameraAttachableTransform();
                    bool isBossBattle = lCheckPointController.IsBossBattle;
                    if (isBossBattle)
                    {
                        lCameraFollow.SetType(CameraFollow.eCameraType.kBossBattle);
                        // A boss-battle checkpoint requires lChapter.Boss with an enemyController.
                        Transform bossTransform = lChapter.Boss.GetComponent<enemyController>().GetCameraAttachableTransform();
                        lCameraFollow.SetFollowTarget(targetTransform, bossTransform);
                    }
                    else if (lCheckPointController.IsArena)
                    {
                        lCameraFollow.SetType(CameraFollow.eCameraType.kArena);
                        lCameraFollow.SetFollowTarget(targetTransform);
                    }
                    else
                    {
                        lCameraFollow.SetType(CameraFollow.eCameraType.kNormal);
                        lCameraFollow.SetFollowTarget(targetTransform);
                    }

                    lCameraFollow.SetMode(CameraFollow.eCameraMode.kAction);
                    CameraFollow.RotateParams rotationParams = new CameraFollow.RotateParams();
                    rotationParams.targetAngle = lCheckPointController.mCameraOrientation;
                    // A near-zero smooth time makes the camera turn to the checkpoint angle almost
                    // at once.
                    rotationParams.smoothTime = 0.001f;
                    lCameraFollow.SetCameraRotation(rotationParams);
                    
                    //Trigger Save for this checkpoint (to make sure that we are remembering the checkpoint region)
                    lCheckPointController.TriggerSave();
                }
                else
                {
                    Debug.LogWarning("Failed to find last checkpoint! Unable to start player at saved checkpoint!");
                }
            }
            else
            {
                Debug.LogWarning("CheckPointManager doesn't exist yet! Unable to start player at saved checkpoint!");
            }
        }
		else if(!mIsStoryCinematic)
		{
            Debug.LogWarning("Couldn't find CheckPointManager Object! in " + loader.RegionName + ". This is a BUG and you need to add a checkpointManager to this region!");
		}
    }
   

    /// <summary>
    /// Sets lighting data from the region into the render settings.
    /// </summary>
    void SetRenderSettings()
    {
       // All fog values are written whatever mFog and mFogMode are; the unused ones are ignored by
       // the renderer.
       RenderSettings.skybox = mSkyBox;
       RenderSettings.fog = mFog;
       RenderSettings.fogColor = mFogColor;
       RenderSettings.fogDensity = mFogDensity ;
       RenderSettings.fogMode = mFogMode;
       RenderSettings.fogStartDistance =mFogStartDistance;
       RenderSettings.fogEndDistance = mFogEndDistance;
       RenderSettings.ambientLight = mAmbientLight;
    }
	
	void SetPostEffectSettings()
	{
		// Story cinematics get 0.2, all other regions 0.4.
		float lDefaultBloom = 0.4f;
		
		if(mIsStoryCinematic)
		{
			lDefaultBloom = 0.2f;
		}
		
        PostEffectsManager effects = Camera.main.GetComponent<PostEffectsManager>();

        if (effects != null)
		{
			effects.SetBloomIntensity(lDefaultBloom);
		}
	}

    //Reset CinemaManager if the scene is getting destroyed
    void OnDestroy()
    {
        // Clears cinematic state so it does not carry over to the next scene.
        CinemaManager.Reset();
    }
}
