/*
 * Runs the dragon turret mini game: the player picks a cell of a screen grid with gamepad buttons,
 * or taps or clicks the ground, and the dragon fires at that spot while a flame meter drains and
 * refills. Awake reads tuning values from the game settings, OnEnable places and activates the
 * turret, and Start builds the grid, the raycast mask, the crosshair and the camera switch. Update
 * then handles input, refreshes both stat bars and counts chapter kills. Once enough kills are
 * made it waits a fixed delay and exits through the outro cinema. A nested control draws the
 * blinking overheat bar, and a separate event handler spawns the fireballs.
 */
using UnityEngine;

public class DragonMiniGameGUI : OnslaughtBaseGUI, ICheckPointSupport
{
	/// <summary>
	/// Seconds between completion and exit; it also sets the length of the alpha ramp in OnGUI.
	/// </summary>
	private const float mEndTime = 4.0f;
	
	public chapterBase mParent;
	public CinemaController mCinematic;
	
	protected DragonMiniGameGUI.DragonStatsCtrl mDragonStats;
	protected PlayerStatsCtrl mPlayerStats;
	
	private dragonTurretController mDragonTurret;
	private float mStartTime;
	private bool mButtonActive;
	private bool mInitialized;
	private bool mSuccess;
	private bool mFadeOutDone;
	
	private RaycastHit mLastHit;
	private Ray mRay;
	private Vector3 mHitPoint;
	private LayerMask mMask;
	
	private Camera mDragonCam;
			
	private int mColumns;
	private int mRows;
	private int mTotal;
	
	private float mDragonFlameLevel;
	private float mDragonFlameMaxLevel;
	private float mDragonOverheatLevel;
	private float mDragonBurst;
	private float mDragonFlameTimeInc;
	private float mDragonFlameActivateTime;
	private float mDragonFlameIncSpeed;
	
	private int mStartKillCount;
	private int mKillCountToProgress;
	
	private ShadowBishopHandController mHandController;
	
	private GameObject mCrosshair;
	private float mCrosshairTime = 1.5f;
	private float mCrosshairStartTime;
	private bool mShowCrosshair;
	private bool mExhausted;
	
	public bool mDebug;
	
	// Gamepad controls
	private float mCrosshairXOffset;
	private float mCrosshairZOffset;
	private Vector3 mCrosshairPos;
	private Vector3 mCrosshairTargetPos;
	private Vector3 mCrosshairHomePos;
	private float mCrosshairSpeed;
	private int mCurrColumn;
	private int mCurrRow;
	private int mStartColumn;
	private int mStartRow;
	
	private GUISkin mDragonMiniGameGUISkin;
	
	#region init
	
	protected override void Awake()
	{
		base.Awake();
		
		mClearBackground = false;
		
		int numberOfControls = 6;
		
		DragonMiniGameInfo mgInfo = Onslaught.Instance.GameSettings.GetDragonMiniGameInfo();
		
		if(mgInfo != null)
		{
			mColumns = mgInfo.mNumScreenCols;
			mRows = mgInfo.mNumScreenRows; 
			// The meter starts full; every derived value below depends on these settings, and they
			// all stay zero if no info is returned.
			mDragonFlameLevel = mDragonFlameMaxLevel = mgInfo.mDragonMaxLevel;
			mDragonOverheatLevel = mgInfo.mDragonOverheat;
			mDragonBurst = mgInfo.mDragonBurst;
			mDragonFlameTimeInc = mgInfo.mDragonFlameTimeInc;
			mKillCountToProgress = mgInfo.mEnemyKillsToProgress;
			mCrosshairSpeed = mgInfo.mCrosshairSpeed;
			
			mCrosshairXOffset = mCrosshairZOffset = mgInfo.mCrosshairOffset;
			mStartRow = mgInfo.mCrosshairRow;
			mStartColumn = mgInfo.mCrosshairCol;
			
			// Bad start cells are only logged, not corrected, so later row and column math still
			// uses the configured values.
			if(mStartRow < 0 || mStartRow > mRows-1)
			{
				Debug.LogError("Invalid Crosshair Start Row "+mStartRow.ToString()+" in your gamesettings.txt file!");
			}
			
			if(mStartColumn < 0 || mStartColumn > mColumns-1)
			{
				Debug.LogError("Invalid Crosshair Start Column "+mStartColumn.ToString()+" in your gamesettings.txt file!");
			}
			
			mDragonMiniGameGUISkin = Onslaught.Instance.ResourceManager.GetResource<GUISkin>("DragonMiniGameGUISkin");
			
			// Refill rate per second. For example, a max of 100 and a time increment of 5 give 20
			// per second, so an empty meter refills in 5 seconds.
			mDragonFlameIncSpeed = mDragonFlameMaxLevel / mDragonFlameTimeInc;
			
			mDragonStats = new DragonStatsCtrl("DragonStats", transform);
			mDragonStats.NormalTexture = mDragonMiniGameGUISkin.GetStyle("OverheatFrame").normal.background;
			mDragonStats.OverheatBarTexture = mDragonMiniGameGUISkin.GetStyle("OverheatBar").normal.background;
			mDragonStats.Measure(1f,1f,numberOfControls); 
		}
	}
	
