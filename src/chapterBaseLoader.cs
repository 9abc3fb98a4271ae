using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ties loading to the chapterBase on the same object; Awake disables that chapter until the first
/// region has loaded.
/// </summary>
[RequireComponent(typeof(chapterBase))]
public class chapterBaseLoader : MonoBehaviour
{
	/// <summary>
	/// One entry per region; its intro and outro become separate scenes that load before and after
	/// the main one.
	/// </summary>
	[System.Serializable]
	public class RegionDesc
	{
		public bool 							bHasIntro;
		public bool 							bHasOutro;
	}


	/// <summary>
	/// One-based index into the expanded region list, so with intros present 1 picks the first
	/// intro, not Region1.
	/// </summary>
	public int								mStartAtRegion = 1;
	public MonoBehaviour[] 					mScriptsToEnableAfterLoad;
	public List<RegionDesc> 				mRegionDesc;
	protected List<Region> 					mRegions = new List<Region>();
	/// <summary>
	/// Index into mRegions of the scene now loaded, or -1 when none is loaded.
	/// </summary>
	protected int							mLoadedRegion = -1;

	protected bool 							mRegionLoadStarted;
	protected bool 							mRegionLoaded;
	protected AsyncOperation				mLoadingOperation;

	protected string						mRegionName;

	public string							ActiveRegionBundleName
	{
		get
		{
			if (mLoadedRegion < 0)
				return null;

			// Scene name in the form "<chapter lowercased>_RegionN[_Intro|_Outro]".
			return mRegions[mLoadedRegion].mName;
		}
	}

	public bool RegionLoaded 
	{ 
		set  {mRegionLoaded = value;} 
	}

	protected chapterBase           mChapter;
	protected checkPointManager     mCheckPointManager;

	private int						mRegionsCount;
	private bool					mChildrenActivated;

	public int LoadedRegion 		{ get { return mLoadedRegion; } }

	public string RegionName 		{ get { return mRegionName; } }
	public float Progress			{ get { return mLoadingOperation != null ? mLoadingOperation.progress : 0.0f; } }

	//-------------------------------------------
	public bool IsLastRegion()
	{
		// Also true when nothing is loaded and the list is empty.
		if (mLoadedRegion + 1 >= mRegions.Count)
			return true;

		return false;
	}

	AssetBundleLoaderController		mAssetBundleLoaderController;
	public bool						IsAssetBundleLoaderDone
	{
		get	
		{
			// A missing controller counts as finished, so chapters without bundles load at once.
			return mAssetBundleLoaderController == null || mAssetBundleLoaderController.IsDone;
		}
	}

	//-------------------------------------------
	public checkPointManager CheckPointManager
	{
		get {return mCheckPointManager;}
		set {mCheckPointManager = value;}
	}

	//-------------------------------------------
	protected virtual void Awake()
	{
		mChapter = GetComponent<chapterBase>();
		mAssetBundleLoaderController = GetComponent<AssetBundleLoaderController>();
		//Prevent the regions' update routines from running until we're done loading all streams
		mChapter.enabled = false;

		Region region = null;
		if (mRegionDesc != null)
		{
			// Counts descriptions, not expanded entries; Update only uses it to tell whether there
			// is any region at all.
			mRegionsCount = mRegionDesc.Count;
			for (int r = 0; r < mRegionDesc.Count; ++r)
			{
				if (mRegionDesc[r].bHasIntro)
				{
					region = new Region();
					// Example: chapter "Desert", r = 0 gives "desert_Region1_Intro"; the scene
					// must carry exactly this lowercased name.
					region.mName = mChapter.name.ToLower() + "_Region" + (r + 1).ToString() + "_Intro";
					region.mDisplayName = "Region" + (r + 1).ToString() + "_Intro";
					mRegions.Add(region);
				}
				region = new Region();
				region.mName = mChapter.name.ToLower() + "_Region" + (r + 1).ToString();
				region.mDisplayName = "Region" + (r + 1).ToString();
				mRegions.Add(region);

				if (mRegionDesc[r].bHasOutro)
				{
					region = new Region();
					region.mName = mChapter.name.ToLower() + "_Region" + (r + 1).ToString() + "_Outro";
					region.mDisplayName = "Region" + (r + 1).ToString() + "_Outro";
					mRegions.Add(region);
				}
			}
		}
		//Disable all of this chapter loader's game objects and components. This is acctually done
		//in editor time, but a big is keeping its chilren active
		for (int t = 0; t < transform.childCount; ++t)
		{
			ActivateRecursively(transform.GetChild(t), false);
		}
	}

	protected IEnumerator Start()
	{
		Onslaught.Instance.DeactivateMainMenu();
		Onslaught.Instance.DeactivateSaveSlotMenu();
		Onslaught.Instance.DeactivateStoryMenu();

		Onslaught.Instance.ActivateChapterLoadGUI();

		yield return 1;
	}

