/*
 * Plays named pop-up notifications one after another. Each pop-up groups animated GUI textures,
 * and its longest animation sets its playback time. Each request becomes a coroutine that waits
 * its turn in a shared queue delay, lowers the music to 0.4 while playing, then restores it and
 * gives its time back. Named pop-ups are looked up by the hash of their name, and special-ability
 * pop-ups through a table filled in Initialize by special and level. Reset stops every coroutine
 * and cleans up what they would have restored.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PopUpManager : MonoBehaviour
{
    [Serializable]
  public class PopUp
  {
    [Serializable]
    public class AnimatedGui
    {
      public delegate void OnAnimationEndCallback();

      private OnAnimationEndCallback mOnAnimationEnd = null;
      public GuiTexture mTexture;
      public GuiAnimation mAnimation;
      public string mAnimationId;

      /// <summary>
      /// Feeds PopUp.PlaybackTime, which the queue uses to space pop-ups apart.
      /// </summary>
      public float PlaybackTime { get { return mAnimation != null ? mAnimation.Length(mAnimationId) : 0.0f; } }
      public OnAnimationEndCallback OnAnimationEndListener { set { mOnAnimationEnd = value; } }

      /// <summary>
      /// Missing setup is only logged. The texture is hidden here so that it shows only while
      /// playing.
      /// </summary>
      public void Initialize()
      {
        if (mTexture == null)
        {
          Debug.LogError("GuiTexture component is required in AnimatedGui!");
        }

        if (mAnimation == null)
        {
          Debug.LogError("GuiAnimation component is required in AnimatedGui!");
        }

        if (mAnimationId == string.Empty)
        {
          Debug.LogError("Animation ID is required in AnimatedGui!");
        }

        if (!mAnimation.Exists(mAnimationId))
        {
          Debug.LogError("Animation ID " + mAnimationId + "does not exist!");
        }

        mTexture.enabled = false;
      }

      public void Play()
      {
        mTexture.enabled = true;
        // The end callback hides the texture again once the animation finishes.
        mAnimation.OnEndListener = OnAnimationEnd;
        mAnimation.Play(mAnimationId);
      }

      public void Stop()
      {
        mAnimation.Stop(mAnimationId);
      }

      private void OnAnimationEnd(string animationId)
      {
        mTexture.enabled = false;
      }
    }

    public string Name;
    public List<AnimatedGui> mGuis;
    /// <summary>
    /// Starts at zero and only grows in Initialize, ending as the longest animation among the
    /// pop-up's GUIs; for example, GUIs of 1.5 and 2.0 seconds give 2.0.
    /// </summary>
    private float mPlaybackTime = 0.0f; 
    public float PlaybackTime { get { return mPlaybackTime; } }


    public void Initialize()
    {
      for (int i = 0; i < mGuis.Count; ++i)
      {
        mGuis[i].Initialize();
        mPlaybackTime = Mathf.Max(mPlaybackTime, mGuis[i].PlaybackTime);
      }
    }

    public void Play()
    {
      for (int i = 0; i < mGuis.Count; ++i)
      {
        mGuis[i].Play();
      }
    }

    public void Stop()
    {
      for (int i = 0; i < mGuis.Count; ++i)
      {
        mGuis[i].Stop();
      }
    }


  }

  public static class PopUpIds
  {
    public const string CheckPoint = "CheckPoint";
    public const string LevelUp = "LevelUp";
    public const string NewWeapon = "NewWeapon";
    public const string NewArmor = "NewArmor";
    public const string SpecialBaronUnlock = "SpecialBaronUnlock";
    public const string SpecialBaronLevelUp1 = "SpecialBaronLevelUp1";
    public const string SpecialBaronLevelUp2 = "SpecialBaronLevelUp2";
    public const string SpecialBaronLevelUp3 = "SpecialBaronLevelUp3";
    public const string SpecialBishopUnlock = "SpecialBishopUnlock";
    public const string SpecialBishopLevelUp1 = "SpecialBishopLevelUp1";
    public const string SpecialBishopLevelUp2 = "SpecialBishopLevelUp2";
    public const string SpecialBishopLevelUp3 = "SpecialBishopLevelUp3";
    public const string SpecialTombreUnlock = "SpecialTombreUnlock";
    public const string SpecialTombreLevelUp1 = "SpecialTombreLevelUp1";
    public const string SpecialTombreLevelUp2 = "SpecialTombreLevelUp2";
    public const string SpecialTombreLevelUp3 = "SpecialTombreLevelUp3";
    public const string SpecialFroreUnlock = "SpecialFroreUnlock";
    public const string SpecialFroreLevelUp1 = "SpecialFroreLevelUp1";
    public const string SpecialFroreLevelUp2 = "SpecialFroreLevelUp2";
    public const string SpecialFroreLevelUp3 = "SpecialFroreLevelUp3";
  }

  public static class SoundIds
  {
    public const string ItemUnlock = "mus_itemunlock";
    public const string LevelUp = "sfx_levelup";
  }

  public enum eSpecial
  {
    kBaron,
    kBishop,
    kTombre,
    kFrore,
    kNumSpecials
  }

  public enum eSpecialLevel
  {
    kUnlocked,
    kLevel1,
    kLevel2,
    kLevel3,
    kNumSpecialLevels
  }

  public List<PopUp> mPopUps;
  /// <summary>
  /// Holds pop-ups that are waiting their turn as well as those playing, so Reset can stop all of
  /// them.
  /// </summary>
  private List<PopUp> mPopUpsPlayingList = new List<PopUp>(4);
  /// <summary>
  /// Seconds of queued pop-up time still ahead, including a gap of mPopUpDelayDuration after each
  /// pop-up; a new request waits this long before it plays.
  /// </summary>
  private float mTriggerDelayTime = 0.0f;
  private float mPopUpDelayDuration = 0.5f;
  private Dictionary<int, PopUp> mPopUpsDictionary = new Dictionary<int, PopUp>();
  /// <summary>
  /// Rows are indexed by eSpecial and columns by eSpecialLevel; kNumSpecials and kNumSpecialLevels
  /// only size the table.
  /// </summary>
  private PopUp[][] mSpecialsPopUpMapper = new PopUp[(int)eSpecial.kNumSpecials][];

  public float TimeToFinish { get { return mTriggerDelayTime; } }

  // Use this for initialization
  void Start () 
  {
    Initialize();
  }

  void Initialize()
  {
    for(int i = 0; i < mPopUps.Count; ++i)
    {
      mPopUps[i].Initialize();
      // Keys are the names' hash codes, and Dictionary.Add throws when two pop-ups share a name,
      // so names must be unique.
      mPopUpsDictionary.Add(mPopUps[i].Name.GetHashCode(), mPopUps[i]);
    }

    for (int i = 0; i < mSpecialsPopUpMapper.Length; ++i)
    {
      mSpecialsPopUpMapper[i] = new PopUp[(int)eSpecialLevel.kNumSpecialLevels];
    }

    mSpecialsPopUpMapper[(int)eSpecial.kBaron][(int)eSpecialLevel.kUnlocked] = GetPopUp(PopUpIds.SpecialBaronUnlock);
    mSpecialsPopUpMapper[(int)eSpecial.kBaron][(int)eSpecialLevel.kLevel1]   = GetPopUp(PopUpIds.SpecialBaronLevelUp1);
    mSpecialsPopUpMapper[(int)eSpecial.kBaron][(int)eSpecialLevel.kLevel2]   = GetPopUp(PopUpIds.SpecialBaronLevelUp2);
    mSpecialsPopUpMapper[(int)eSpecial.kBaron][(int)eSpecialLevel.kLevel3]   = GetPopUp(PopUpIds.SpecialBaronLevelUp3);
    mSpecialsPopUpMapper[(int)eSpecial.kBishop][(int)eSpecialLevel.kUnlocked] = GetPopUp(PopUpIds.SpecialBishopUnlock);
    mSpecialsPopUpMapper[(int)eSpecial.kBishop][(int)eSpecialLevel.kLevel1]   = GetPopUp(PopUpIds.SpecialBishopLevelUp1);
    mSpecialsPopUpMapper[(int)eSpecial.kBishop][(int)eSpecialLevel.kLevel2]   = GetPopUp(PopUpIds.SpecialBishopLevelUp2);
    mSpecialsPopUpMapper[(int)eSpecial.kBishop][(int)eSpecialLevel.kLevel3]   = GetPopUp(PopUpIds.SpecialBishopLevelUp3);
    mSpecialsPopUpMapper[(int)eSpecial.kTombre][(int)eSpecialLevel.kUnlocked] = GetPopUp(PopUpIds.SpecialTombreUnlock);
    mSpecialsPopUpMapper[(int)eSpecial.kTombre][(int)eSpecialLevel.kLevel1]   = GetPopUp(PopUpIds.SpecialTombreLevelUp1);
    mSpecialsPopUpMapper[(int)eSpecial.kTombre][(int)eSpecialLevel.kLevel2]   = GetPopUp(PopUpIds.SpecialTombreLevelUp2);
    mSpecialsPopUpMapper[(int)eSpecial.kTombre][(int)eSpecialLevel.kLevel3]   = GetPopUp(PopUpIds.SpecialTombreLevelUp3);
    mSpecialsPopUpMapper[(int)eSpecial.kFrore][(int)eSpecialLevel.kUnlocked] = GetPopUp(PopUpIds.SpecialFroreUnlock);
    mSpecialsPopUpMapper[(int)eSpecial.kFrore][(int)eSpecialLevel.kLevel1]   = GetPopUp(PopUpIds.SpecialFroreLevelUp1);
    mSpecialsPopUpMapper[(int)eSpecial.kFrore][(int)eSpecialLevel.kLevel2]   = GetPopUp(PopUpIds.SpecialFroreLevelUp2);
    mSpecialsPopUpMapper[(int)eSpecial.kFrore][(int)eSpecialLevel.kLevel3]   = GetPopUp(PopUpIds.SpecialFroreLevelUp3);
  }

  PopUp GetPopUp(string popUpId)
  {
    PopUp popUp = null;
    // Looks up by hash code to match the keys built in Initialize; a missing id is logged and
    // returns null.
    if(mPopUpsDictionary.TryGetValue(popUpId.GetHashCode(), out popUp))
    {
      return popUp;
    }
    
    Debug.LogError("Popup " + popUpId + " not found!");
    return null;
  }

  void PlaySound(string soundId)
  {
    Onslaught.Instance.GUIAudio.PlayOneShot(soundId);
  }

  IEnumerator TriggerPopUp(string popUpId)
  {
    PopUp popup = GetPopUp(popUpId);

    if (popup == null)
    {
      Debug.LogError(popUpId + " Pop Up not found!");
      yield break;
    }

    mPopUpsPlayingList.Add(popup);
    // The wait is the queue time ahead of this request, and then this pop-up's own time plus the
    // gap is added for later requests. Example: with an empty queue, a 2 s pop-up waits 0 and
    // leaves 2.5; a 3 s pop-up requested next waits 2.5 and leaves 6.0.
    float delayTime = mTriggerDelayTime;
    mTriggerDelayTime += popup.PlaybackTime + mPopUpDelayDuration;

    yield return new WaitForSeconds(delayTime);
    
    Onslaught.Instance.MusicController.SetVolumeMultiplier(0.4f);
    
    // Only the level-up pop-up gets its own sound; every other named pop-up uses the item unlock
    // sound.
    if(popUpId == PopUpIds.LevelUp)
    {
      PlaySound(SoundIds.LevelUp);
    }
    else
    {
      PlaySound(SoundIds.ItemUnlock);
    }
    
    popup.Play();
    
    // WaitForSeconds uses scaled time, so a changed Time.timeScale stretches or shortens this
    // wait.
    yield return new WaitForSeconds(popup.PlaybackTime); 
    
    mPopUpsPlayingList.Remove(popup);
    
    Onslaught.Instance.MusicController.SetVolumeMultiplier(1.0f);

    // The time reserved at the start is given back, so the queue shrinks once this pop-up is done;
    // in the example above it drops from 6.0 to 3.5 when the first pop-up ends.
    mTriggerDelayTime -= popup.PlaybackTime + mPopUpDelayDuration;
  }

  IEnumerator Special(eSpecial type, eSpecialLevel level)
  {
    // Same queueing as TriggerPopUp, but the pop-up comes from the specials table and the item
    // unlock sound always plays.
    PopUp popup = mSpecialsPopUpMapper[(int)type][(int)level];
    mPopUpsPlayingList.Add(popup);
    float delayTime = mTriggerDelayTime;
    mTriggerDelayTime += popup.PlaybackTime + mPopUpDelayDuration;

    yield return new WaitForSeconds(delayTime);
    
    Onslaught.Instance.MusicController.SetVolumeMultiplier(0.4f);

    PlaySound(SoundIds.ItemUnlock);

    popup.Play();

    yield return new WaitForSeconds(popup.PlaybackTime);

    mPopUpsPlayingList.Remove(popup);

    Onslaught.Instance.MusicController.SetVolumeMultiplier(1.0f);

    mTriggerDelayTime -= popup.PlaybackTime + mPopUpDelayDuration;
  }

  public void TriggerCheckPointReached()
  {
    // Each trigger starts a separate coroutine. They run concurrently, and only the queue delay
    // keeps them from overlapping.
    StartCoroutine(TriggerPopUp(PopUpIds.CheckPoint));
  }

  public void TriggerNewArmor()
  {
    StartCoroutine(TriggerPopUp(PopUpIds.NewArmor));
  }

  public void TriggerNewWeapon()
  {
    StartCoroutine(TriggerPopUp(PopUpIds.NewWeapon));
  }

  public void TriggerLevelUp()
  {
    StartCoroutine(TriggerPopUp(PopUpIds.LevelUp));
  }

  public void TriggerSpecial(eSpecial type, eSpecialLevel level)
  {
    StartCoroutine(Special(type, level));
  }

  /// <summary>
  /// Stopping the coroutines skips their volume restore and their release of the queue delay, so
  /// both are restored here.
  /// </summary>
  public void Reset()
  {
    StopAllCoroutines();
    for (int i = 0; i < mPopUpsPlayingList.Count; ++i)
    {
      mPopUpsPlayingList[i].Stop();
    }
    // Music is restored only if something was queued or playing.
    if (mPopUpsPlayingList.Count > 0)
    {
      Onslaught.Instance.MusicController.SetVolumeMultiplier(1.0f);
    }
    mTriggerDelayTime = 0.0f;
    mPopUpsPlayingList.Clear();
  }
}