	/// <summary>
	/// Called from checkpoint restore to put the game back in its opening state: full meter, a new
	/// kill baseline, a reset turret and a re-placed crosshair.
	/// </summary>
	public void Reset()
	{
		mDragonFlameLevel = mDragonFlameMaxLevel;
		mStartKillCount = Onslaught.Instance.GetChapterKillCount();
		mShowCrosshair = false;
		mButtonActive = false;
		mExhausted = false;
		mDragonTurret.Reset();
		
		SetupGamepad();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		mBackgroundMusic = null;
		
		// Each enable starts the selection at the configured start cell, using the same row-major
		// index as Start and UpdateCrosshairPos.
		mCurrColumn = mStartColumn;
		mCurrRow = mStartRow;
		mSelectedControlIndex = (mCurrRow*mColumns)+mCurrColumn;

		mSelectionTimer = mkMaxSelectionTime;
		mButtonActive = false;
		
		StartDragonTurret();
		Show();
		
		mShowCrosshair = false;

	}
	
	private void OnDisable()
	{
		Hide();
	}
	
	#endregion
	
	// Use this for initialization
	protected override void Start ()
	{	
		base.Start();
		
		mBackgroundMusic = null;
		
		mShowCrosshair = Onslaught.Instance.Options.UseGamepad ? true : false;
		
		// Row-major grid over a fixed 1366x768 layout. For example, 4 columns and 3 rows give
		// cells of 341.5 by 256, and cell index = row*columns+column, so row 1, column 2 is index
		// 6.
		mTotal = mColumns * mRows;
		mControlRects = new Rect[mTotal];
		
		mCurrColumn = mStartColumn;
		mCurrRow = mStartRow;
		
		mSelectedControlIndex = (mCurrRow*mColumns)+mCurrColumn;
		
		float cs = (float)mColumns;
		float rs = (float)mRows;
		
		float x = 0;
		float y = 0;
		float w = 1366;
		float h = 768;
		
		float cellW = w / cs;
		float cellH = h / rs;
		
		for(int row = 0; row < mRows; ++row)
		{
			for(int column = 0; column < mColumns; ++column)
			{
				mControlRects[(row*mColumns)+column] = new Rect( x, y, cellW, cellH);
				
				x += cellW;
				
			}
			
			x = 0;
			
			y += cellH;
			
		}
		
		// Starts with all bits set, clears the Enemy and Dragon Game bits, then inverts, so the
		// mask has only those two layers and raycasts hit nothing else.
		mMask = -1;
		mMask ^= 1 << LayerMask.NameToLayer("Enemy");
		mMask ^= 1 << LayerMask.NameToLayer("Dragon Game");
		mMask = ~mMask;
		
		// Kills made before the mini game opened are excluded from the progress count in Update.
		mStartKillCount = Onslaught.Instance.GetChapterKillCount();
		mButtonActive = false;
		// Set before SwitchCamera, which does nothing until this flag is true.
		mInitialized = true;
		mSuccess = false;
		
		mDragonCam = Camera.main;
		
		mPlayerStats = mParent.PlayerStats;

		mPlayerStats.Show();
		
		// find cinema gameobject
		
		GameObject region = GameObject.FindWithTag("Region");
		
		if(region == null)
		{
			Debug.LogError("Failed to locate the region object!");
		}
		else
		{
			
			Transform childCinematicsTransform = region.transform.FindChild("Cinematics");
			
			if(childCinematicsTransform == null)
			{
				Debug.LogError("Failed to find cinematics game object");
			}
			else
			{
				
				Transform childIntroCinemaTransform = childCinematicsTransform.FindChild("Cinema 2-2 - Dragon Outro");
				
				if(childIntroCinemaTransform == null)
				{
					Debug.LogError("Failed to find cinema object");
				}
				else
				{
					GameObject go = childIntroCinemaTransform.gameObject;
			
					if(go == null)
					{
						Debug.LogError("Failed to find cinema game object");
					}
					else
					{
						mCinematic = go.GetComponent<CinemaController>();
					}
				}
			}
			
			OnslaughtResourceManager rm = Onslaught.Instance.ResourceManager;
			// The crosshair is parented to this object and starts hidden; ActivateCrosshair shows
			// it.
			mCrosshair = rm.InstantiateGameObject("Crosshairs", Vector3.zero, Quaternion.identity, transform) as GameObject;
			if(mCrosshair != null)
			{
				mCrosshair.renderer.enabled = false;
			}
			else
			{
				Debug.LogError("Couldn't create crosshair game object!");
			}
		}
		
		SwitchCamera(true);
		SetupGamepad();
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		
		// Nothing runs until Start has finished its setup.
		if(!mInitialized)
			return;
		
		base.Update();
		
		// After completion, input and stats are skipped; once mEndTime seconds have passed,
		// ExitMiniGame runs once, guarded by mFadeOutDone.
		if(mSuccess)
		{
			float diff = (Time.time - mStartTime) - mEndTime;
			
			if(diff > 0)
			{
				if(!mFadeOutDone)
				{
					mFadeOutDone = true;
					ExitMiniGame();
				}
			}
			
			return;
		}
		
		// Cleared every frame and set again only by OnControlPressed, so the meter does not refill
		// on the frame a shot is fired.
		mButtonActive = false;
		
		// Offsets of ±1 move the column and ±2 move the row; see StepGUISelection.
		if(IsButtonPressed(eButtons.kRight))
		{
			StepGUISelection(-1);
		}
		else if(IsButtonPressed(eButtons.kLeft))
		{
			StepGUISelection(1);
		}
		
		if(IsButtonPressed(eButtons.kUp))
		{
			StepGUISelection(-2);
		}
		else if(IsButtonPressed(eButtons.kDown))
		{
			StepGUISelection(2);
		}
		
		if(IsButtonPressed(eButtons.kSelect))
		{
			OnControlPressed(mSelectedControlIndex);
		}
		
		UpdateStats();
		
		// Progress counts only kills since mStartKillCount. For example, a baseline of 10 and a
		// target of 5 complete the game when the chapter count reaches 15.
		int killCount = Onslaught.Instance.GetChapterKillCount();
		killCount -= mStartKillCount;
		
		if(killCount >= mKillCountToProgress)
		{
			// Enemy AI on spawned enemies is switched off and back on around marking completion.
			ChangeEnemyAI(false);
			
			MiniGameCompleted();
			
			ChangeEnemyAI(true);
		}
		
		UpdateCrosshair();
	}
	
