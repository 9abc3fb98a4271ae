/*
 * Keeps one controller object alive across level loads that starts the game, holds a fixed chapter
 * list, and loads or unloads chapter scenes additively on top of the persistent scene. Menus are
 * components on the object named GUI and are shown or hidden by toggling their enabled flag.
 * Chapter, region, HUD and camera objects are looked up by tag or name on each access. Player
 * progress moves between the loaded chapter's characterStats and the slot records in mPersist:
 * CopyPersistentDataToGame at chapter start, CopyPersistentDataFromGame through TriggerSave at
 * checkpoints, and SaveCharacterData writes to disk. Many persistence methods return early when
 * Options.IgnorePersistentData is set, which LoadChapter turns on only for the arena.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class onslaughtMain : MonoBehaviour
{
	/// <summary>
	/// Minimum real-time gap, in seconds, that IsGamepadLost leaves between scans of the connected
	/// joystick names.
	/// </summary>
	const float mGamepadCheckTime = 1.0f;
	
	// PRIVATES
	MusicController	mMusicController			= null;
	AudioSource		mAmbientAudioSource			= null;

	AudioManager	mGUIAudioManager				= null;
	AudioManager	mEffectsAudioManager			= null;

	/// <summary>
	/// Index into mChapters of the chapter scene now loaded, or -1 when none is loaded. LoadChapter
	/// sets it, UnloadChapter resets it, and CopyPersistentDataFromGame indexes mChapters with it,
	/// so it must be valid whenever a save is triggered.
	/// </summary>
	int				mLoadedChapter				= -1;

	public OnslaughtResourceManager mResourceManager	= null;
	PopUpManager mPopUpManager						= null;

	LevelUpSettings		mLevelUpSettings			= new LevelUpSettings();
	LoadSavePersistentData mPersist					= new LoadSavePersistentData();
	GameCircleAchievements mAchievements				= new GameCircleAchievements();


	GamePlaySettings	mGameSettings				= new GamePlaySettings();

    Localization mLocalization                      = new Localization();
	/// <summary>
	/// Filled lazily by the Options getter, which also initializes it. Members that read mOptions
	/// directly (UseGamepad, IsGamepadLost, WaitForGamepad, UnlockItemFromExperienceGain) need
	/// Options to have been read at least once first.
	/// </summary>
	gameOptions			mOptions					= null;
	bool				mAttractMode				= false;
	bool				mSkipSavedProgress			= false;

	

	bool				mUseUncompressedAssetBundles= false;
	bool				mDebug						= false;
    static string mSaveFileBasePath;
    /// <summary>
    /// Set by InitPersistentData when a save file loads successfully and SkipSavedProgress is off;
    /// it is never cleared in this class.
    /// </summary>
    protected bool mSaveCheckpointSkip;

	protected int		mPersistFileVersion			= 4116;
	/// <summary>
	/// Together with mSavePersistFile this decides, in SaveCharacterData, whether the shared
	/// SavData.txt is rewritten: it is written when marked dirty, when not yet valid, or when
	/// missing on disk, and both flags are then reset.
	/// </summary>
	protected bool		mValidPersistFile			= false;
	protected bool		mSavePersistFile			= false;
	protected bool		mLoadFromSave				= false;
	protected int		mCharFileLength				= 467;
    float mLastTime;
    float mLastCheckTime;
	// PROPERTIES

	public bool UseGamepad
	{
		// Reads the cached field rather than the lazy Options getter, so it depends on Options
		// having been accessed earlier.
		get {return mOptions.UseGamepad;}
	}
    public bool SaveCheckpointSkip
    {
        get { return mSaveCheckpointSkip; }
    }
	public bool HasValidPersistFile
	{
		get { return mValidPersistFile; }
	}
	public bool SavePersistFile
	{
		get {return mSavePersistFile;}
		set {mSavePersistFile = value;}
	}
	public int CurrentPersistFileVersion
	{
		get {return mPersistFileVersion;}
	}

	public bool LoadFromSave
	{
		get {return mLoadFromSave;}
		set {mLoadFromSave = value;}
	}

	public bool UseUncompressedAssetBundles
	{
		get {return mUseUncompressedAssetBundles;}
	}
	public LoadSavePersistentData PersistentData { get { return mPersist; } }

	public GamePlaySettings GameSettings { get { return mGameSettings; } }

	public string CostumeName
	{
		// Uses mPersist.mCurrentSlot, not Options.SaveSlot; CopyPersistentDataToGame and
		// CopyPersistentDataFromGame copy one into the other to keep them equal.
		get { return mPersist.mCharacters[mPersist.mCurrentSlot].mCostume; }
		set { mPersist.mCharacters[mPersist.mCurrentSlot].mCostume = value; }
	}
	public string CurrentSlotChapter
	{
		get { return mPersist.mCharacters[mPersist.mCurrentSlot].mChapter; }
	}

	public OnslaughtResourceManager ResourceManager { get { return mResourceManager; } }

	public PopUpManager PopUpManager { get { return mPopUpManager; } }

    public Localization Localization { get { return mLocalization; } }



	List<Chapter>	mChapters					= new List<Chapter>();
	public List<Chapter> Chapters
    {
        get { return mChapters; }
    }
	static string mAssetBundleBaseURL = null;

	public static string AssetBundleBasePath
	{ 
		get
		{
			// Rebuilt on each call from the data path, unlike AssetBundleBaseURL, which is cached.
			return	Application.dataPath + "/../AssetBundles/";
		}
	}
	
	public static string SaveFileBasePath
	{ 
		get
		{
            // The path is resolved once and kept in the static field; the second argument to
            // JavaUtil.getString is built from Unity's persistentDataPath. With debug on, every
            // read logs the path.
            if (mSaveFileBasePath == null)
            {
                mSaveFileBasePath = JavaUtil.getString("getString_SaveFilePath", Application.persistentDataPath + "/save");
            }
            if (Onslaught.Instance.mDebug)
            {
                Debug.Log("SaveFileBasePath = " + mSaveFileBasePath);
            }
			return mSaveFileBasePath;
		}
	}
	
	public static string AssetBundleBaseURL
	{
		get
		{
            if (mAssetBundleBaseURL == null)
            {
    			if (Application.platform == RuntimePlatform.Android)
    			{
    				mAssetBundleBaseURL = "jar:file://" + JavaUtil.getString("getString_AssetBundlePath", string.Empty) + "!/";
    			}
    			else
    			{
    				mAssetBundleBaseURL = "file://" + Application.dataPath + "/../AssetBundles/";
    			}
                if (Onslaught.Instance.mDebug)
                {
                    Debug.Log("AssetBundleBaseURL = " + mAssetBundleBaseURL);
                }
            }
			return mAssetBundleBaseURL;
		}
	}

	//
	// PROPERTIES
	//

	public MusicController MusicController
	{
		get
		{
			// Unity's overloaded == treats a destroyed component as null, so this lookup runs
			// again if the cached controller is destroyed.
			if(mMusicController == null)
			{
				mMusicController = GameObject.Find("Music").GetComponent<MusicController>();
			}
			
			return mMusicController;
		}
	}
	
	public AudioSource AmbientAudio
	{
		get
		{
			// While the camera, its AmbientAudio child or the AudioSource is missing, this logs
			// which piece failed, returns null and retries on the next access.
			if(mAmbientAudioSource == null)
			{
				GameObject mainCamera = GameObject.Find( "Main Camera" );
				if ( mainCamera != null ) {
					Transform t = mainCamera.transform.FindChild("AmbientAudio");
					if ( t != null ) {
						mAmbientAudioSource = t.GetComponent<AudioSource>();
						if(!mAmbientAudioSource)
						{
							Debug.LogError("Failed to locate ambient audio source");
						}
					} else {
						Debug.LogError("onslaughtMain::AmbientAudio Failed to locate AmbientAudio for ambient audio source");
					}
				} else {
					Debug.LogError("onslaughtMain::AmbientAudio Failed to locate main camera object for ambient audio source");
				}
			}
			
			return mAmbientAudioSource;
		}
	}

	public AudioManager EffectsAudio
	{
		get
		{
			// Cached after the first lookup; the object path is Main Camera then its EffectsAudio
			// child, as with GUIAudio below.
			if(mEffectsAudioManager == null)
			{
				mEffectsAudioManager = GameObject.Find( "Main Camera" ).transform.FindChild("EffectsAudio").GetComponent<AudioManager>();
				if(!mEffectsAudioManager)
				{
					Debug.LogError("Failed to locate Effects audio source");
				}
			}
			
			return mEffectsAudioManager;
		}
	}
	
	public AudioManager GUIAudio
	{
		get
		{
			if(mGUIAudioManager == null)
			{
				mGUIAudioManager = GameObject.Find( "Main Camera" ).transform.FindChild("GUIAudio").GetComponent<AudioManager>();
				if(!mGUIAudioManager)
				{
					Debug.LogError("Failed to locate GUI audio source");
				}
			}
			
			return mGUIAudioManager;
		}
	}

    public void StopAmbientAudio()
    {
        // ActiveRegion is a tag lookup and must find a Region object for this call to reach any
        // controllers.
        AmbientAudioController[] ambientAudios = ActiveRegion.GetComponentsInChildren<AmbientAudioController>();

        if ( ambientAudios != null && ambientAudios.Length > 0 )
        {
            for ( int i = 0; i < ambientAudios.Length; ++i )
            {
                AmbientAudioController ambientAudio = ambientAudios[i];

                ambientAudio.TurnOffAmbientAudio();
            }
        }
    }

	public region ActiveRegion
	{ 
		get
		{
			// Each access searches by tag instead of caching, so ActiveRegion, ActiveChapter and
			// the GUI lookups below follow scenes as chapters load and unload.
			GameObject go = GameObject.FindWithTag("Region");
			if ( go )
			{ 
				return go.GetComponent<region>();
			}
			
			return null;
		}
	}
	
	public chapterBase ActiveChapter
	{ 
		get
		{
			GameObject go = GameObject.FindWithTag("Chapter");
			if ( go )
			{ 
				return go.GetComponent<chapterBase>();
			}
			
			return null;
		}
	}

	
	public chapterBaseGUI ActiveChapterGUI
	{
		get 
		{ 
			GameObject hud = GameObject.FindGameObjectWithTag("HUD");
			if(hud)
			{
				return hud.GetComponent<chapterBaseGUI>();
			}
			return null;
		}
	}

	public chapterLoadGUI ChapterLoadGUI
	{
		get 
		{ 
			GameObject go = GameObject.Find("GUI");
			if(go)
			{
				return go.GetComponent<chapterLoadGUI>();
			}
			return null;
		}
	}

	
	public gameOptions Options
	{
		get
		{
			if(mOptions == null)
			{
				// On first access the options component on this object is fetched, initialized,
				// and its sound volume is written back through its setter; music volume is then
				// pushed to the music controller.
				mOptions = GetComponent<gameOptions>();
				if(mOptions != null)
				{
					mOptions.Initialize();
					int volume = mOptions.SoundFxVolume;
					mOptions.SoundFxVolume = volume;
					if(MusicController != null)
					{
						// Options stores volume on a 0 to 100 scale and the controller takes 0 to
						// 1, so a stored 75 becomes 0.75.
						MusicController.SetVolume( (float)Options.MusicVolume / 100);
					}
				}
			}
			
			return mOptions;
		}
	}

	public bool AttractMode
	{
		get { return mAttractMode;} 
		set { mAttractMode = value;}
	}
	public bool SkipSavedProgress
	{
		get { return mSkipSavedProgress;} 
		set { mSkipSavedProgress = value;}
	}

	public int CurrentChapter { get { return mLoadedChapter; } }
	
	private AudioListener currentAudioListener;

	private bool IsCompatibleHardware()
	{
		bool bCompat = true;
		// The renderer string is matched against the pattern and the captured digits compared with
		// 225. A match carrying 320 passes; a match carrying 220, or a string that does not match
		// at all and so leaves gpuVersion at 0, fails.
		string gpuString = JavaUtil.getString("getString_OpenGLRenderer", string.Empty);
		Regex r = new Regex(@"Adreno \(TM\) (\d+)");
		Match m = r.Match(gpuString);
		int gpuVersion = 0;
		if(m.Success == true)
		{
			gpuVersion = Convert.ToInt32( m.Groups[1].Value );
		}

		if(gpuVersion >= 225)
		{
			bCompat = true;
		}
		else
		{
			bCompat = false;
		}
		
		return bCompat;
	}

	// MonoBehaviour stuff
	void  Awake ()
	{
		
		// Keeps this controller and its children alive when chapter scenes are loaded and
		// unloaded.
		DontDestroyOnLoad(this);
		mResourceManager = new OnslaughtResourceManager();
		
		// Ensure consistent clothing folds for all
		UnityEngine.Random.seed = 12345;
		Application.backgroundLoadingPriority = ThreadPriority.High;
		
		if(!IsCompatibleHardware())
		{
			JavaUtil.invoke("showIncompatibleMessage");
			// Disabling the component in Awake stops Unity from calling Start and Update, so Init
			// never runs on unsupported hardware and UpdateDimensions is skipped by the return.
			enabled = false;
			return;
		}

		Onslaught.UpdateDimensions();
	}
	
	IEnumerator Start()
	{
		Init();
		// Init runs synchronously before the first yield, so all of its setup is done on the first
		// frame Start is called.
		yield return 1;
	}

	void Update()
	{
		// The achievements' timers run while a chapter plays.
		if(ActiveChapter != null)
		{
			mAchievements.Update();
		}
	}
	
	void  Init ()
	{
		// Localization and achievements are set up before the chapter list and audio listener;
		// SetAudioListenerOn(null) falls back to the main camera. Init appends to mChapters, so
		// running it twice would duplicate every chapter.
		mLocalization.Initialize();
		mAchievements.Initialize();
		ScanAvailableChapters();
		SetAudioListenerOn(null);

		mPopUpManager = GetComponentInChildren<PopUpManager>();
	}
	
	void ScanAvailableChapters()
	{
		// The order fixes the indices held in mLoadedChapter: 0 to 4 are chapter1 to chapter5, 5
		// is characterCustomization and 6 is arena1. Scene names must match these mName values for
		// LoadChapter to find them.
		Chapter chapter = new Chapter();
		chapter.mName = "chapter1";
		chapter.mDisplayName = "Chapter 1";
		mChapters.Add(chapter);
		
		chapter = new Chapter();
		chapter.mName = "chapter2";
		chapter.mDisplayName = "Chapter 2";
		mChapters.Add(chapter);
			
		chapter = new Chapter();
		chapter.mName = "chapter3";
		chapter.mDisplayName = "Chapter 3";
		mChapters.Add(chapter);
	
		chapter = new Chapter();
		chapter.mName = "chapter4";
		chapter.mDisplayName = "Chapter 4";
		mChapters.Add(chapter);

		chapter = new Chapter();
		chapter.mName = "chapter5";
		chapter.mDisplayName = "Chapter 5";
		mChapters.Add(chapter);

		chapter = new Chapter();
		chapter.mName = "characterCustomization";
		chapter.mDisplayName = "Character Customization";
		mChapters.Add(chapter);

		chapter = new Chapter();
		chapter.mName = "arena1";
		chapter.mDisplayName = "Arena 1";
		mChapters.Add(chapter);
	}
	
	public IEnumerator UnloadChapter()
	{
		// With no chapter loaded this coroutine does nothing and leaves the camera as it is.
		if ( mLoadedChapter >= 0 )
		{			
			GameObject chapterGO = GameObject.FindWithTag("Chapter");
			if(chapterGO != null)
			{
				Destroy( chapterGO );
			}
			
			// Destroy only takes effect at the end of the frame, so waiting lets the chapter's
			// objects actually go before unused assets are released; otherwise they would still be
			// referenced.
			yield return new WaitForEndOfFrame();
			mLoadedChapter = -1;
			Resources.UnloadUnusedAssets(); 
			
			GC.Collect();
			ActivateMainCamera();
		}
	}
	
	public IEnumerator LoadChapter( string chapterName )
	{
		Chapter ch = null;
		
		// The flag is set before the name is looked up, so even an unknown name changes whether
		// persistent data is used.
		if(chapterName == "arena1")
		{	// for the Arena we always ignore chapter specific stuff, including character save data
			Options.IgnorePersistentData = true;
		}
		else
		{
			Options.IgnorePersistentData = false;
		}

		int chIdx = 0;
		// Linear search by exact name; the first match wins and chIdx becomes its list index.
		while ( chIdx < mChapters.Count )
		{
			if ( string.Compare( mChapters[chIdx].mName, chapterName ) == 0 )
			{
				ch = mChapters[chIdx];
				break;
			}
			
			++chIdx;
		}
		
		if ( ch != null )
		{
			// Yielding on the nested coroutine waits for the whole unload, including its
			// end-of-frame wait, before the new scene is added.
			yield return StartCoroutine( UnloadChapter() );

			// Load chapter
			float firstTime = Time.realtimeSinceStartup;
			
			Application.LoadLevelAdditive(chapterName);
			float endTime = Time.realtimeSinceStartup;
			Debug.Log( string.Format("Loaded chapter in {0} seconds", endTime - firstTime) );
			// Recorded immediately after the load call so later saves index the new chapter.
			mLoadedChapter = chIdx;
			
		} else
		{
			// When the name is not found nothing is unloaded, so the current chapter stays loaded
			// and mLoadedChapter keeps its value.
			Debug.LogError( string.Format("Request to load chapter '{0}' failed - chapter not found", chapterName) );
			yield break;
		}
	}

	
	public chapterBaseGUI GetHUD()
	{
		GameObject hud = GameObject.FindWithTag("HUD");
		if(hud)
		{
			return hud.GetComponent<chapterBaseGUI>();
		}
		return null;
	}
	public GameObject GetMainCameraGO()
	{
		return GameObject.FindWithTag("MainCamera");
	}
	
	public void DeactivateMainCamera()
	{
		GameObject mainCamera = GetMainCameraGO();
		Camera camera = mainCamera.GetComponent<Camera>();
		camera.enabled = false;
	}
	
	public void ActivateMainCamera()
	{
		GameObject mainCamera = GetMainCameraGO();
		Camera camera = mainCamera.GetComponent<Camera>();
		camera.enabled = true;
	}
	
	public void DeactivateMainMenu()
	{
		GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			OnslaughtMainGUI gui = go.GetComponent<OnslaughtMainGUI>();
			gui.enabled = false;
		}
	}
	
	public void ActivateMainMenu()
	{
		// Unload current chapter and unload all assets
		StartCoroutine( UnloadChapter() );

		mPopUpManager.Reset();

		GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			OnslaughtMainGUI gui = go.GetComponent<OnslaughtMainGUI>();
			gui.enabled = true;
		}
	}
	
	public void EntryPoint()
	{
		// Refreshes screen dimensions before returning to the main menu, which also unloads any
		// chapter.
		Onslaught.UpdateDimensions();
		ActivateMainMenu();
	}

    public void LoadNextRegion()
    {
        // When the loader reports the last region, play moves to the next chapter, or to the
        // credits after chapter5; otherwise the loader advances within the chapter.
        if (ActiveChapter.GetComponent<chapterBaseLoader>().IsLastRegion())
        {
            string currChapter = ActiveChapter.name.ToLower();
            
            if(currChapter != "chapter5")
            {

                int chapter = -1;
                // Splitting on 'r' takes the number after "chapter": "chapter2" gives "chapte" and
                // "2", so the next chapter is "chapter3". A name that fails to parse leaves -1
                // before the increment.
                string[] segments = currChapter.Split('r');
                try
                {
                    chapter = int.Parse(segments[1]);
                }
                catch (Exception)
                {
                    Debug.Log("Unable to convert chapter string to int:" + segments[1]);
                }

                // Go to next chapter
                chapter += 1;
                string nextChapter = "chapter" + chapter;

                // The save is pointed at region 1 of the next chapter before its scene is loaded.
                UpdateSavedRegion(nextChapter, 1);

                DeactivateMainMenu();
                ActivateChapterLoadGUI();
                ActiveChapter.DeactivateChapterGUI();
                // Menus are switched to the loading screen and the chapter GUI is hidden before
                // the load coroutine starts.
                StartCoroutine(LoadChapter(nextChapter));
            }
            else
            {
                ActivateCreditsMenu();
            }
            
        }
        else
        {
            StartCoroutine(ActiveChapter.GetComponent<chapterBaseLoader>().LoadNextRegion());
        }
    }

    //Called when the player completes a region or chapter
    public void UpdateSavedRegion(string chapter, int currRegion)
    {
        if(!Options.IgnorePersistentData)
        {
            // The slot comes from Options.SaveSlot, and the region string is built as chapter plus
            // "_Region" plus the number, e.g. "chapter3_Region1".
            int currentslot = Options.SaveSlot;

            string currLoad = chapter + "_Region" + currRegion;
            mPersist.mCharacters[currentslot].mChapter = chapter;
            mPersist.mCharacters[currentslot].mRegion = currLoad;


            //Now check if is Highest Zone that is to be Updated
            string highestZone = mPersist.mCharacters[currentslot].mHighestRegion;
            // The stored highest region is split the same way: "chapter2_Region4" gives chapter
            // "chapter2", and "Region4" split on 'n' gives region "4".
            string[] splitString = highestZone.Split('_');
            string highestZoneChapter = splitString[0];
            splitString = splitString[1].Split('n');
            string highestZoneRegion = splitString[1];

            bool bBelowHighest = false;
            if (chapter != highestZoneChapter)
            {
                int currChapter = 0;
                int highestChapter = 0;
                splitString = chapter.Split('r');
                try
                {
                    currChapter = int.Parse(splitString[1]);
                }
                catch (Exception)
                {
                    Debug.Log("Unable to convert string to int:" + splitString[1]);
                }

                splitString = highestZoneChapter.Split('r');
                try
                {
                    highestChapter = int.Parse(splitString[1]);
                }
                catch (Exception)
                {
                    Debug.Log("Unable to convert string to int:" + splitString[1]);
                }

                // Only a lower chapter number blocks the update; a higher chapter number falls
                // through to the region comparison below.
                if (currChapter < highestChapter)
                {
                    bBelowHighest = true;
                }
            }

            int currRegionOnly = 0;
            try
            {
                currRegionOnly = int.Parse(highestZoneRegion);
            }
            catch (Exception)
            {
                Debug.Log("Unable to convert string to int:" + splitString[1]);
            }

            if (!bBelowHighest)
            {
                // The region number compared is the one stored in the highest region. For example
                // with highest "chapter2_Region3" and a call for chapter2 region 4, 3 < 4 so the
                // highest becomes "chapter2_Region4".
                if (currRegionOnly < currRegion)
                {
                    mPersist.mCharacters[currentslot].mHighestRegion = currLoad;
                }
            }
        }
        
    }

	public void DeactivateOptionsMenu()
	{
		GameObject go = GameObject.Find("GUI");
		OnslaughtOptionsGUI gui = go.GetComponent<OnslaughtOptionsGUI>();
		gui.enabled = false;
	}
	
	public void ActivateOptionsMenu(OnslaughtOptionsGUI.OnEndCallBack listener)
	{
		GameObject go = GameObject.Find("GUI");
		OnslaughtOptionsGUI gui = go.GetComponent<OnslaughtOptionsGUI>();
		gui.mOnEndListener = listener;
		gui.enabled = true;
	}

	public bool IsHelpGUIActive()
	{
		GameObject go = GameObject.Find("GUI");
		onslaughtHelpGUI gui = go.GetComponent<onslaughtHelpGUI>();
		return gui.enabled; 
	}

    public bool IsChapterLoadGUIActive()
    {
        GameObject go = GameObject.Find("GUI");
        chapterLoadGUI gui = go.GetComponent<chapterLoadGUI>();
        return gui.enabled;
    }
	
	public void ActivateHelpGUI(onslaughtHelpGUI.OnEndCallBack OnEndListener)
	{
		GameObject go = GameObject.Find("GUI");
		if(go == null)
		{
			return;
		}
		
		onslaughtHelpGUI gui = go.GetComponent<onslaughtHelpGUI>();
		gui.mOnEndListener = OnEndListener;
		gui.enabled = true;
	}

	public void ActivateConceptArtGUI(ConceptArtGUI.OnEndCallBack OnEndListener)
	{
		GameObject go = GameObject.Find("GUI");
		if(go == null)
		{
			return;
		}
		
		ConceptArtGUI gui = go.GetComponent<ConceptArtGUI>();
		gui.mOnEndListener = OnEndListener;
		gui.enabled = true;
	}

	public void SetAudioListenerOn(GameObject go)
	{
		// Only one listener is kept enabled: the previous one is switched off before another is
		// chosen.
		if ( currentAudioListener != null )
		{
			currentAudioListener.enabled = false;
		}

		if(go == null)
		{
			// A null target means the main camera; if no main camera exists either, no listener is
			// enabled and currentAudioListener keeps its old reference.
			go = GetMainCameraGO();
		}
		if ( go != null )
		{
			AudioListener listener = go.GetComponent<AudioListener>();
			if ( listener == null )
			{
				// A listener is added when the target has none, so any object can be made the
				// listening point.
				listener = go.AddComponent<AudioListener>();
			}
			listener.enabled = true;

			currentAudioListener = listener;
		}
	}
	
	public void ActivateCreditsMenu()
	{
		GameObject go = GameObject.Find("GUI");
		OnslaughtCreditsGUI gui = go.GetComponent<OnslaughtCreditsGUI>();
		gui.enabled = true;
	}

	public void DeactivateCreditsMenu()
	{
		GameObject go = GameObject.Find("GUI");
		OnslaughtCreditsGUI gui = go.GetComponent<OnslaughtCreditsGUI>();
		gui.enabled = false;
	}
	public void DeactivateStoryMenu()
	{
		GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			OnslaughtStoryGUI gui = go.GetComponent<OnslaughtStoryGUI>();
			gui.enabled = false;
		}
	}
	
	public void ActivateStoryMenu()
	{
		StartCoroutine( UnloadChapter() );

		GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			OnslaughtStoryGUI gui = go.GetComponent<OnslaughtStoryGUI>();
			gui.enabled = true;
		}
	}

	public void DeactivateConfirmationMenu()
	{
		GameObject go = GameObject.Find("GUI");
		ConfirmationGUI gui = go.GetComponent<ConfirmationGUI>();
		gui.enabled = false;
	}
	
	public void ActivateConfirmationMenu(ConfirmationGUI.eType type, ConfirmationGUI.OnConfirmationCallBack OnConfirmationListener)
	{
		GameObject go = GameObject.Find("GUI");
		ConfirmationGUI gui = go.GetComponent<ConfirmationGUI>();
		gui.mOnConfirmationListener = OnConfirmationListener;
		gui.Type = type;
		gui.enabled = true;
	}

	public void DeactivateChapterLoadGUI()
	{
		GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			chapterLoadGUI gui = go.GetComponent<chapterLoadGUI>();
			gui.enabled = false;
		}
	}
	
	public void ActivateChapterLoadGUI()
	{
		GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			chapterLoadGUI gui = go.GetComponent<chapterLoadGUI>();
			gui.enabled = true;
		}
	}
	
	public void ActivatePlayerDeadGUI()
	{
		GameObject go = GameObject.Find("GUI");
		onslaughtPlayerDeadGUI gui = go.GetComponent<onslaughtPlayerDeadGUI>();
		// The callback is bound to the chapter active at this moment, so the dead screen restarts
		// that chapter from its checkpoint.
		gui.mPlayerDeadHandlerCallback = new onslaughtPlayerDeadGUI.PlayerDeadHandlerFn(ActiveChapter.RestartFromCheckPoint);

		gui.enabled = true;
		GetHUD().enabled = false;
	}
	public void DeactivatePlayerDeadGUI()
	{
		GameObject go = GameObject.Find("GUI");
		onslaughtPlayerDeadGUI gui = go.GetComponent<onslaughtPlayerDeadGUI>();
		gui.enabled = false;
		// The HUD stays hidden after closing the dead screen while the chapter is in its dragon
		// mini-game.
		if(!ActiveChapter.IsDragonMiniGame)
		{
			GetHUD().enabled = true;
		}
	}
	public void ActivatePlayerRestartGUI()
	{
		GameObject go = GameObject.Find("GUI");
		onslaughtPlayerRestartGUI gui = go.GetComponent<onslaughtPlayerRestartGUI>();
		gui.enabled = true;
		GetHUD().enabled = false;
	}
	public void DeactivatePlayerRestartGUI()
	{
		GameObject go = GameObject.Find("GUI");
		onslaughtPlayerRestartGUI gui = go.GetComponent<onslaughtPlayerRestartGUI>();
		gui.enabled = false;
		GetHUD().enabled = true;
	}
	
	public void ActivateGameOverGUI()
	{
		GetHUD().enabled = false;

		chapterBase chapter = Onslaught.Instance.ActiveChapter;
		if (chapter != null)
		{
			// Pausing is turned off so the game-over screen cannot be overlaid by the pause menu.
			chapter.PauseEnabled = false;
		}
		
		GameObject go = GameObject.Find("GUI");
		onslaughtGameOverGUI gui = go.GetComponent<onslaughtGameOverGUI>();
		gui.enabled = true;
	}
	public void DeactivateGameOverGUI()
	{
		GameObject go = GameObject.Find("GUI");
		onslaughtGameOverGUI gui = go.GetComponent<onslaughtGameOverGUI>();
		gui.enabled = false;
		GetHUD().enabled = true;
	}

	public void ActivateDragonMiniGameGUI()
	{
		ActiveChapter.ActivateDragonMiniGameGUI();
	}

	public void DeactivateSaveSlotMenu()
	{
		GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			OnslaughtSaveSlotsGUI gui = go.GetComponent<OnslaughtSaveSlotsGUI>();
			gui.enabled = false;
		}
	}
	
	public void ActivateSaveSlotMenu()
	{
		GameObject go = GameObject.Find("GUI");
		OnslaughtSaveSlotsGUI gui = go.GetComponent<OnslaughtSaveSlotsGUI>();
		gui.enabled = true;
	}

	public void DeactivateChapterSelectMenu()
	{
		GameObject go = GameObject.Find("GUI");
		ChapterSelectGUI gui = go.GetComponent<ChapterSelectGUI>();
		gui.enabled = false;
	}
	
	public void ActivateChapterSelectMenu(bool bReset = false, bool bFirstRegion = false)
	{
		// Returning to the first region unloads the current chapter first; the unload coroutine is
		// not awaited.
		if(bFirstRegion)
		{
			StartCoroutine( UnloadChapter() );
		}
		GameObject go = GameObject.Find("GUI");
		ChapterSelectGUI gui = go.GetComponent<ChapterSelectGUI>();
		gui.Reset = bReset;
		gui.FirstRegion = bFirstRegion;
		gui.enabled = true;
	}

	public void DeactivateChapterCompleteMenu()
	{
		GameObject go = GameObject.Find("GUI");
		ChapterCompleteGUI gui = go.GetComponent<ChapterCompleteGUI>();
		gui.enabled = false;
	}
	
	public void ActivateChapterCompleteMenu()
	{
		GameObject go = GameObject.Find("GUI");
		ChapterCompleteGUI gui = go.GetComponent<ChapterCompleteGUI>();
		gui.enabled = true;
	}

    public void DeactivateGameCircleMenu()
    {
        GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			GameCircleAchievementsGUI gui = go.GetComponent<GameCircleAchievementsGUI>();
			gui.enabled = false;
		}
    }

    public void ActivateGameCircleMenu()
    {
        GameObject go = GameObject.Find("GUI");
		if ( go != null )
		{
			GameCircleAchievementsGUI gui = go.GetComponent<GameCircleAchievementsGUI>();
			gui.enabled = true;
		}
    }

	
	public bool IsChapterCompleteGUIActive()
	{
		GameObject go = GameObject.Find("GUI");
		ChapterCompleteGUI gui = go.GetComponent<ChapterCompleteGUI>();
		return gui.enabled; 
	}

	public bool IsGamePaused()
	{
		bool bPaused = false;
		// Treated as paused when the time scale is zero or within float epsilon of it.
		if(Time.timeScale <= float.Epsilon)
		{
			bPaused = true;
		}
		else
		{
			bPaused = false;
		}

		return bPaused;
	}
	
	public IEnumerator Quit()
	{
		// The screen is cleared to black and the camera turned off after a one-second wait before
		// quitting.
		GL.Clear(true, true, Color.black);
		yield return new WaitForSeconds(1.0f); // To fade the image out.
		Camera.main.enabled = false;
		Application.Quit();
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		if(mDebug)
		{
			Debug.Log("HW Pause Triggered! Status = " + pauseStatus.ToString());
		}
		chapterBase cb = ActiveChapter;
		// Only the going-to-background event pauses the chapter; resuming leaves it paused, and a
		// disabled chapter is not touched.
		if (cb && cb.enabled)
		{
			if(pauseStatus == true)
			{
				cb.PauseGame();
			}
		}
	}
	

	//
	// Game setting methods
	//
	public void InitGameSettings()
	{
		mGameSettings.InitializeSettings();
	}


	//
	// Persistence Methods
	//

	public void InitPersistentData()
	{
		// Returns at once when the data is already marked valid, so repeated calls do not reload
		// the file.
		if(mPersist.mValid)
		{
			Debug.Log("InitPersistent Data Called but data already initialized");
			return;
		}
			
		Debug.Log("Initializing Persistent Data");

		string fileBasePath = SaveFileBasePath;
        if (!Directory.Exists(fileBasePath))
        {
            Directory.CreateDirectory(fileBasePath);
        }

		//test if persisten data file exists and then read it in
		bool bInitData = true;
		// Only the shared SavData.txt is checked for existence; its presence decides between
		// loading and initializing defaults.
		if(File.Exists(fileBasePath + "/" + "SavData.txt"))
		{
			if(LoadPersistentData(Options.SaveSlot))
			{
				bInitData = false;
                if(!SkipSavedProgress)
                {
                    // A successful load offers the checkpoint skip unless saved progress is being
                    // skipped; ValidSaveSlot takes the slot bitmask from the file.
                    mSaveCheckpointSkip = true;
                }
				mValidPersistFile = true;
				Options.ValidSaveSlot = mPersist.mValidSlots;
			}
			else // Persist file version not known, so initialize the data/and save it out via triggerSave
			{
				// When the file exists but does not load, defaults are initialized below and the
				// file is marked to be rewritten at the next SaveCharacterData; no slots count as
				// valid.
				mSavePersistFile = true;
				Options.ValidSaveSlot = 0;
			}
		}

		if(bInitData)
		{
			InitializePersistentData();
			mValidPersistFile = true;
		}

		// Runs in both cases so unlocks match the loaded or default experience.
		UnlockItemsBasedOnExperience();
	}

	private void UnlockItemsBasedOnExperience()
	{
		int saveslot = Options.SaveSlot;
		int unlockInfos = GameSettings.UnlockItemInfoCount;
		for(int unlockInfoIndex = 0; unlockInfoIndex < unlockInfos; unlockInfoIndex++)
		{
			UnlockItemInfo unlockInfo = GameSettings.GetUnlockItemInfo(unlockInfoIndex);
			if ( unlockInfo != null )
			{
				// This item is never unlocked by experience; it is unlocked only if the slot
				// already lists it as unlocked or as unseen.
				if(unlockInfo.mName == "Cragmore's Rage")
				{
					if(!unlockInfo.IsItemUnlocked( saveslot ))
					{
						if ( mPersist.mCharacters[saveslot].mUnlockedItems.Contains( unlockInfo.mName ) || mPersist.mCharacters[saveslot].mUnlocksNotSeen.Contains( unlockInfo.mName))
						{
							unlockInfo.Unlock( saveslot );
						}
					}
				}
				else
				{
					// Other items unlock once experience reaches mUnlockExp and are added to the
					// slot's unlocked list unless either list already has them. Because of the
					// break below, entries after the first one above the player's experience are
					// not visited, including the named item if it sits later.
					if(!unlockInfo.IsItemUnlocked( saveslot ) && (unlockInfo.mUnlockExp <= mPersist.mCharacters[saveslot].mExperience))
					{
						unlockInfo.Unlock( saveslot );
						if(!mPersist.mCharacters[saveslot].mUnlockedItems.Contains(unlockInfo.mName) && !mPersist.mCharacters[saveslot].mUnlocksNotSeen.Contains(unlockInfo.mName))
						{
							mPersist.mCharacters[saveslot].mUnlockedItems.Add( unlockInfo.mName );
						}
					}
					else if (unlockInfo.mUnlockExp > mPersist.mCharacters[saveslot].mExperience)
					{
						// Unlock info is sorted by exp so once we're above the exp required, no point checking the rest, since they are above as well.
						break;
					}
				}
			}
		}
	}
	
	private void InitializePersistentData()
	{
		mPersist.Initialize( mPersistFileVersion );
	}

	private bool LoadPersistentData(int saveslot)
	{
		string fileBasePath = SaveFileBasePath;

		// The whole file is loaded regardless of the slot argument, checked against
		// mPersistFileVersion; only a successful load marks the data valid.
		if(mPersist.LoadPersistentData(fileBasePath, mPersistFileVersion))
		{
			Debug.Log("Successful load!");
			mPersist.mValid = true;
			return true;
		}

		return false;
	}
	
	public void UnloadPersistentData()
	{
		mPersist.UnloadPersistentData();
	}

	private void LoadCharacterData(int saveslot)
	{
		string fileBasePath = SaveFileBasePath;
		mPersist.mCharacters[saveslot].LoadCharacterData( fileBasePath, saveslot );
		Debug.Log("Successful load!");
	}
	
	// This is used at the start and end of a chapter.  Tester allows us to not require valid persistent data all the way thru the chapter
	// So there will have to be changes in the OnslaughtMainGUI and ChapterSelectGUI screens to handle that
	public void CopyPersistentDataToGame(GameObject PlayerGo)
	{
		if(Options.IgnorePersistentData)	// Don't copy any data or we'll trash out the save data(we could've safed off the existing player data for next use in ResetPlayer)
		{
			return;
		}
		
		characterStats characterStatsScript = PlayerGo.GetComponent<characterStats>();

		// The slot comes from mPersist.mCurrentSlot and is then copied into Options.SaveSlot
		// below.
		int currentslot = mPersist.mCurrentSlot;
		characterStatsScript.MaxMana = mPersist.mCharacters[currentslot].mMaxMana;
		characterStatsScript.Mana = mPersist.mCharacters[currentslot].mMana;
		characterStatsScript.MaxHealth = mPersist.mCharacters[currentslot].mMaxHealth;
		// Health is set to the saved maximum, not a saved current value, so each chapter start is
		// at full health.
		characterStatsScript.Health = mPersist.mCharacters[currentslot].mMaxHealth;
		characterStatsScript.Experience = mPersist.mCharacters[currentslot].mExperience;
		mAchievements.PlayingTime = mPersist.GetPlayingTime(currentslot);
		mAchievements.ResetStoneSoldierCount(currentslot);
		mAchievements.ResetVasesBrokenCount(currentslot);
		mAchievements.ResetHazardCount(currentslot);

		Options.SaveSlot = currentslot;
		Options.ValidSaveSlot = mPersist.mValidSlots;
		
		// The experience band comes from the level table: with thresholds 100, 300 and 600 and
		// experience 150, the level is 2, MaxExperience 300 and MinExperience 100; at level 1 the
		// minimum is 0.
		int currLevel = GetLevelFromExperience(characterStatsScript );
		characterStatsScript.MaxExperience = (int)GetLevelUpValueForNextLevel(currLevel);
		if ( currLevel > 1 )
		{
			characterStatsScript.MinExperience = (int)GetLevelUpValueForNextLevel(currLevel-1);
		} else {
			characterStatsScript.MinExperience = 0;
		}

		// Set Options and HUD values
		Options.StartExperience = characterStatsScript.Experience;
		Options.StartMinExperience = characterStatsScript.MinExperience;
		Options.StartMaxExperience = characterStatsScript.MaxExperience;

		int numUnlockedItems = mPersist.mCharacters[currentslot].mUnlockedItems.Count;
	}

    public int GetLevelFromExperience(characterStats cs)
    {
        int lvl = 1;
        // Set initial Values to max
        lvl = mLevelUpSettings.NumLevels;
        for (int i = 0; i < mLevelUpSettings.NumLevels; ++i)
        {
            float val = mLevelUpSettings.ValueForIndex(i);

            if (cs.Experience < val )
            {
                lvl = i + 1;
                break;
            }
        }

        return lvl;
    }

    public int GetLevelFromExperience(float exp)
    {
        int lvl = 1;
        // Set initial Values to max
        lvl = mLevelUpSettings.NumLevels;
        for (int i = 0; i < mLevelUpSettings.NumLevels; ++i)
        {
            float val = mLevelUpSettings.ValueForIndex(i);

            if (exp < val)
            {
                lvl = i + 1;
                break;
            }
        }
        return lvl;
    }

    public float GetLevelUpValueForNextLevel( int level )
	{
		float levelUpEXP = -1;
		
		// Returns the threshold at index level - 1, the experience that ends that level; levels
		// above NumLevels return -1. With thresholds 100, 300 and 600, level 2 gives 300.
		if(level <= mLevelUpSettings.NumLevels)
		{
			return mLevelUpSettings.ValueForIndex(level - 1);
		}

		return levelUpEXP;
	}


	public void CopyPersistentDataFromGame( checkPointManager checkpointManager )
	{
        if (Options.IgnorePersistentData)
        {
            return;
        }

        // Nothing is copied without a Chapter-tagged object and a chapterBaseLoader on it;
        // mLoadedChapter must index mChapters at this point.
        GameObject chapter = GameObject.FindWithTag("Chapter");
        if (chapter != null)
        {
            chapterBase chapterScript = ActiveChapter;
            chapterBaseLoader loader = chapter.GetComponent<chapterBaseLoader>();
            Chapter activeChapterInfo = mChapters[mLoadedChapter];
            if (loader != null)
            {
                characterStats characterStatsScript = chapterScript.Player.GetComponent<characterStats>();
                int currentSlot = Onslaught.Instance.Options.SaveSlot;
                
                mPersist.mCurrentSlot = currentSlot;
                // ValidSaveSlot is a bitmask with one bit per slot; slot 2 sets bit value 4. The &
                // 31 keeps the shift inside the 32 bits of an int.
                Onslaught.Instance.Options.ValidSaveSlot |= (1 << (currentSlot & 31));
                if (mPersist.mCharacters != null && mPersist.mCharacters[currentSlot] != null)
                {
                    mPersist.mCharacters[currentSlot].mLevel = GetLevelFromExperience(characterStatsScript);
                    mPersist.mCharacters[currentSlot].mMaxHealth = characterStatsScript.MaxHealth;
                    mPersist.mCharacters[currentSlot].mMaxMana = characterStatsScript.MaxMana;
                    mPersist.mCharacters[currentSlot].mMana = characterStatsScript.Mana;
                    mPersist.mCharacters[currentSlot].mExperience = characterStatsScript.Experience;
                    // -1 is saved as the checkpoint when no checkpoint manager is passed.
                    mPersist.mCharacters[currentSlot].mCheckpoint = checkpointManager != null ? checkpointManager.GetLastActiveCheckPointIndex() : -1;
                    mPersist.mCharacters[currentSlot].mChapter = activeChapterInfo.mName;
                    mPersist.mCharacters[currentSlot].mRegion = loader.RegionName;
                    mPersist.SetChapterRegionViewed(currentSlot, loader.RegionName);
                    mPersist.SetPlayingTime(currentSlot, mAchievements.PlayingTime);
                    mPersist.SetStoneSoldierKills(currentSlot, mAchievements.StoneSoldierKills);
                    mPersist.SetVasesBroken(currentSlot, mAchievements.VasesBroken);
                    mPersist.SetHazardHits(currentSlot, mAchievements.HazardHits);

                    // Runs after mRegion is updated so the highest region is compared with the
                    // region just saved.
                    UpdateHighestRegion(loader, currentSlot);


                    InventoryManager im = chapterScript.Player.GetComponent<InventoryManager>();
                    if (im != null)
                    {
                        int currItems = im.GetNumItemsInInventory();
                        // When the inventory shrank, the saved list is rebuilt from scratch;
                        // otherwise only new entries are appended.
                        if (mPersist.mCharacters[currentSlot].mItems > currItems)
                        {
                            mPersist.mCharacters[currentSlot].mItemList.Clear();
                            for (int i = 0; i < currItems; ++i)
                            {
                                int itemType = im.GetItemAtIndex(i);
                                mPersist.mCharacters[currentSlot].mItemList.Add(itemType);
                            }
                        }
                        else
                        {
                            // Appending starts at the saved count: with 3 items saved and 5 now
                            // held, items at indices 3 and 4 are added, and the first 3 saved
                            // entries are kept as they were.
                            for (int i = mPersist.mCharacters[currentSlot].mItems; i < currItems; ++i)
                            {
                                int itemType = im.GetItemAtIndex(i);
                                mPersist.mCharacters[currentSlot].mItemList.Add(itemType);
                            }
                        }

                        mPersist.mCharacters[currentSlot].mItems = currItems;
                    }

                    // Check on any unlocked items saved off
                    RecordAnyUnlockedItems(currentSlot);

                }

                // The slot bitmask is mirrored back into the persistent data, and the start
                // experience values are stored so the next player spawn uses them.
                mPersist.mValidSlots = Options.ValidSaveSlot;
                // Set playerconfig values so they'll be created with a correct experience amount next time around
                Options.StartExperience = characterStatsScript.Experience;
                Options.StartMinExperience = characterStatsScript.MinExperience;
                Options.StartMaxExperience = characterStatsScript.MaxExperience;

                // Passing -1 through to ResetKillCount; the kill count is reset at every save.
                ResetChapterKillCount(-1);
            }
        }
	}
	
	public void RecordAnyUnlockedItems( int currentslot )
	{
		if(Options.IgnorePersistentData)	// Don't copy any data or we'll trash out the save data(we could've safed off the existing player data for next use in ResetPlayer)
		{
			return;
		}

		int unlockItemInfoCount = GameSettings.UnlockItemInfoCount;
		for(int i = 0; i < unlockItemInfoCount; i++)
		{
			UnlockItemInfo unlockItemInfo = GameSettings.GetUnlockItemInfo(i);
			if ( unlockItemInfo != null )
			{
				// State 1 is the flag UnlockItemFromExperienceGain sets with SetUnlockedItem; each
				// such item is added once to the slot's unseen list.
				if(Options.GetUnlockedItemState( unlockItemInfo.mName ) == 1)
				{
					if(!mPersist.mCharacters[currentslot].mUnlocksNotSeen.Contains(unlockItemInfo.mName))
					{
						mPersist.mCharacters[currentslot].mUnlocksNotSeen.Add(unlockItemInfo.mName);
					}
				}
			}
		}

		// Clearing the option flags afterwards means each unlock is recorded only once.
		Options.ClearUnlockedItems();
	}

    public void CopyUnlocksNotSeenToUnlocks()
    {
        int currentslot = Options.SaveSlot;

        // Nothing is saved when no Check Point Manager object or component is found; otherwise a
        // save runs with the unseen-unlock copy flag set.
        GameObject checkpointManagerGo = GameObject.FindWithTag("Check Point Manager");
        if (checkpointManagerGo != null)
        {
            checkPointManager checkpointManager = checkpointManagerGo.GetComponent<checkPointManager>();
            if (checkpointManager != null)
            {
                TriggerSave( checkpointManager, true ); //So we make sure the list is saved now
                Options.ClearUnlockedItems();
            }
        }
    }
	
	
	public void UnlockItemFromExperienceGain( float experience, int currLevel )
	{
		int	saveSlot = mOptions.SaveSlot;

		// "None" is the value that means no item unlocks at this experience.
		string unlockItemName = mGameSettings.UnlockedItemName( saveSlot, experience );
		if(unlockItemName != "None")
		{
			UnlockItemInfo unlockInfo = Onslaught.Instance.GameSettings.GetUnlockItemInfo(unlockItemName);
			unlockInfo.Unlock(saveSlot);

			// show a popup!
			if(!Onslaught.Instance.IsChapterCompleteGUIActive())
			{
				switch (unlockInfo.mType)
				{
				case UnlockItemInfo.eType.kWeapon:
					Onslaught.Instance.PopUpManager.TriggerNewWeapon();
					break;
				case UnlockItemInfo.eType.kArmor:
					Onslaught.Instance.PopUpManager.TriggerNewArmor();
					break;
				default:
					break;
				}
			}
			// Marks the item with state 1 so RecordAnyUnlockedItems adds it to the unseen list at
			// the next save.
			mOptions.SetUnlockedItem( unlockItemName, 1 );
		}
		if(mPersist.mCharacters != null && mPersist.mCharacters[saveSlot] != null)
		{
			// Experience is stored truncated to an int, together with the given level, whether or
			// not an item unlocked.
			mPersist.mCharacters[saveSlot].mExperience = (int)experience;
			mPersist.mCharacters[saveSlot].mLevel = currLevel;
		}
		else
		{
			Debug.LogWarning("Character data not found!");
		}
	}


    public void TriggerSave(checkPointManager checkpointManager, bool bCopyUnseenUnlockItems = false)
    {
        if (Options.IgnorePersistentData)
        {
            return;
        }

        // The game state is copied into the slot first, so the region checked next is the one just
        // saved.
        CopyPersistentDataFromGame(checkpointManager);

        int currentslot = mPersist.mCurrentSlot;
        // Saving at region 1 flags the whole chapter as played from the start;
        // RecordChapterCompletion counts a completion only when this flag is set.
        if (GetRegionForSlot(currentslot) == 1)
        {
            int currchapter = CurrentChapter;
            currchapter = FixChapterIndexFromSaveSlot(currchapter);
            mPersist.SetEntireChapterFlag(currentslot, currchapter, true);
        }

        SaveCharacterData(currentslot, true, bCopyUnseenUnlockItems);
    }

    

    public void SavePersistentData()
    {
        string fileBasePath = SaveFileBasePath;
        if (!Directory.Exists(fileBasePath))
        {
            Directory.CreateDirectory(fileBasePath);
        }
        mPersist.SavePersistentData(fileBasePath);
        Debug.Log("Successfully saved!");
    }

    public int GetChapterForSlot(int index )
	{
		if(Options.IgnorePersistentData)
		{
			return -1;
		}

		// Takes the number after "chapter" in the slot's chapter name: "chapter3" gives 3; -1 when
		// persistence is ignored or the text does not parse.
		string [] pieces = mPersist.mCharacters[index].mChapter.Split('r');
		int chapter = -1;
		try
		{
			chapter = int.Parse(pieces[1]);
		}
		catch (Exception)
		{
			Debug.Log("Unable to convert chapter string to int:" + pieces[1]);
		}
		return chapter;
	}
	public int GetRegionForSlot(int index )
	{
		if(Options.IgnorePersistentData)
		{
			return -1;
		}
		
		int region = -1;
		if(mPersist.mCharacters == null || mPersist.mCharacters[index] == null)
		{
			Debug.LogWarning("Character persistent data not found!");
			return region;
		}
		// Region strings look like "chapter2_Region4": split on '_' gives "Region4", split on 'n'
		// gives "4", so the result is 4.
		string [] pieces = mPersist.mCharacters[index].mRegion.Split('_');
		pieces = pieces[1].Split('n');
		try
		{
			region = int.Parse(pieces[1]);
		}
		catch (Exception)
		{
			Debug.Log("Unable to convert region string to int:" + pieces[1]);
		}
		return region;
	}

    public void SaveCharacterData(int slotID, bool bCheckCloud = true, bool bCopyUnseenUnlocks = false )
    {
        if (mPersist.mCharacters == null || mPersist.mCharacters[slotID] == null)
        {
            Debug.LogWarning("Character persistent data not found!");
            return;
        }

        string fileBasePath = SaveFileBasePath;
        // The shared file is written before the per-slot file when it is marked dirty, not yet
        // valid or missing; both flags are then reset.
        if (mSavePersistFile || !mValidPersistFile || !File.Exists(fileBasePath + "/" + "SavData.txt"))
        {
            mPersist.SavePersistentData(fileBasePath);
            mValidPersistFile = true;
            mSavePersistFile = false;
        }

        // Each slot is written to its own data under the same base path.
        mPersist.mCharacters[slotID].SaveCharacterData(fileBasePath, slotID, bCopyUnseenUnlocks);
        Debug.Log("Successfully saved character data to slot " + slotID);
    }
	
	
	//
	// Region options methods
	//
	
	public void SetRegionToLoad( string newRegion, int currentslot )
	{
		if(mPersist.mCharacters == null || mPersist.mCharacters[currentslot] == null)
		{
			Debug.LogWarning("Character persistent data not found!");
			return;
		}
		mPersist.mCharacters[currentslot].mRegion = newRegion;
		// Saves immediately with the default arguments for cloud checking and unseen unlocks.
		SaveCharacterData( currentslot );
	}

	
	//
	// Level/item unlocked methods
	//
	
	public void InitLevelup()
	{
		mLevelUpSettings.InitializeSettings();
	}

	public bool RecordChapterCompletion()
	{
		if(Options.IgnorePersistentData)
		{
			return false;
		}

		int chapterIndex = CurrentChapter;
		// The index of the loaded scene is replaced by the chapter number stored in the slot, so
		// progress is counted against the slot's chapter.
		chapterIndex = FixChapterIndexFromSaveSlot( chapterIndex );
		int currentslot = Options.SaveSlot;
		int dispIndex = chapterIndex + 1;

		bool bRecorded = false;
		if(chapterIndex >= 0)
		{
			// Completion counts only for a chapter flagged in TriggerSave at region 1; either way
			// the shared file is marked for rewrite.
			if(mPersist.GetEntireChapterFlag(currentslot, chapterIndex) == true)
			{
				mPersist.IncrementChapterCompletion(currentslot, chapterIndex);
				Debug.Log("Chapter " + dispIndex + " completed " + mPersist.GetChapterCompleteCount(currentslot, chapterIndex) + " time(s)");
				bRecorded = true;
			}
			else
			{
				Debug.Log("Chapter " + dispIndex + " was not flagged! So not recording this instance as completed!");
			}
			mSavePersistFile = true;
		}
		return bRecorded;
	}
	
	public void IncrementChapterKillCount()
	{
		if ( Options.IgnorePersistentData )
		{
			return;
		}

		int currentslot = Options.SaveSlot;
		mPersist.IncrementKillCount(currentslot);
	}
	
	public int GetChapterKillCount()
	{
	    if (Options.IgnorePersistentData)
	    {
	        return -1;
	    }

		int currentslot = Options.SaveSlot;
		int killCount = mPersist.GetKillCount(currentslot);
		return killCount;
	}
	
	public void ResetChapterKillCount(int count = -1)
	{
	    if (Options.IgnorePersistentData)
	    {
	        return;
	    }

		int currentslot = Options.SaveSlot;
		mPersist.ResetKillCount( currentslot, count );
	}


	public void ResetExperienceAndLevel()
	{
		if(Options.IgnorePersistentData)
		{
			return;
		}
		chapterBase cb = ActiveChapter;
		if(cb != null && cb.Player != null)
		{
			amiraController ac = cb.Player.GetComponent<amiraController>();
			if(ac != null)
			{
				ac.ResetExperience();
			}
			else
			{
				Debug.LogError("Failed to get playerController!");
			}
			
		}
		else
		{
			Debug.LogError("Failed to get chapterScript!");
		}
	}

	public int GetChapterCompleteCount()
	{
	    if (Options.IgnorePersistentData)
	    {
	        return 0;
	    }

		int chapterIndex = CurrentChapter;
		chapterIndex = FixChapterIndexFromSaveSlot( chapterIndex ); 
		int currentslot = Options.SaveSlot;
		return mPersist.GetChapterCompleteCount( currentslot, chapterIndex );
	}

	public int GetChapterCompleteCount(int chapterIndex)
	{
	    if (Options.IgnorePersistentData)
	    {
	        return 0;
	    }
		int currentslot = Options.SaveSlot;
		return mPersist.GetChapterCompleteCount( currentslot, chapterIndex );
	}
	
	public bool IsGameComplete()
	{
	    if (Options.IgnorePersistentData)
	    {
	        return false;
	    }
		int currentslot = Options.SaveSlot;
	    // Index 4 is the fifth chapter, since FixChapterIndexFromSaveSlot maps "chapter5" to 4.
	    return mPersist.GetChapterCompleteCount( currentslot, 4 ) > 0 ? true : false;
	}
	
	public int FixChapterIndexFromSaveSlot(int chapterindex)
	{
		if(Options.IgnorePersistentData)
		{
			return -1;
		}

		int currentslot = Options.SaveSlot;
		if(mPersist.mCharacters == null || mPersist.mCharacters[currentslot] == null)
		{
			Debug.LogWarning("Character persistent data not found!");
			return 0;
		}
		// The slot's chapter number minus one is returned when it parses to 0 or more: a saved
		// "chapter3" turns any passed index into 2. When parsing fails, the passed index is
		// returned unchanged.
		string currChapter = mPersist.mCharacters[currentslot].mChapter;
		int actualRegion = -1;
		string[] segments = currChapter.Split('r');
		try
		{
			actualRegion = int.Parse(segments[1]) - 1;
		}
		catch (Exception)
		{
			Debug.Log("Unable to convert chapter string to int:" + segments[1]);
		}
		
		if(actualRegion != chapterindex)
		{
			chapterindex = (actualRegion >= 0) ? actualRegion : chapterindex;
		}

		return chapterindex;
	}

	public void RelockUnlockedItems(bool bAll = false)
	{
	    if (Options.IgnorePersistentData)
	    {
	        return;
	    }
		Options.ClearUnlockedItems();
	}

	public void UpdateHighestRegion(chapterBaseLoader chapterLoaderScript, int currentslot)
	{
	    if (Options.IgnorePersistentData)
	    {
	        return;
	    }
		// The loader's region name is split the same way as saved regions: "chapter3_Region2"
		// gives chapter "chapter3" and region 2.
		string[] segments = chapterLoaderScript.RegionName.Split('_');
		string currentChapter = segments[0];
		segments = segments[1].Split('n');
		int currentRegion = 0;
		try
		{
			currentRegion = int.Parse(segments[1]);
		}
		catch (Exception)
		{
			Debug.Log("Unable to convert string to int:" + segments[1]);
		}
		
		segments = mPersist.mCharacters[currentslot].mHighestRegion.Split('_');
		string highestChapter = segments[0];
		segments = segments[1].Split('n');
		string highestRegion = segments[1];

		bool bBelowHighest = false;
		// When the chapters differ, a higher current chapter replaces the highest region
		// immediately, while a lower one blocks any update.
		if(currentChapter != highestChapter)
		{
			int currentChapterID = 0;
			int highestChapterID = 0;
			segments = currentChapter.Split('r');
			try
			{
				currentChapterID = int.Parse(segments[1]);
			}
			catch (Exception)
			{
				Debug.Log("Unable to convert string to int:" + segments[1]);
			}

			segments = highestChapter.Split('r');
			try
			{
				highestChapterID = int.Parse(segments[1]);
			}
			catch (Exception)
			{
				Debug.Log("Unable to convert string to int:" + segments[1]);
			}

			if(currentChapterID < highestChapterID)
			{
				Debug.LogWarning("SAVE Progress Warning: Current Region's Chapter lower than High Region's Chapter!");
				bBelowHighest = true;
			}
			else
			{
				mPersist.mCharacters[currentslot].mHighestRegion = chapterLoaderScript.RegionName;
			}
		}

		int currentRegionOnly = 0;
		try
		{
			currentRegionOnly = int.Parse(highestRegion);
		}
		catch (Exception)
		{
			Debug.Log("Unable to convert string to int:" + segments[1]);
		}
		// The region number compared is the one from the old highest region. For example with
		// highest "chapter1_Region2" and current "chapter1_Region3", 2 < 3 so the highest becomes
		// "chapter1_Region3".
		if(!bBelowHighest)
		{
			if(currentRegionOnly < currentRegion)
			{
				mPersist.mCharacters[currentslot].mHighestRegion = chapterLoaderScript.RegionName;
			}
		}	
	}
	
	public bool CheckNextChapterPurchased( int currChapter )
	{ 
		bool bNextChapterAvailable = false;

		return bNextChapterAvailable;
	}

	public bool IsGamepadLost()
	{
        // A scan runs on the first call and then once the time saved by the previous call is more
        // than a second past the last scan; other calls only update mLastTime. Any reported
        // joystick name counts as a gamepad being present.
        if (mLastTime == 0 || (mLastTime - mLastCheckTime > mGamepadCheckTime))
        {
            mLastCheckTime = mLastTime = Time.realtimeSinceStartup;
            string[] gamepadNames = Input.GetJoystickNames();
            if (gamepadNames.Length > 0)
            {
                mOptions.UseGamepad = true;
            }
            else
            {
                mOptions.UseGamepad = false;
            }
        }
        else
        {
            mLastTime = Time.realtimeSinceStartup;
        }
        // Reports lost whenever gamepad use is off, including between scans.
        return !mOptions.UseGamepad;
    }


    public bool WaitForGamepad()
    {
        if (mOptions.UseGamepad)
        {
            // True only on the frame one of these buttons or keys goes down, and only while
            // gamepad use is on.
            if (Input.GetButtonDown("Select") || Input.GetKeyDown(KeyCode.A) ||
            Input.GetButtonDown("Start") || Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Back"))
            {
                return true;
            }
        }
        return false;
    }

	public void ChapterComplete(int chapterIndex)
	{
		// This and the methods below forward to the achievements tracker, whose timers Update
		// advances only while a chapter is active.
		mAchievements.ChapterComplete(chapterIndex);
	}
	public void CheckAchievementComplete(string name)
	{
		mAchievements.CheckAchievementComplete(name);
	}
	public void CheckBullInChinaAchieved()
	{
		mAchievements.CheckBullInChinaAchieved();
	}
	public void CheckDecapitatorAchieved()
	{
		mAchievements.CheckDecapitatorAchieved();
	}
	public void CheckOnslaughtAchieved(damageParams damage)
	{
		mAchievements.CheckOnslaughtAchieved(damage);
	}
	public void CheckRockCrusherAchieved()
	{
		mAchievements.CheckRockCrusherAchieved();
	}
	public void CheckSpecialAchieved(damageParams damage)
	{
		mAchievements.CheckSpecialAchieved(damage);
	}
	public void HandleAllEnemiesKilledTrigger()
	{
		mAchievements.HandleAllEnemiesKilledTrigger();
	}
	public void IncrementBeastCount()
	{
		mAchievements.IncrementBeastCount();
	}
	public void IncrementHazardCount()
	{
		mAchievements.IncrementHazardCount();
	}
	public void IncrementHiveLampCount()
	{
		mAchievements.IncrementHiveLampCount();
	}
	public void LevelUpAchievements(int currLevel)
	{
		mAchievements.LevelUpAchievements(currLevel);
	}
	public void ResetBeastCount()
	{
		mAchievements.ResetBeastCount();
	}
	public void ResetRunnerTimerOnHit()
	{
		mAchievements.ResetRunnerTimerOnHit();
	}
	public void SetAchievementProgress(GameCircleAchievements.eAchievementID achievementID, float progress)
	{
		mAchievements.SetAchievementProgress(achievementID, progress);
	}
	public void SetPlayingTime()
	{
		// Stores the tracker's playing time into the slot named by mPersist.mCurrentSlot, not
		// Options.SaveSlot.
		mPersist.SetPlayingTime(mPersist.mCurrentSlot, mAchievements.PlayingTime);
	}
	public void StartTimers()
	{
		mAchievements.StartTimers();
	}
	public void SetupGamepad()
	{
		Debug.Log("Attempting to force Gamepad on...");
		Options.SetupGamepad();
	}
}