	//-------------------------------------------
	protected virtual void Update()
	{
		if (mLoadingOperation != null)
		{
			float progress = Onslaught.Instance.ChapterLoadGUI.LoadingProgress;
			// Max keeps the bar from moving backwards and from dropping below the GUI's 10 percent
			// starting value.
			Onslaught.Instance.ChapterLoadGUI.LoadingProgress = Mathf.Max(progress, mLoadingOperation.progress);
		}

		if(mAssetBundleLoaderController == null || mAssetBundleLoaderController.IsDone)
		{
			//Activate children once the asset bundle controller is done. This is all that is needed, but not before
			if(!mChildrenActivated)
			{
				for (int t = 0;t < transform.childCount;++t)
				{
					ActivateRecursively(transform.GetChild(t), true);
				}
				mChildrenActivated = true;
			}

			// Runs one frame after the children are activated, so the region load begins only
			// after bundles are done.
			if (mRegionsCount > 0 && !mRegionLoadStarted)
			{
				string regionName = GetSavedRegionName();

				StartCoroutine(LoadRegion(regionName));
				mRegionLoadStarted = true;
			}
			else if ((mRegionsCount > 0 && mRegionLoaded) || mRegionsCount == 0)
			{
				//Region has been loaded - enable chapter
				mChapter.enabled = true;
				// Turning this off stops Update from firing again; LoadNextRegion turns it back on
				// for the next region.
				enabled = false;
				Onslaught.Instance.DeactivateChapterLoadGUI();

				// Null if it was never assigned in the inspector, which would throw here.
				for (int s = 0; s < mScriptsToEnableAfterLoad.Length; ++s)
					mScriptsToEnableAfterLoad[s].enabled = true;
			}
		}
	}

	void OnDestroy()
	{
		UnloadRegion();
	}
	//-------------------------------------------
	public void UnloadRegion()
	{
		if (mLoadedRegion >= 0)
		{
			// Relies on exactly one object tagged "Region" per loaded region scene.
			GameObject regionGO = GameObject.FindWithTag("Region");
			GameObject.Destroy(regionGO);
			mLoadedRegion = -1;
		}

	}

	//-------------------------------------------
	public IEnumerator LoadRegion(string regionName)
	{
		Region region = null;
		mRegionLoaded = false;
		mRegionName = null;

		int regionIdx = 0;
		//Find the region and see if it is already loaded
		for (; regionIdx < mRegions.Count; ++regionIdx)
		{
			// Ordinal, case-sensitive match against the generated names.
			if(string.Compare(mRegions[regionIdx].mName, regionName) == 0)
			{
				if (regionIdx != mLoadedRegion)
				{
					region = mRegions[regionIdx];
					break;
				}

				// The requested region is already loaded, so the loop goes on after a frame,
				// region stays null and the error branch logs.
				yield return 1;
			}
		}

		if (region != null)
		{
			mRegionLoadStarted = true;
			mRegionName = regionName;

			UnloadRegion();
			// Clears the old region first so only one object carries the "Region" tag.
			mLoadingOperation = Application.LoadLevelAsync(regionName);

			yield return mLoadingOperation;
			// Waits a frame end so objects in the new scene have woken before the index is
			// updated.
			yield return new WaitForEndOfFrame();

			mLoadingOperation = null;
			mLoadedRegion = regionIdx;
		}
		else
		{
			Debug.LogError(string.Format ("Request to load region '{0}' failed - region not found", regionName));
			yield break;
		}
	}

	//-------------------------------------------
	public IEnumerator LoadNextRegion()
	{
		//Find out the next region that we want to load
		int regionToLoad = mLoadedRegion + 1;
		//Abort if it doesn't exist
		if (regionToLoad >= mRegions.Count)
		{
			Debug.LogError("The requested region: " + regionToLoad + " does not exist!");
			yield break;
		}
		mChapter.enabled = false;
		enabled = true;

		Onslaught.Instance.DeactivateMainMenu();
		Onslaught.Instance.ActivateChapterLoadGUI();
		Onslaught.Instance.ActiveChapter.DeactivateChapterGUI();

		yield return StartCoroutine(LoadRegion(mRegions[regionToLoad].mName));
	}

	//-------------------------------------------
	private void ActivateRecursively(Transform transform, bool activate)
	{
		transform.gameObject.SetActive(activate);
		for (int c = 0; c < transform.childCount; ++c)
		{
			ActivateRecursively(transform.GetChild(c), activate);
		}
	}