	#region public functions
	
	private void Show()
	{
		if(mDragonStats != null)
		{
			mDragonStats.Show();
		}
		
		if(mPlayerStats != null)
		{
			mPlayerStats.Show();
		}
	}
	
	private void Hide()
	{
		if(mDragonStats != null)
		{
			mDragonStats.Hide(true);
		}
		
		if(mPlayerStats != null)
		{
			mPlayerStats.Hide(true);
		}
	}
	
	#endregion
	#region private functions
	
	/// <summary>
	/// Moves one cell at a time and clamps to the grid edges; the crosshair target is recomputed
	/// only when the cell actually changes.
	/// </summary>
	private void StepGUISelection(int offset)
	{
		int currRow = mCurrRow;
		int currColumn = mCurrColumn;
		
		if(offset == 1 || offset == -1)
		{
			currColumn += offset;
			currColumn = currColumn < 0 ? 0 : currColumn;
			currColumn = currColumn > mColumns-1 ? mColumns-1 : currColumn;
		}
		else
		{
			// Only the sign of a row offset matters here, so -2 means up one row and 2 means down
			// one row.
			currRow = offset < 0 ? currRow-1 : currRow+1;
			currRow = currRow < 0 ? 0 : currRow;
			currRow = currRow > mRows-1 ? mRows-1 : currRow;
		}
		
		if(mCurrColumn != currColumn || mCurrRow != currRow)
		{
			mCurrColumn = currColumn;
			mCurrRow = currRow;
			
			UpdateCrosshairPos();
		}
	}
	
	protected override void OnControlPressed(int ctrlId)
	{
		// Inverse of the row-major index. With 4 columns, index 6 gives row 6/4 = 1 and column 6 -
		// 4 = 2.
		int currRow = ctrlId / mColumns;
		int currColumn = ctrlId - (currRow*mColumns);

		
		TriggerDragonAttack(currRow,currColumn);
		
    	mButtonActive = true;
	}
	
	
	protected override void OnGUI()
	{
		// Alpha is the seconds since mStartTime divided by mEndTime; for example, 2 seconds gives
		// 0.5. It is applied to GUI.color before the base class draws.
		float diff = (Time.time - mStartTime) / mEndTime;
		
		Color harmonyColor = new Color(GUI.color.r, GUI.color.g, GUI.color.b, diff);
		
		GUI.color = harmonyColor;
		
		base.OnGUI();

	}
	
