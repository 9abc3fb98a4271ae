/*
 * Tracks progress for the game's GameCircle achievements and sends it to AGSAchievementsClient as
 * a percentage from 0 to 100. Gameplay code calls the Increment, Reset and Check methods as events
 * happen, while Update drives the time-based achievements about once per second through
 * CheckTimerAchievements. Every report goes through SetAchievementProgress, which also keeps
 * mAchievementProgress as the local copy that the "< 100" guards read, so a finished achievement
 * is not sent again. Initialize should run first: it hooks the update result handlers and sends
 * the single allowed achievements request, whose success handler overwrites local progress with
 * the values held by the service.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCircleAchievements
{
	/// <summary>
	/// Each value indexes both mAchievementIDs and mAchievementProgress, so this order must match
	/// the string table; kEnd is the count and also serves as the "no achievement" value in
	/// ChapterComplete.
	/// </summary>
	public enum eAchievementID
	{
		// Manual - completed when you end the tutorial
		kKey,
		
		// Level - completed when you reach a specific level
		kRiver,
		kChapter1,
		kRunner,
		kFirebreakMax,
		kChapter2,
		kChainSparkMax,
		kChapter3,
		kEchowakeMax,
		kRecruit,
		kLieutenant,
		kCaptain,
		kMajor,
		
		// Action achievements - these are completed during a specific action taken
		kOnslaught,
		kBullInChina,
		kRockCrusher,
		kBattleHardened,
		kSpecial,

		// Unique achievements
		kFloat,
		kLover,
		kDecapitate,
		kColonel,
		kGeneral,
		kPetriFreezeMax,
		kChapter4,
		kChapter5,
		kAmiraCare,
		
		kEnd
	}

	/// <summary>
	/// Chapters numbered from one, as HandleAllEnemiesKilledTrigger and ChapterComplete switch on them.
	/// </summary>
	public enum ChapterIndex
	{
		kChapter1 = 1,
		kChapter2,
		kChapter3,
		kChapter4,
		kChapter5
	}

	/// <summary>
	/// Service-side ids in eAchievementID order: entry i is what SetAchievementProgress sends for
	/// enum value i and what requestAchievementsSucceeded maps back to index i, so a new id must go
	/// in at the same position in both lists.
	/// </summary>
	string[] mAchievementIDs =
	{
		"TreasureChestKey",
		"RiverMoorage",
		"Chapter1",
		"Runner",
		"FirebreakMax",
		"Chapter2",
		"ChainSparkMax",
		"Chapter3",
		"EchoWakeMax",
		"Recruit",
		"Lieutenant",
		"Captain",
		"Major",
		"Onslaught",
		"BullInChinaShop",
		"RockCrusher",
		"BattleHardened",
		"SoSpecial",
		"FloatButterfly",
		"AnimalLover",
		"Decapitator",
		"Colonel",
		"General",
		"PetriFreezeMax",
		"Chapter4",
		"Chapter5",
		"AmiraCare",
	};

	// These constants represent thresholds,total counts, or times that control
	// when certain achievement events get fired off
	const float mAchievementUpdateFreq = 1.0f;
	/// <summary>
	/// Runner needs 300 seconds on mRunnerTimer, which ResetRunnerTimerOnHit sets back to zero.
	/// </summary>
	const float mRunnerTime = 300.0f;
	/// <summary>
	/// Compared against mPlayingTime rather than a separate count, so 18000 seconds means five
	/// hours of counted (non-idle) playing time.
	/// </summary>
	const float mBattleHardenedTime = 18000.0f;
	/// <summary>
	/// Each counted event adds 100/total percent: Onslaught needs 10 consecutive hits, Special 100
	/// hits at 1% each, stone soldiers 10 at 10% each, broken objects 100 at 1% each, decapitations
	/// 50 at 2% each.
	/// </summary>
	const int mOnslaughtTotal = 10;
	const int mSpecialTotal = 100;
	const int mStoneSoldierTotal = 10;
	const int mObjectsBrokenTotal = 100;
	const int mDecapitationsTotal = 50;
	/// <summary>
	/// Width, in percent, of the window after each multiple of ten in which timer progress is
	/// reported; see CheckTimerAchievements.
	/// </summary>
	const float mkPercentageThreshold = 1.0f;

	/// <summary>
	/// Last progress sent or received per eAchievementID; 100 means done and stops further counting
	/// and reporting.
	/// </summary>
	float[] mAchievementProgress;
	int mNumAchievements;
	/// <summary>
	/// Seconds gathered since the last timer check; CheckTimerAchievements uses it as the elapsed
	/// time before Update zeroes it.
	/// </summary>
	float mLastUpdateTime;
	float mRunnerTimer;
	float mBattleHardenedTimer;
	float mPauseStartTime;
	float mPauseEndTime;
	int mOnslaughtCount;
	int mSpecialCount;
	int mStoneSoldierCount;
	int mObjectsBrokenCount;
	int mLampHits;
	int mBotheredBeasts;
	int mDecapitations;
	int mHazardCount;
	bool mbShowAchievements;
	bool mbUseAchievements;
	/// <summary>
	/// Total counted seconds of play; idle periods are left out, and BattleHardened reads it
	/// directly.
	/// </summary>
	float mPlayingTime;
	float mPlayingTimeStart;
	/// <summary>
	/// True while the player's controller reports idle, which keeps the timer achievements from
	/// advancing.
	/// </summary>
	bool mPausedForIdle;
	List<AGSAchievement> mAchievementsList;
	string mRequestAchievementsStatus;
	string mRequestAchievementsMessage;
	/// <summary>
	/// Counts requests made by this instance; RequestAchievements allows only one.
	/// </summary>
	int mAchievementRequestCount;
	/// <summary>
	/// Attack ID of the current run of consecutive hits for Onslaught; it starts out as the mask
	/// value itself.
	/// </summary>
	uint mOnslaughtAttackID = 0xFEED0000;

	public GameCircleAchievements()
	{
		// Every achievement counts as unfinished until a successful request copies the service's
		// values in.
		mAchievementProgress = new float[(int)eAchievementID.kEnd];
		for(int i = 0 ; i < (int)eAchievementID.kEnd ; ++i )
		{
			mAchievementProgress[i] = 0.0f;
		}

	}

	public bool UseAchievements
	{
		get { return mbUseAchievements; }
	}

	public int StoneSoldierKills
	{
		get { return mStoneSoldierCount; }
		set { mStoneSoldierCount = value; }
	}

	public int VasesBroken
	{
		get { return mObjectsBrokenCount; }
		set { mObjectsBrokenCount = value; }
	}

	public int HazardHits
	{
		get { return mHazardCount; }
		set { mHazardCount = value; }
	}

	public float PlayingTime
	{
		get { return mPlayingTime; }
		set { mPlayingTime = value; }
	}

	/// <summary>
	/// Hooks the update result handlers, which switch mbUseAchievements off after a failed update
	/// and back on after a success, then sends the one-time request.
	/// </summary>
	public void Initialize()
	{
		// Subscribe to AGSGameCircleManager
		AGSAchievementsClient.UpdateAchievementFailedEvent += updateAchievementFailed;
		AGSAchievementsClient.UpdateAchievementSucceededEvent += updateAchievementSucceeded;

		RequestAchievements();
		
		mbUseAchievements = true;
	}
	
	public void SetAchievementProgress( eAchievementID id, float progress )
	{
		// The local copy is written first so the guards in this class see the new value at once;
		// the same percentage is then sent under the string at the matching index of
		// mAchievementIDs.
		mAchievementProgress[(int)id] = progress;
		AGSAchievementsClient.UpdateAchievementProgress( mAchievementIDs[(int)id], progress );
	}

	public void Update()
	{
		// mLastUpdateTime gathers the time since the last timer check, which runs once it reaches
		// mAchievementUpdateFreq.
		mLastUpdateTime += Time.deltaTime;
		if( mLastUpdateTime >= mAchievementUpdateFreq )
		{
			// Must run before the reset below, because it uses mLastUpdateTime as the elapsed
			// seconds to add to the playing time and Runner timer; the gathered time is used
			// whole, so 1.4 seconds gathered adds 1.4, not 1.
			CheckTimerAchievements();
			mLastUpdateTime = 0.0f;
		}
	}
	
	public void ShowAchievements()
	{
		mbShowAchievements = true;
		Onslaught.Instance.ActivateGameCircleMenu();
	}
	
	public void StopShowAchievements()
	{
		mbShowAchievements = false;
	}

	public void StartTimers()
	{
		// Zeroing the accumulator makes the next timer check come a full interval later.
		mLastUpdateTime = 0.0f;
	}
	
	public void PauseTimers()
	{
		mPauseStartTime = Time.time;
		mPauseEndTime = 0.0f;
	}

	public void UnPauseTimers()
	{
		mPauseEndTime = Time.time;
		mPauseStartTime = 0.0f;
	}

	public void ResetRunnerTimerOnHit()
	{
		mRunnerTimer = 0.0f;
	}

	public void LevelUpAchievements( int currentLevel )
	{
		// The ranks share the levels evenly in their order: with a level maximum of 20, Recruit at
		// level 3, Lieutenant 6, Captain 10, Major 13, Colonel 16 and General 20.
		eAchievementID[] ranks = { eAchievementID.kRecruit, eAchievementID.kLieutenant, eAchievementID.kCaptain,
			eAchievementID.kMajor, eAchievementID.kColonel, eAchievementID.kGeneral };
		// Thresholds use integer division; with a small maximum such as 5 the first threshold is 5
		// * 1 / 6 = 0, so Recruit is granted at any level.
		int levelMax = Onslaught.Instance.GameSettings.GetLevelMaxInfo().mLevelMax;
		for( int i = 0 ; i < ranks.Length ; ++i )
		{
			// Several ranks can be granted in one call when the level has passed more than one
			// threshold; ranks already at 100 are skipped so they are not resent.
			if( currentLevel >= ( levelMax * ( i + 1 ) ) / ranks.Length && mAchievementProgress[(int)ranks[i]] < 100.0f )
			{
				SetAchievementProgress( ranks[i], 100.0f );
			}
		}
	}

	public void MaxSpecialAttack( int chapterIndex, int completecount, int maximum )
	{
	}
	
	public void ChapterComplete( int chapterIndex, bool entire_chapter = false )
	{
		// kEnd marks no match: chapter numbers outside 1 to 5 fall through the switch and nothing
		// is reported.
		eAchievementID id = eAchievementID.kEnd;
		switch( (ChapterIndex)chapterIndex )
		{
		case ChapterIndex.kChapter1: id = eAchievementID.kChapter1; break;
		case ChapterIndex.kChapter2: id = eAchievementID.kChapter2; break;
		case ChapterIndex.kChapter3: id = eAchievementID.kChapter3; break;
		case ChapterIndex.kChapter4: id = eAchievementID.kChapter4; break;
		case ChapterIndex.kChapter5: id = eAchievementID.kChapter5; break;
		}

		if( id != eAchievementID.kEnd && mAchievementProgress[(int)id] < 100.0f )
		{
			SetAchievementProgress( id, 100.0f );
		}
	}

	public void ResetSpecialCount()
	{
		mSpecialCount = 0;
	}

	public void ResetStoneSoldierCount( int slot )
	{
		// Loads the saved kill count for the given save slot so RockCrusher progress carries on
		// from it, unless the options say to ignore saved data, in which case counting restarts at
		// zero.
		if( Onslaught.Instance.Options.IgnorePersistentData == false )
		{
			mStoneSoldierCount = Onslaught.Instance.PersistentData.GetStoneSoldierKills( slot );
		}
		else
		{
			mStoneSoldierCount = 0;
		}
	}

	public void ResetVasesBrokenCount( int slot )
	{
		// Same rule as the stone soldier count: the saved count for the slot, or zero when saved
		// data is ignored.
		if( Onslaught.Instance.Options.IgnorePersistentData == false )
		{
			mObjectsBrokenCount = Onslaught.Instance.PersistentData.GetVasesBroken( slot );
		}
		else
		{
			mObjectsBrokenCount = 0;
		}
	}

	public void ResetOnslaughtCount()
	{
		mOnslaughtCount = 0;
	}

	public void ResetBeastCount()
	{
		mBotheredBeasts = 0;
	}

	public void ResetHazardCount( int slot )
	{
		// Same rule again; a count loaded here can make CheckAmiraCareAchieved fail for hits made
		// earlier.
		if( Onslaught.Instance.Options.IgnorePersistentData == false )
		{
			mHazardCount = Onslaught.Instance.PersistentData.GetHazardHits( slot );
		}
		else
		{
			mHazardCount = 0;
		}
	}

	public void CheckOnslaughtAchieved( damageParams damage )
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kOnslaught] < 100.0f )
		{
			// Counts consecutive hits that carry the same attack ID.
			if( mOnslaughtAttackID == damage.mAttackID )
			{
				mOnslaughtCount++;
				// Progress is all or nothing: with a total of 10, hits 1 to 9 give 10% to 90%,
				// which the next steps turn into 0, so 0 is sent on each of those hits and 100
				// only on the tenth.
				float progress = ((float)mOnslaughtCount / (float)mOnslaughtTotal) * 100.0f;
				progress = Mathf.Clamp( progress, 0.0f, 100.0f );
				progress = progress == 100.0f ? 100.0f : 0.0f;
				mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kOnslaught] = progress;
				SetAchievementProgress( GameCircleAchievements.eAchievementID.kOnslaught, progress);
			}
			else
			{
				// A hit with a different ID whose bits include every bit of the mask starts a new
				// run at 1 under that ID; any other hit ends the run at 0 but keeps the old ID, so
				// a later hit with that ID counts from 1 again.
				if( ( damage.mAttackID & 0xFEED0000 ) == 0xFEED0000 )
				{
					mOnslaughtCount = 1;
					mOnslaughtAttackID = damage.mAttackID;
				}
				else
				{
					mOnslaughtCount = 0;
				}
			}
		}
	}

	public void CheckSpecialAchieved( damageParams damage )
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kSpecial] < 100.0f )
		{
			// Only hits flagged as special attacks count, consecutive or not; each adds 1% of the
			// 100 needed, and ResetSpecialCount starts the count from zero again.
			if( ( damage.mDamageFlags & damageParams.kDamageFlagSpecialAttack ) != 0 )
			{
				mSpecialCount++;
				float progress = ( (float)mSpecialCount / (float)mSpecialTotal ) * 100.0f;
				progress = Mathf.Clamp( progress, 0.0f, 100.0f );
				mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kSpecial] = progress;
				SetAchievementProgress( GameCircleAchievements.eAchievementID.kSpecial, progress);
			}
		}
	}
	
	public void CheckRockCrusherAchieved()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kRockCrusher] < 100.0f )
		{
			// Each kill adds 10%; the count may start from a value loaded by
			// ResetStoneSoldierCount, so after loading 4 the next kill reports 50%.
			mStoneSoldierCount++;
			float progress = ( (float)mStoneSoldierCount / (float)mStoneSoldierTotal) * 100.0f;
			progress = Mathf.Clamp( progress, 0.0f, 100.0f );
			mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kRockCrusher] = progress;
			SetAchievementProgress( GameCircleAchievements.eAchievementID.kRockCrusher, progress);
		}
	}

	public void CheckBullInChinaAchieved()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kBullInChina] < 100.0f )
		{
			// Each broken object adds 1% of the 100 needed; VasesBroken and ResetVasesBrokenCount
			// set the starting count.
			mObjectsBrokenCount++;
			float progress = ( (float)mObjectsBrokenCount / (float)mObjectsBrokenTotal ) * 100.0f;
			progress = Mathf.Clamp( progress, 0.0f, 100.0f );
			mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kBullInChina] = progress;
			SetAchievementProgress( GameCircleAchievements.eAchievementID.kBullInChina, progress);
		}
	}
	
	private void CheckTimerAchievements()
	{
		// Evaluated before the idle check, so the tick on which idling starts still counts, while
		// the tick that ends idling does not because the flag is still set here.
		mPlayingTime += mPausedForIdle ? 0.0f : mLastUpdateTime;

		// Check time achievements.
		var player = Onslaught.Instance.ActiveChapter.Player;
		// Without a player or an amiraController the idle pause is skipped and the timers run.
		if( player != null )
		{
			var controller = player.GetComponent<amiraController>();
			if( controller != null )
			{
				// Pause the timers while the player idles, unpause when moving again
				if( controller.IsIdle )
				{
					if( mPausedForIdle == false )
					{
						Debug.Log( "Pausing timers for idling player" );
						mPausedForIdle = true;
						PauseTimers();
					}
					return;
				}
				else
				{
					if( mPausedForIdle == true )
					{
						Debug.Log( "Unpausing timers for non-idling player" );
						mPausedForIdle = false;
						UnPauseTimers();
						return;
					}
				}
			}
		}

		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kRunner] < 100.0f )
		{
			mRunnerTimer += mLastUpdateTime;
			if( mRunnerTimer >= mRunnerTime )
			{
				SetAchievementProgress( GameCircleAchievements.eAchievementID.kRunner, 100.0f);
				mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kRunner] = 100.0f;
			}
			else
			{
				// Check to see if our timer crossed a percent checkpoint
				float timeThreshold = mRunnerTimer;
				float percentComplete = ( timeThreshold / mRunnerTime ) * 100.0f;
				// Progress is sent only in the first percent after each multiple of ten: 31
				// seconds is 10.33%, remainder 0.33, so it is sent; 35 seconds is 11.67%,
				// remainder 1.67, so not. One percent of 300 seconds is 3 seconds, so with checks
				// about a second apart each checkpoint is sent around three times, and 0 seconds
				// sends 0%.
				float progressRemainder = percentComplete - 10 * Mathf.Floor( percentComplete / 10 );
			
				if( progressRemainder < mkPercentageThreshold )
				{
					percentComplete = Mathf.Clamp( percentComplete, 0.0f, 100.0f );
					mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kRunner] = percentComplete;
					SetAchievementProgress( GameCircleAchievements.eAchievementID.kRunner, percentComplete);
				}
			}
		}

		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kBattleHardened] < 100.0f )
		{
			// Copies the playing time instead of accumulating, so setting PlayingTime directly
			// moves this achievement.
			mBattleHardenedTimer = mPlayingTime;
			if( mBattleHardenedTimer >= mBattleHardenedTime )
			{
				SetAchievementProgress(GameCircleAchievements.eAchievementID.kBattleHardened, 100.0f);
				mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kBattleHardened] = 100.0f;
			}
			else
			{
				// Check to see if our timer crossed a percent checkpoint
				float timeThreshold = mBattleHardenedTimer;
				float percentComplete = ( timeThreshold / mBattleHardenedTime ) * 100.0f;
				// Same checkpoint rule as Runner, but one percent here is 180 seconds, so each
				// checkpoint is sent on every check inside that window.
				float progressRemainder = percentComplete - 10 * Mathf.Floor( percentComplete / 10 );
				
				if( progressRemainder < mkPercentageThreshold )
				{
					percentComplete = Mathf.Clamp( percentComplete, 0.0f, 100.0f );
					mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kBattleHardened] = percentComplete;
					SetAchievementProgress(GameCircleAchievements.eAchievementID.kBattleHardened, percentComplete);
				}
			}
		}
	}

	public void CheckFloatButterflyAchieved()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kFloat] < 100.0f )
		{
			// Pass or fail in one call: no lamp hits sends 100, any hit sends 0, which leaves the
			// achievement open for a later check.
			float progress = ( mLampHits == 0 ) ? 100.0f : 0.0f;
			if( progress == 100.0f )
			{
				Debug.Log( "Float like a butterfly achieved!" );
			}
			else
			{
				Debug.Log( "Float like a butterfly failed!" );
			}
			mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kFloat] = progress;
			SetAchievementProgress(GameCircleAchievements.eAchievementID.kFloat, progress);

		}
	}

	public void IncrementHiveLampCount()
	{
		// Hits stop counting once the achievement is done.
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kFloat] < 100.0f )
		{
			mLampHits++;
		}
	}

	public void IncrementHazardCount()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kAmiraCare] < 100.0f )
		{
			mHazardCount++;
			Debug.Log( "Incremented Hazard Count to " + mHazardCount.ToString() );
		}
	}

	public void HandleAllEnemiesKilledTrigger()
	{
		int currentChapter = Onslaught.Instance.CurrentChapter;
		// CurrentChapter is treated as zero-based, so 2 maps to kChapter3; only that chapter runs
		// a check here.
		ChapterIndex enumChapter = (ChapterIndex)( currentChapter + 1 );

		switch( enumChapter )
		{
		case ChapterIndex.kChapter1:
			break;
		case ChapterIndex.kChapter2:
			break;
		case ChapterIndex.kChapter3:
			GameObject chapterObject = GameObject.FindWithTag("Chapter");
			if( chapterObject != null )
			{
				chapterBaseLoader chapter = chapterObject.GetComponent<chapterBaseLoader>();
				if( chapter != null )
				{
					// RegionName must hold a '_' and, after it, an 'n' before the region number:
					// "Ch3_Region2" splits to "Region2", then to "Regio" and "2", giving 2.
					string[] splitRegion = chapter.RegionName.Split(new char[1] {'_'});
					splitRegion = splitRegion[1].Split(new char[1] {'n'});
					int currentRegion = 0;
					try
					{
						// A parse failure is logged and leaves region 0, which triggers no check.
						currentRegion = int.Parse(splitRegion[1]);
					}
					catch (Exception)
					{
						Debug.Log("Unable to convert string to int:" + splitRegion[1]);
					}

					if( currentRegion == 2 )
					{
						Debug.Log( "Successfully received cinematic trigger for Chapter 3 Region 2! Checking Float Like A Butterfly Achievement!" );
						CheckFloatButterflyAchieved();
					}
				}
				else
				{
					Debug.LogError( "Couldn't find chapter Base Loader!" );
				}
			}
			else
			{
				Debug.LogError( "Couldn't find chapter Game Object!" );
			}
			break;
		}
	}

	public void CheckAnimalLoverAchieved()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kLover] < 100.0f )
		{
			// Same one-call rule as Float Like a Butterfly: no bothered beasts sends 100, any
			// sends 0; IncrementBeastCount and ResetBeastCount feed the count.
			float progress = ( mBotheredBeasts == 0 ) ? 100.0f : 0.0f;
			
			if( progress == 100.0f )
			{
				Debug.Log( "Animal Lover achieved!" );
			}
			else
			{
				Debug.Log( "Animal Lover failed! Bothered " + mBotheredBeasts.ToString() + " beast(s)" );
			}
			mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kLover] = progress;
			SetAchievementProgress(GameCircleAchievements.eAchievementID.kLover, progress);
		}
	}

	public void CheckAmiraCareAchieved()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kAmiraCare] < 100.0f )
		{
			float progress = ( mHazardCount == 0 ) ? 100.0f : 0.0f;
			if( progress == 100.0f )
			{
				Debug.Log( "AmiraCare achieved!" );
			}
			else
			{
				Debug.Log( "AmiraCare failed! " + mHazardCount.ToString() + " environmental hazard(s) hit!" );
			}
			mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kAmiraCare] = progress;
			SetAchievementProgress(GameCircleAchievements.eAchievementID.kAmiraCare, progress);
		}
	}

	public void IncrementBeastCount()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kLover] < 100.0f )
		{
			mBotheredBeasts++;
		}
	}

	public void CheckDecapitatorAchieved()
	{
		if( mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kDecapitate] < 100.0f )
		{
			mDecapitations++;
			// Each decapitation adds 2% of the 50 needed; dividing the int count by a float total
			// keeps the fraction, e.g. 7 gives 14%.
			float progress = ( mDecapitations / (float)mDecapitationsTotal ) * 100.0f;
			progress = Mathf.Clamp( progress, 0.0f, 100.0f );
			if( progress == 100.0f )
			{
				Debug.Log( "Decapitator achieved!" );
			}
			mAchievementProgress[(int)GameCircleAchievements.eAchievementID.kDecapitate] = progress;
			SetAchievementProgress(GameCircleAchievements.eAchievementID.kDecapitate, progress);
		}
	}

	public void CheckAchievementComplete( string name )
	{
		// Names match case-insensitively; "chaptercomplete" and "rivermoorage" are recognized
		// without triggering a check here, so only unknown names reach the error log.
		switch( name.ToLower() )
		{
		case "chaptercomplete":
			break;
		case "rivermoorage":
			break;
		case "floatbutterfly":
			CheckFloatButterflyAchieved();
			break;
		case "animallover":
			CheckAnimalLoverAchieved();
			break;
		case "amiracare":
			CheckAmiraCareAchieved();
			break;
		default:
			Debug.LogError( "Unsupported Achievement '" + name + "' passed into CheckAchievementComplete!");            
			break;
		}
	}

	#region "Amazon Achievement Functions"
	/// <summary>
	/// Requests all achievements. Service side processing occurs to determine the achievements that are
	/// available for the current player.
	/// </summary>
	public void RequestAchievements()
	{
		// The count allows one request per instance, and Initialize already makes it, so any later
		// call only logs a warning.
		if( mAchievementRequestCount < 1 )
		{
			mAchievementRequestCount++;
			// Handlers are attached before the request is sent; both the success and failure
			// handlers detach them again after running.
			SubscribeToAchievementRequestEvents();
			AGSAchievementsClient.RequestAchievements();
		}
		else
		{
			Debug.LogWarning( "Achievements Request was made. Only 1 request per session is allowed." );
		}
	}

	/// <summary>
	/// Subscribes to events related to the achievements requests event.
	/// </summary>
	private void SubscribeToAchievementRequestEvents()
	{
		// Subscribe to request achievements events
		AGSAchievementsClient.RequestAchievementsFailedEvent += requestAchievementsFailed;
		AGSAchievementsClient.RequestAchievementsSucceededEvent += requestAchievementsSucceeded;
	}

	/// <summary>
	/// Unsubscribes from events related to the achievements request event.
	/// </summary>
	private void UnsubscribeFromAchievementRequestEvents()
	{
		// Unsubscribe from request achievements events
		AGSAchievementsClient.RequestAchievementsFailedEvent -= requestAchievementsFailed;
		AGSAchievementsClient.RequestAchievementsSucceededEvent -= requestAchievementsSucceeded;
	}

	#endregion

	#region "Amazon Achievements Event Handlers"

	/// <summary>
	/// Event thrown when update achievement fails.
	/// </summary>
	private void updateAchievementFailed( string achievementId, string error )
	{
		Debug.LogWarning( "Failed updating achievement " + achievementId + " with error " + error );
		// A single failed update turns UseAchievements off until some update succeeds.
		mbUseAchievements = false;
	}
	 

	/// <summary>
	/// Event thrown when update achievement succeeds.
	/// </summary>
	private void updateAchievementSucceeded( string achievementId )
	{ 
		Debug.Log( "Successfully updated achievement " + achievementId );
		mbUseAchievements = true; 
	}
	 

	/// <summary>
	/// Event thrown when a request to get achievements fails.
	/// </summary>
	private void requestAchievementsFailed( string error )
	{ 
		mRequestAchievementsMessage = error;
		Debug.LogError("Request Achievements failed with error: " + mRequestAchievementsMessage);
		
		// Unsubscribe from achievement request events.
		UnsubscribeFromAchievementRequestEvents();
	}
	 

	/// <summary>
	/// Event thrown when a request to get achievements succeeds.
	/// </summary>
	private void requestAchievementsSucceeded( List<AGSAchievement> achievements )
	{
		// Each entry's progress replaces the local value, so achievements already finished on the
		// service are not reported again.
		mAchievementsList = achievements; 
		Debug.Log( "Request Achievements succeeded!" );

		// Update local progress of achievements with progress from the cloud for the currently signed in user
		Debug.Log( "|+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++|" );
		Debug.Log( "|+++++++++ Amazon GameCircle Achievements List for current profile follows   +++++++++|" );
		for(int i = 0 ; i < mAchievementsList.Count ; ++i )
		{
			if( mAchievementsList[i] != null )
			{
				Debug.Log( "|    Achievement #" + ( i + 1 ) + ": " + mAchievementsList[i].title + " progress: " + mAchievementsList[i].progress + "|" );
				bool bFoundAch = false;
				for( int idIndex = 0 ; idIndex < mAchievementIDs.Length ; idIndex++ )
				{
					// Ids are compared exactly, and the matching position in mAchievementIDs is
					// the eAchievementID index, so the progress lands on the right entry.
					if( mAchievementsList[i].id == mAchievementIDs[idIndex] )
					{
						mAchievementProgress[idIndex] = mAchievementsList[i].progress;
						bFoundAch = true;
						break;
					}
				}

				if( bFoundAch == false )
				{
					Debug.LogWarning( "|    No match found for achievement " + mAchievementsList[i].title + "|" );
				}
			}
		}

		Debug.Log( "|++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++|" );
		// Unsubscribe from achievement request events.
		UnsubscribeFromAchievementRequestEvents();
	} 

	/// <summary>
	/// Used if we need to play audio when a achievement is unlocked.
	/// </summary>
	void PlayAchievementAudio()
	{
		// Plays the unlock sound through the GUI audio object.
		Onslaught.Instance.GUIAudio.PlayOneShotRandPitchVol( "mus_achievementunlock" );
	}
	
	#endregion
}
