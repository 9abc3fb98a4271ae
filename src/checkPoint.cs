/*
 * Marks a place in a level where, when the player enters its trigger, the game records a
 * checkpoint and, depending on its flags, starts a boss battle, the dragon mini game or an arena
 * camera setup. The first checkpoint to initialise scans the scene for components implementing
 * ICheckPointSupport and caches them in a static array shared by all checkpoints. TriggerSave and
 * TriggerRestore fan out to that array and also set up checkpoint-specific state. Destroying any
 * checkpoint clears the cache, so the next checkpoint to initialise rescans the scene.
 */
using UnityEngine;

/// <summary>
/// Shared by every checkPoint instance; null means the list has not been built yet, and saves and
/// restores then skip the per-script calls.
/// </summary>
internal static class CheckPointSupportHolder
{
	public static ICheckPointSupport[] mCheckPointAffectedScripts = null;
}

//-------------------------------------------
//-------------------------------------------
public class checkPoint : MonoBehaviour
{
	private checkPointManager			mCheckPointManager;
	private bool						mActive;

	public bool							mSavePoint;
	public bool							mBossBattle;
	public bool							mDragonMiniGame;
	public bool							mArena;

	public float						mCameraOrientation = 210.0f;

	public bool Active
	{
		get	{ return mActive;}

		// Setting true saves at once; setting false only clears the flag.
		set	
		{
			mActive = value; 
			if(mActive)
			{
				TriggerSave();
			}
		}
	}
	public bool IsSavePoint
	{
		get {return mSavePoint;}
	}

	public bool IsBossBattle
	{
		get {return mBossBattle;}
	}

	public bool IsArena
	{
		get {return mArena;}
	}

	public bool IsDragonMiniGame
	{
		get {return mDragonMiniGame;}
	}

	//-------------------------------------------
	void Awake()
	{
	}

	//-------------------------------------------
	void Start()
	{
		Initialize();
	}

	//-------------------------------------------
	void OnDestroy()
	{
		// Clearing here means saves and restores do nothing for the scripts until another
		// checkpoint's Initialize rebuilds the list.
		CheckPointSupportHolder.mCheckPointAffectedScripts = null;
	}

	//-------------------------------------------
	void Initialize()
	{
		mActive = false;

		// Needs an object tagged "Check Point Manager"; if that object has no checkPointManager,
		// this logs an error and returns before the shared list is built.
		mCheckPointManager = GameObject.FindGameObjectWithTag("Check Point Manager").GetComponent<checkPointManager>();
		if (mCheckPointManager == null)
		{
			Debug.LogError("Check Point Manager not found!");
			return;
		}

		// Built only once for all checkpoints; FindObjectsOfType returns only active objects, so
		// components on objects inactive at this moment are never saved or restored.
		if (CheckPointSupportHolder.mCheckPointAffectedScripts == null)
		{
			System.Collections.Generic.List<ICheckPointSupport> checkPointAffectedScripts = new System.Collections.Generic.List<ICheckPointSupport>();

			Object[] scripts = GameObject.FindObjectsOfType(typeof(GameObject));
			foreach (GameObject gameObject in scripts)
			{
				if (gameObject != null)
				{
					Component[] components = gameObject.GetComponents(typeof(Component));
					foreach (Component component in components)
					{
						if (component is ICheckPointSupport)
						{
							checkPointAffectedScripts.Add(component as ICheckPointSupport);
						}
					}
				}
			}

			CheckPointSupportHolder.mCheckPointAffectedScripts = checkPointAffectedScripts.ToArray();
		}
	}
	
	//-------------------------------------------
	void OnTriggerEnter(Collider other)
	{
		// test for time for a save.
		if (!mActive && other.CompareTag("Player"))
		{
			// Flags are independent, so a checkpoint with several set runs each matching trigger
			// in order: boss, dragon, then arena.
			if (mBossBattle)
			{
				TriggerBossBattle();
			}
			if (mDragonMiniGame && !mActive)
			{
				TriggerDragonMiniGame();
			}
			if (mArena)
			{
				TriggerArena();
			}
			// Marking active before saving stops later trigger entries from firing the special
			// setups or saving again.
			mActive = true;
			TriggerSave();
		}
	}