	protected void MiniGameCompleted()
	{
		// Starts the exit countdown that Update checks against mEndTime.
		mSuccess = true;
		mFadeOutDone = false;
		mStartTime = Time.time;
	}
	
	/// <summary>
	/// Hides the turret, gives control back to the main camera and plays the outro only when
	/// playCinema is true and the cinema was found. A missing cinema is logged either way, and the
	/// parent always deactivates this GUI.
	/// </summary>
	public void ExitMiniGame(bool playCinema = true)
	{
		GameObject go = Onslaught.Instance.ActiveChapter.DragonTurret;
		
		if(go != null)
		{
			go.SetActive(false);
		}
		
		SwitchCamera(false);

		if(mCinematic && playCinema)
		{
			mCinematic.PlayCinema();
		}
		else if(mCinematic == null)
		{
			Debug.LogWarning("WARNING: Dragon Mini Game Outro Cinema not found!");
		}
		
		mParent.DeactivateDragonMiniGameGUI();
	}
	
	private void UpdateStats()
	{
		// Exhausted means the meter has dropped below the overheat threshold.
		mExhausted = mDragonFlameLevel < mDragonOverheatLevel ? true : false;

		
		// The bar shows the used share of the meter between full and the overheat threshold, and
		// is pinned full when exhausted. For example, max 100, overheat 20 and level 60 give
		// (100-60)/(100-20) = 0.5.
		float value = mExhausted ? 1.0f : (mDragonFlameMaxLevel-mDragonFlameLevel) / (mDragonFlameMaxLevel-mDragonOverheatLevel);
		
		if(!mButtonActive)
		{
			if(mDragonFlameLevel < mDragonFlameMaxLevel)
			{
				// Refill is measured from the last shot or the last refill step and applied only
				// after more than about one 60 Hz frame has passed. It is then clamped to the
				// maximum.
				float diff = (Time.time - mDragonFlameActivateTime);
				if(diff > 0.0166666675f)
				{	
					mDragonFlameLevel += diff * mDragonFlameIncSpeed;
					mDragonFlameActivateTime = Time.time;
					mDragonFlameLevel = Mathf.Clamp(mDragonFlameLevel,0,mDragonFlameMaxLevel);
				}
			}
		}
		
		// State 0 means steady, so blinking starts only on the first exhausted frame and stops
		// only on the first recovered frame.
		if(mExhausted && mDragonStats.CurrentState == 0)
		{
			mDragonStats.StartBlinking();
		}
		else if(!mExhausted && mDragonStats.CurrentState != 0)
		{
			mDragonStats.StopBlinking();
		}
		
		mDragonStats.SetValues(value);
		mDragonStats.Update();
		
		//code to update player stats
		
		float currentExperience = 0;
		float currentHealth = 1.0f;
		
		if(mParent.Player != null)
		{
			characterStats stats = mParent.Player.GetComponent<characterStats>();
			
			if(stats)
			{
				//get player's current experience		
				currentExperience = (float)(stats.Experience - stats.MinExperience) / (float)(stats.MaxExperience - stats.MinExperience);
				
				//get player's current health
				currentHealth = (float)stats.Health / (float)stats.MaxHealth;
				
				amiraController p = mParent.Player.GetComponent<amiraController>();
				
				LevelMaxInfo levInfo = Onslaught.Instance.GameSettings.GetLevelMaxInfo();
				
				// get cap level
				int LevelMax = levInfo.mLevelMax;
				
				// get experience value for next level
				float levelMaxValue = Onslaught.Instance.GetLevelUpValueForNextLevel(LevelMax);

				// get palyer's level
				int level = p.Level;
				
				// check if level max reached || experience currently obtained is more than the needed experience fro nextlevel			
				if((level == LevelMax) || (stats.Experience >= levelMaxValue))
				{
					//set string of level to add "MAX"
					mPlayerStats.SetValues(currentHealth,currentExperience,"MAX");
				}
				else
				{
					//just set string of the level
					mPlayerStats.SetValues(currentHealth,currentExperience,level.ToString());
				}
				
				
			}
		}
		
		mPlayerStats.Update();
	}
	
