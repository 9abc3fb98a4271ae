/*
 * Drives one clip against the cinema clock in seconds. Start resets the clip and then starts it.
 * Update turns cinema time into clip time and stops calling the clip once it reports finished.
 * Abort also marks the clip finished.
 */
using UnityEngine;


public class CinemaClipPlayer
{
  private CinemaClip mClip;
  private bool mStarted;
  private bool mFinished;
  private float mClipTime;


  public CinemaClipPlayer(CinemaClip clip)
  {
    mClip = clip;
    Reset();
  }


  public string Name {
    get {
      return mClip.Name;
    }
  }

  
  public float StartTime {
    get {
      return mClip.StartTimeInSeconds;
    }
  }


  public bool Started {
    get {
      return mStarted;
    }
  }


  public bool Finished {
    get {
      return mFinished;
    }
  }


  public CinemaCommand GetCinemaCommand()
  {
    CinemaCommand cinemaCommand = mClip.GetCinemaCommand();
    return cinemaCommand;
  }


  public void Abort()
  {
    mClip.AbortClip();
    mFinished = true;
  }


  public void Start(float cinemaTime, CinemaMode mode) {
    Reset();

    UpdateClipTime(cinemaTime);
    mClip.ClipTime = mClipTime;
    mClip.StartClip(mode);

    mStarted = true;
  }


  public void Update(float cinemaTime, CinemaMode mode) {
    if (!mFinished)
    {
      UpdateClipTime(cinemaTime);
      mClip.ClipTime = mClipTime;
      mFinished = mClip.UpdateClip(mode);
    }
  }


  /// <summary>
  /// Skips drawing while the game is paused or after the clip has finished.
  /// </summary>
  public void OnGUI(CinemaMode mode) {
    if (Onslaught.Instance.IsGamePaused()) {
      return;
    }
    if (!mFinished) {
      mClip.OnGUI(mode);
    }
  }


  public void Reset() {
    mStarted = false;
    mFinished = false;
    mClipTime = 0.0f;
    mClip.ResetClip();
  }


  /// <summary>
  /// For example, a cinema time of 5.0 with a 90-frame start (3 seconds) gives 2.0. Before the
  /// clip's start, the value is negative.
  /// </summary>
  private void UpdateClipTime(float cinemaTime)
  {
    mClipTime = cinemaTime - StartTime;
  }
}