	//-------------------------------------------
	public string GetSavedRegionName()
	{
		//Load the region either from the chapter loader
		//or from save. Only load from save if we haven't skipped saved progress
		string regionName = mRegions[mStartAtRegion - 1].mName;

		//mark our level as loaded from save if the scene is modified
		//after the load screen
		Onslaught.Instance.LoadFromSave = false;

		LoadSavePersistentData persistentData = Onslaught.Instance.PersistentData;
		if(!Onslaught.Instance.AttractMode && !Onslaught.Instance.SkipSavedProgress && Onslaught.Instance.HasValidPersistFile)
		{
			if(persistentData != null)
			{
				int  	currentSlot 		= persistentData.mCurrentSlot;
				// Assumes mCurrentSlot is within the mCharacters array.
				if(persistentData.mCharacters != null && persistentData.mCharacters[currentSlot] != null)
				{
					string savedRegionName    	= persistentData.mCharacters[currentSlot].mRegion;

					//only evaluate this stuff if we aren't explicitly starting at an outro, or starting with an intro/outro pre-clutched
					if(!regionName.Contains("Outro") && mStartAtRegion == 1)
					{
						// get the base name of the region by trimming the intro off
						string baseName = regionName.Substring(0, regionName.LastIndexOf('_'));

						// assume this is true, to be set false under certain circumstances
						bool preloadIntro = true;

						// if model wants to start at an intro, just start there.
						if(regionName.Contains("Intro"))
						{
							// do not bother checking for intro in save file.
						}
						// otherwise, we need to check to see if the model has played the intro, and what the furthest region we've entered is.
						else
						{
							// Nonzero start regions never reach here, so this only checks the
							// first region's view state.
							preloadIntro = !persistentData.IsChapterRegionAlreadyViewed(currentSlot, regionName);
						}

						//check to see if the saved region doesn't match the region being started.
						if(preloadIntro == false || baseName != savedRegionName)
						{
							Onslaught.Instance.LoadFromSave = true;
							Debug.Log("Ignoring region " + regionName + " loading saved region " + savedRegionName + " instead");
							regionName = savedRegionName;
						}
					}
				}
			}
		}

		return regionName;
	}

	//-------------------------------------------
	public GameObject SpawnEnemy(string enemyName, Vector3 pos, Quaternion rot, bool bIsABoss = false)
	{
		GameObject enemy = Onslaught.Instance.ResourceManager.InstantiateGameObject(enemyName, pos, rot, transform) as GameObject;

		// Boss tag and reference are set before parenting; checkPoint later reads mChapter.Boss
		// for the boss camera.
		if (bIsABoss && enemy)
		{
			enemy.tag = "Boss";
			mChapter.Boss = enemy;
		}

		// and parent it to us for easy maintenance
		if(enemy)
		{
			enemy.transform.parent = transform;
			return enemy;
		}

		return null;
	}

	//-------------------------------------------
	public GameObject SpawnEnemy(string enemyName, Vector3 pos, bool bIsABoss = false)
	{
		GameObject enemy = Onslaught.Instance.ResourceManager.InstantiateGameObject(enemyName, pos, Quaternion.identity, transform) as GameObject;

		// and parent it to us for easy maintenance
		if (enemy)
		{
			if( bIsABoss )
			{
				enemy.tag = "Boss";
				mChapter.Boss = enemy;
			}

			enemy.transform.parent = transform;
		}
		
		return enemy;
	}

	//-------------------------------------------
	public GameObject SpawnObject(string effectName, GameObject parent)
	{
		// Parent must not be null; its transform is read directly.
		GameObject obj = Onslaught.Instance.ResourceManager.InstantiateGameObject(effectName, Vector3.zero, Quaternion.identity, parent.transform) as GameObject;
		return obj;
	}

	//-------------------------------------------
	public GameObject SpawnEffect(string effectName, Vector3 pos)
	{
		// spawn the thing we need
		GameObject effect = Onslaught.Instance.ResourceManager.InstantiateGameObject(effectName, pos, Quaternion.identity, transform) as GameObject;

		// and parent it to us for easy maintenance
		if (effect)
			effect.transform.parent = transform;
		
		return effect;
	}

	//-------------------------------------------
	public GameObject SpawnPickup(Pickup.ePickupType type, Vector3 pos)
	{
		// Any type other than mana, including unknown ones, spawns a health pickup.
		string resName = "HealthPickup";

		if(type == Pickup.ePickupType.kHealth)
		{
			resName = "HealthPickup";
		}
		else if(type == Pickup.ePickupType.kMana)
		{
			resName = "ManaPickup";
		}
		
		GameObject pickup = Onslaught.Instance.ResourceManager.InstantiateGameObject(resName, pos, Quaternion.identity, transform) as GameObject;
		return pickup;
	}

	//-------------------------------------------
	public GameObject SpawnOnScreenText(Vector3 pos)
	{
		// spawn the thing we need
		GameObject text = Onslaught.Instance.ResourceManager.InstantiateGameObject("OnScreenText", pos, Quaternion.identity, transform) as GameObject;

		// and parent it to us for easy maintenance
		if( text != null )
			text.transform.parent = transform;

		return text;
	}
}

//-------------------------------------------
//-------------------------------------------
public class Region
{
	public AssetBundle				mBundle;
	public string					mName;
	public string					mDisplayName;

	//-------------------------------------------
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		Region region = obj as Region;
		if (region == null)
			return false;

		// Equality is by scene name only, matching GetHashCode; a null mName would throw in
		// GetHashCode.
		return string.Compare(mName, region.mName) == 0;
	}

	//-------------------------------------------
	public override int GetHashCode()
	{
		return mName.GetHashCode();
	}
}