	//sets crosshair target position
	private void UpdateCrosshairPos()
	{
		// The crosshair target is the home position offset by whole cells from the start cell:
		// columns along x, rows along z. For example, with an offset of 2, moving one row down and
		// one column left gives z +2 and x -2.
		int r = mCurrRow - mStartRow;
		int c = mCurrColumn - mStartColumn;
		
		float deltaZ = r * mCrosshairZOffset;
		float deltaX = c * mCrosshairXOffset;
		
		mCrosshairTargetPos.x = mCrosshairHomePos.x + deltaX;
		mCrosshairTargetPos.z = mCrosshairHomePos.z + deltaZ;
		
		// Keeps the selected index in step with the cell, so Select fires at the cell the
		// crosshair is heading to.
		mSelectedControlIndex = (mCurrRow*mColumns)+mCurrColumn;
	}
	
	
	private void UpdateCrosshair()
	{
		
		if(mShowCrosshair)
		{
			if(Onslaught.Instance.Options.UseGamepad)
			{
				// Steps each axis by mCrosshairSpeed per frame and snaps when it is within one
				// step. For example, from 4 toward 5 at speed 2 it overshoots to 6, then snaps to
				// 5.
				if(mCrosshairPos.x != mCrosshairTargetPos.x)
				{
					mCrosshairPos.x = mCrosshairPos.x < mCrosshairTargetPos.x ? mCrosshairPos.x + mCrosshairSpeed : mCrosshairPos.x - mCrosshairSpeed;
					mCrosshairPos.x = Mathf.Abs(mCrosshairPos.x - mCrosshairTargetPos.x) < mCrosshairSpeed ? mCrosshairTargetPos.x : mCrosshairPos.x;
				}
				
				if(mCrosshairPos.z != mCrosshairTargetPos.z)
				{
					mCrosshairPos.z = mCrosshairPos.z < mCrosshairTargetPos.z ? mCrosshairPos.z + mCrosshairSpeed : mCrosshairPos.z - mCrosshairSpeed;
					mCrosshairPos.z = Mathf.Abs(mCrosshairPos.z - mCrosshairTargetPos.z) < mCrosshairSpeed ? mCrosshairTargetPos.z : mCrosshairPos.z;
				}
			
				mCrosshair.transform.position = mCrosshairPos;
			}
			else
			{
		
				// For pointer input, the crosshair fades from alpha 1 to 0 over mCrosshairTime; at
				// 0.75 of 1.5 seconds the alpha is 0.5. After that, alpha is restored to 1 and the
				// crosshair is hidden, ready for the next shot.
				if(Time.time - mCrosshairStartTime > mCrosshairTime)
				{				
					if(mCrosshair.renderer.material.HasProperty("_Color"))
					{
						Color col = mCrosshair.renderer.material.GetColor("_Color");
						col.a = 1.0f;
						mCrosshair.renderer.material.SetColor("_Color",col);
					}
					
					mCrosshair.renderer.enabled = false;
					mShowCrosshair = false;
				}
				else if(mCrosshair.renderer.material.HasProperty("_Color"))
				{
					float t = ((Time.time - mCrosshairStartTime) / mCrosshairTime);
					t = 1.0f - t;
					
					t = Mathf.Clamp01(t);
					
					Color col = mCrosshair.renderer.material.GetColor("_Color");
					col.a = t;
					mCrosshair.renderer.material.SetColor("_Color",col);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Shows the crosshair fully opaque at mHitPoint and restarts the fade timer used by
	/// UpdateCrosshair.
	/// </summary>
	private void ActivateCrosshair()
	{
		mCrosshair.transform.position = mHitPoint;
		mCrosshairStartTime = Time.time;
		mCrosshair.renderer.enabled = true;
		
		Color col = mCrosshair.renderer.material.GetColor("_Color");
		col.a = 1.0f;
		mCrosshair.renderer.material.SetColor("_Color",col);
		
		mShowCrosshair = true;
	}
	
	/// <summary>
	/// Looks up the turret only while mDragonTurret is unset, so perch placement and Activate run
	/// on the first enable only. Later enables just re-register the Dragon object with the chapter
	/// and set the hand to idle.
	/// </summary>
	private void StartDragonTurret()
	{
		GameObject region = GameObject.FindWithTag("Region");
		
		if(region == null)
		{
			Debug.LogError("Failed to locate the region object!");
			return;
		}
		
		GameObject pos = GameObject.Find("DragonTurretPerch");
		
		if(pos == null)
		{
			Debug.LogError("FAILED to get dragon turret perch position from region!");
		}
		else
		{	
			GameObject go = region.transform.FindChild("Dragon").gameObject;
			if(go != null)
			{
				Onslaught.Instance.ActiveChapter.DragonTurret = go;
				
				if(mDragonTurret == null)
				{
					mDragonTurret = go.GetComponent<dragonTurretController>();
					if(mDragonTurret == null)
					{
						Debug.Log("FAILED to get dragon turret!");
					}
					else
					{	
						mDragonTurret.Position = pos.transform.position;
						
						mDragonTurret.Rotation = pos.transform.rotation;
						
						mDragonTurret.Activate();
					}
				}
			}
			else
			{
				Debug.LogError("FAILED to find Dragon GameObject in Region!");
			}
		}

		Transform t = region.transform.FindChild("ShadowBishopHand(Clone)");
		
		if(t == null)
		{
			Debug.LogError("Failed to locate the shadow bishop hand object!");
		}
		else
		{
			mHandController = t.GetComponent<ShadowBishopHandController>();
			if(mHandController != null)
			{
				mHandController.PlayIdle();
			}
			else
			{
				Debug.LogError("Failed to locate the shadow bishop hand controller!");
			}
		}
	}
	
	/// <summary>
	/// Swaps between the main camera and the region's DragonMiniGameCamera. Each failed lookup logs
	/// and returns, leaving the cameras unchanged.
	/// </summary>
	private void SwitchCamera(bool on = true)
	{
		if(!mInitialized)
		{
			return;
		}
		
		GameObject rgo = GameObject.FindWithTag("Region");
		
		if(rgo == null)
		{
			Debug.LogError("Failed to locate the region object!");
			return;
		}
		
		GameObject camera = rgo.transform.FindChild("DragonMiniGameCamera").gameObject;
		
		if(camera == null)
		{
			Debug.LogError("Failed to locate the Dragon Mini Game camera object!");
			return;
		}
		
		CameraViewer viewer = camera.GetComponent<CameraViewer>();
		
		if(viewer == null)
		{
			Debug.LogError("Failed to locate the camera viewer!");
			return;
		}
		
		mDragonCam = camera.GetComponent<Camera>();
		
		if(mDragonCam == null)
		{
			Debug.LogError("Failed to set the dragon cam!");
			return;
		}
		
		if(on)
		{
			Onslaught.Instance.DeactivateMainCamera();
			
			mDragonCam.enabled = true;
		}
		else
		{
			mDragonCam.enabled = false;
			
			Onslaught.Instance.ActivateMainCamera();
		}
	}
	
	private void TriggerDragonAttack(int row, int column)
	{
		// A shot needs at least one burst of flame; the burst is taken only if the turret accepts
		// the attack, and the refill timer restarts from that shot.
		if(mDragonFlameLevel >= mDragonBurst)
		{
			if(Onslaught.Instance.Options.UseGamepad)
			{
				mHitPoint = mCrosshairTargetPos;
				
				if(mDragonTurret.RequestAttack(mHitPoint, mExhausted))
				{
					mDragonFlameLevel -= mDragonBurst;
					mDragonFlameLevel = Mathf.Clamp(mDragonFlameLevel,0,mDragonFlameMaxLevel);
					mDragonFlameActivateTime = Time.time;
				}
		
				// On gamepad, the selection jumps back to the start cell after every attempt,
				// whether or not the turret accepted it.
				mCurrColumn = mStartColumn;
				mCurrRow = mStartRow;
				UpdateCrosshairPos();
				
			}
			else
			{
				// Uses the first touch if there is one, otherwise the mouse. The ray hits only the
				// layers in mMask.
				mRay = Input.touchCount > 0 ? Camera.main.ScreenPointToRay(Input.touches[0].position) : Camera.main.ScreenPointToRay(Input.mousePosition);
	
				if(Physics.Raycast(mRay, out mLastHit, float.PositiveInfinity, mMask))
				{
					mHitPoint = mLastHit.point;
					// Flattened onto the y = 0 plane, matching the gamepad target height.
					mHitPoint.y = 0;
				
					if(mDragonTurret.RequestAttack(mHitPoint, mExhausted))
					{
						mDragonFlameLevel -= mDragonBurst;
						mDragonFlameLevel = Mathf.Clamp(mDragonFlameLevel,0,mDragonFlameMaxLevel);
						mDragonFlameActivateTime = Time.time;
					}
									
				
					// The crosshair marks the hit point even when the turret rejects the attack.
					ActivateCrosshair();
				
				
				}
				else
				{
					if(mDebug)
					{
						Debug.Log("Raycast collision failed!");
					}
				}
			}
			
		}
		else
		{
			if(mDebug)
			{
				Debug.Log("Dragon had no energy left to trigger fireball!");
			}
		}
	}
	
	/// <summary>
	/// On gamepad, the crosshair home and target are the player's position on the y = 0 plane, and
	/// the crosshair is shown there. Without a player, this is only logged.
	/// </summary>
	private void SetupGamepad()
	{
		if(Onslaught.Instance.Options.UseGamepad)
		{
			if(mParent.Player != null)
			{
				mCrosshairTargetPos = mParent.Player.transform.position;
				mCrosshairTargetPos.y = 0;
				
				mHitPoint = mCrosshairPos;
				
				mCrosshairHomePos = mCrosshairPos = mCrosshairTargetPos;
				
				ActivateCrosshair();
			}
			else
			{
				Debug.LogError("Unable to find a Player!");
			}
		}
	}
	
	#endregion * private functions
	
	public void TriggerHandHitReaction()
	{
		if(mHandController != null)
		{
			mHandController.PlayHitReaction(false);	
		}
	}
	
	private void ChangeEnemyAI(bool enable)
	{
		GameObject go = GameObject.FindWithTag("Enemy Spawn Manager");

		if(go != null)
		{
			enemySpawnManager spawnManager = go.GetComponent<enemySpawnManager>();
			
			if(spawnManager != null)
			{
				spawnManager.ChangeSpawnedEnemiesAI(enable);
			}
		}
	}
	/// <summary>
	/// Restores only after Start has run, since Reset relies on the turret found in OnEnable.
	/// </summary>
	public void OnCheckPointRestore()
	{
		if( this != null && mInitialized == true )
			Reset();
	}
	
	public void OnCheckPointSave()
	{
		
	}
	#region *DragonStatsCtrl

	/// <summary>
	/// Overheat meter: a frame texture from the base control plus a separate bar texture, whose
	/// width follows the value given to SetValues and which blinks while mCurrentState is non-zero.
	/// </summary>
	public class DragonStatsCtrl : UIControl
	{
		private float mOverheat;

		private Rect mOverheatRect;
		private RectOffset mBorder;

		public Texture2D OverheatBarTexture
		{
			// Reuses a child object with this name if one exists; otherwise it creates one at zero
			// scale and local z 1. A GUITexture is added only once per control.
			set
			{
				string objectName = ControlGo.name + "DragonOverheatBarTexture";
				GameObject go = GameObject.Find(objectName);
				if(go == null)
				{ 
					go = new GameObject(objectName);
				 	go.transform.parent = ControlGo.transform;
					go.transform.localPosition = new Vector3(0.0f,0.0f,1.0f); 
					go.transform.localScale = Vector3.zero;
				}
				
				if(mOverheatBarGuiTexture == null)
				{
					mOverheatBarGuiTexture = go.AddComponent<GUITexture>();
				}
				
				mOverheatBarGuiTexture.texture = value;
			}
		}

		/// <summary>
		/// 0 means steady, 1 means fading out and 2 means fading in; OnUpdate alternates between 1
		/// and 2.
		/// </summary>
		private int mCurrentState;
		private float mAlpha = 1.0f;
		/// <summary>
		/// Alpha change per second, so one fade takes 0.2 seconds.
		/// </summary>
		private float mSpeed = 5.0f;
		
		private GUITexture mOverheatBarGuiTexture;
		
		public int CurrentState
		{
			get { return mCurrentState; }
			set { mCurrentState = value; }
		}
		
		public DragonStatsCtrl(string name, Transform parent) 
				:	base(name,parent)
		{
			mCurrentState = 0;
			mAlpha = 1.0f;
			mSpeed = 5.0f;
		}
		
		protected override void OnShow()
		{
			base.OnShow();
			
			if(mOverheatBarGuiTexture != null)
			{
				mOverheatBarGuiTexture.enabled = true;	
			}
		}
		
		protected override void OnHide()
		{
			base.OnHide();
			
			if(mOverheatBarGuiTexture != null)
			{
				mOverheatBarGuiTexture.enabled = false;
			}
		}
		
		protected override void OnMeasure()
		{
			base.OnMeasure();
			
			Vector2 scale = LayoutManager.ScaleFactor;
			
			// Pixel insets of the bar inside the frame at the base layout size; the bar height is
			// bottom minus top, or 15, scaled by the layout factor.
			mBorder = new RectOffset(66,437,17,32);

			float h = mBorder.bottom - mBorder.top;

			mOverheatRect = new Rect((mBorder.left * scale.x) + rect.x, (mBorder.top * scale.y) + rect.y, 0, h * scale.y);
		}
		
		public void SetValues(float level)
		{
			mOverheat = level;
		}
		
		public void StartBlinking()
		{
			mCurrentState = 1;
		}
		
		/// <summary>
		/// Leaves the bar fully opaque, so a blink does not stop part-way faded.
		/// </summary>
		public void StopBlinking()
		{
			mCurrentState = 0;
			mAlpha = 1.0f;
			Color c = mOverheatBarGuiTexture.color;
			c.a = mAlpha;
			mOverheatBarGuiTexture.color = c;
		}

		protected override void OnUpdate(Rect drawRect, float drawAlpha)
		{
			if(!isVisible)
				return;
			
			Vector2 scale = LayoutManager.ScaleFactor;
			mNormalGuiTexture.pixelInset = rect;

			float w = mBorder.right - mBorder.left;
			
			// The bar width is the inner width (437-66 = 371) times the level, clamped to that
			// width and scaled. A level of 0.5 gives 185.5 times scale.x.
			mOverheatRect.width = Mathf.Clamp(w * mOverheat,0,w) * scale.x;
			mOverheatBarGuiTexture.pixelInset = mOverheatRect;
			
			if(mCurrentState > 0)
			{
				if(mCurrentState == 1)
				{
					mAlpha -= Time.deltaTime * mSpeed;
					mAlpha = Mathf.Clamp01(mAlpha);
					
					Color c = mOverheatBarGuiTexture.color;
					c.a = mAlpha;

					mOverheatBarGuiTexture.color = c;
					
					if(mAlpha == 0)
					{
						mCurrentState = 2;
					}
				}
				
				if(mCurrentState == 2)
				{
					mAlpha += Time.deltaTime * mSpeed;
					mAlpha = Mathf.Clamp01(mAlpha);
					
					Color c = mOverheatBarGuiTexture.color;
					c.a = mAlpha;

					mOverheatBarGuiTexture.color = c;				
					
					if(mAlpha == 1.0f)
					{
						mCurrentState = 1;
					}
				}
			}
		}
	}
	#endregion
	
}

#region * FireBalltrigger

/// <summary>
/// Reacts to a spawn event on the turret's child: it aims a fireball from the turret's attach point
/// toward its target, creates it under the region, hands it to the turret and plays the fireball
/// sound.
/// </summary>
public class DragonTurretEventHandler : BaseEventHandler
{
	public static class SoundEffectBags
	{
		public static string DragonFireballSound = "sfx_DragonFireBall";
	}

	private dragonTurretController mTurretController;
	
	
	protected OnslaughtResourceManager mResourceManager;
	protected GameObject mRegionGo;
	
	protected override void Start()
	{	
		base.Start();
		
		// The controller is taken from the parent object, so this handler must sit on a child of
		// the turret.
		mTurretController = transform.parent.GetComponent<dragonTurretController>();
		
		if(mTurretController == null)
		{
			Debug.LogError(string.Format("GameObject '{0}' does not contain a dragonTurretController component", transform.parent.gameObject.name));
		}
		
		mResourceManager = Onslaught.Instance.ResourceManager;
		
		if(mResourceManager == null)
		{
			Debug.LogError("Resource Manager not found! Dragon fireballs will not trigger!");
		}
		
		mRegionGo = GameObject.FindWithTag("Region");
		
		if(mRegionGo == null)
		{
			Debug.LogError("Region Game Object not found! Dragon fireballs will not trigger!");
		}
	}	
		
	protected override void OnSpawnObjectEvent(string objectName)
	{
		if(mResourceManager != null)
		{
			// A unit direction from the attach point to the target; it sets both the spawn
			// rotation and the direction given to SpawnFireBall.
			Vector3 targetPos = ( mTurretController.TargetPosition - mTurretController.FireballAttachPoint.transform.position).normalized;
			
			Quaternion rotation = Quaternion.LookRotation(targetPos);
			
			mTurretController.Fireball = mResourceManager.InstantiateGameObject(objectName, mTurretController.FireballAttachPoint.transform.position,rotation,mRegionGo.transform) as GameObject;
			
			if(mTurretController.Fireball == null)
			{
				Debug.LogError("Fireball failed to instantiate!");
			}
			else
			{
				mTurretController.SpawnFireBall(objectName,targetPos);
				
				// The sound comes from the first AudioManager under the turret's parent; a missing
				// one is only a warning.
				AudioManager am = transform.parent.GetComponentInChildren<AudioManager>();
							
				if(am != null)
				{
					am.PlayOneShot(DragonTurretEventHandler.SoundEffectBags.DragonFireballSound);
				}
				else
				{
					Debug.LogWarning("AudioManager not found!");
				}	
			}
		}
		else
		{
			Debug.LogWarning("Couldn't trigger fireball  - No resource manager!");
		}
	}
}
#endregion