	//-------------------------------------------
	public void TriggerSave()
	{
		// The manager learns of the active checkpoint even when no scripts are cached.
		mCheckPointManager.ActiveCheckPoint = this;

		if (CheckPointSupportHolder.mCheckPointAffectedScripts == null)
		{
			return;
		}

		for (int i = 0; i < CheckPointSupportHolder.mCheckPointAffectedScripts.Length; ++i)
		{
			CheckPointSupportHolder.mCheckPointAffectedScripts[i].OnCheckPointSave();
		}
	}

	//-------------------------------------------
	public void TriggerRestore()
	{
		if (CheckPointSupportHolder.mCheckPointAffectedScripts == null)
		{
			return;
		}

		for (int i = 0; i < CheckPointSupportHolder.mCheckPointAffectedScripts.Length; ++i)
		{
			CheckPointSupportHolder.mCheckPointAffectedScripts[i].OnCheckPointRestore();
		}

		// The boss setup runs again after stats are restored, so respawning at a boss checkpoint
		// puts the camera and boss back into battle state.
		if (IsBossBattle)
		{
			TriggerBossBattle();
		}
	}

	//-------------------------------------------
	public void TriggerBossBattle()
	{
		// Switches the main camera into boss battle action mode following both the player and the
		// chapter's Boss, then activates the boss and moves it to the "BossStart" object.
		GameObject chapter = GameObject.FindWithTag("Chapter");
		if(chapter != null)
		{
			chapterBase cb = chapter.GetComponent<chapterBase>();
			if(cb != null)
			{
				CameraFollow mainCameraFollow = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
				mainCameraFollow.SetType(CameraFollow.eCameraType.kBossBattle);
				mainCameraFollow.SetMode(CameraFollow.eCameraMode.kAction, 1.1f);

				Transform bossCameraTransform	= cb.Boss.GetComponent<enemyController>().GetCameraAttachableTransform();
				Transform amiraCameraTransform	= cb.Player.GetComponent<amiraController>().GetCameraAttachableTransform();
				mainCameraFollow.SetFollowTarget(amiraCameraTransform, bossCameraTransform);

				// If "BossStart" is missing, the boss is still activated at its current position
				// and only an error is logged.
				cb.Boss.SetActive(true);
				GameObject startGO = GameObject.Find("BossStart");
				if(startGO != null)
				{
					cb.Boss.transform.position = startGO.transform.position;
				}
				else
				{
					Debug.LogError("Failed to find the Boss Start GameObject!");
				}
			}
		}
	}

	//-------------------------------------------
	public void TriggerDragonMiniGame()
	{
		// Swaps the standard chapter GUI for the dragon mini game GUI; the camera is left
		// unchanged.
		GameObject chapter = GameObject.FindWithTag("Chapter");
		if (chapter != null)
		{
			chapterBase cb = chapter.GetComponent<chapterBase>();
			if( cb != null)
			{
				// disable standard gui
				cb.DeactivateChapterGUI();

				// enable special dragon gui
				cb.ActivateDragonMiniGameGUI();
			}
		}
	}

	//-------------------------------------------
	public void TriggerArena()
	{
		GameObject chapter = GameObject.FindWithTag("Chapter");
		if(chapter != null)
		{
			chapterBase cb = chapter.GetComponent<chapterBase>();
			if(cb != null)
			{
				// grab the camera which points to the player
				// set ourselves to the player
				// set up the arena
				
				CameraFollow mainCameraFollow = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
				// Same camera mode as the boss battle but with the arena type, and only the player
				// is followed since the second target is null.
				mainCameraFollow.SetType(CameraFollow.eCameraType.kArena);
				mainCameraFollow.SetMode(CameraFollow.eCameraMode.kAction, 1.1f);

				Transform amiraCameraTransform	= cb.Player.GetComponent<amiraController>().GetCameraAttachableTransform();
				mainCameraFollow.SetFollowTarget(amiraCameraTransform, null);
			}
		}
	}
}
