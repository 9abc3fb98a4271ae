/*
 * A serializable clip that keeps the shared timing data (start and duration in frames), the name
 * and the selection flag, and forwards all behaviour to a typed clip object held in DerivedClip.
 * CreateInstance builds a new CinemaClip, sets its type and returns the typed clip it wraps. The
 * caller then works with the derived type while this class keeps the common fields. Each
 * forwarding method first re-links the derived clip's BaseClip to this instance. If no derived
 * clip exists, each one falls back to a default: None, this clip's own Duration, 0, an empty
 * string, or finished.
 */
using UnityEngine;
using System;


[System.Serializable()]
public class CinemaClip
{
  public string Name;
  public bool Selected;
  public int StartTime;
  /// <summary>
  /// At 30 frames per second, 60 frames is 2 seconds.
  /// </summary>
  public int Duration = 1 * 60; // 60 frames = 2 seconds
  public DerivedCinemaClip DerivedClip = new DerivedCinemaClip();

  /// <summary>
  /// Clip-local time in seconds, written by the player on each start and update.
  /// </summary>
  private float mClipTime;
  private CinemaController mController;

  /// <summary>
  /// The as-cast yields null if the created clip is not a T.
  /// </summary>
  public static T CreateInstance<T>() where T : class, ICinemaClip, new()
  {
    Type t = typeof(T);
    ICinemaClip derivedClip = CreateInstance(t);
    T clip = derivedClip as T;
    return clip;
  }


  /// <summary>
  /// Returns the derived object rather than the new CinemaClip; its BaseClip already points back to
  /// that CinemaClip.
  /// </summary>
  public static ICinemaClip CreateInstance(Type clipType)
  {
    CinemaClip newClip = new CinemaClip();
    newClip.SetClipType(clipType);
    ICinemaClip clip = newClip.GetClip();
    return clip;
  }


  public float StartTimeInSeconds {
    get {
      return Cinema.FramesToSeconds(StartTime);
    }
  }


  public float DurationInSeconds {
    get {
      return Cinema.FramesToSeconds(Duration);
    }
  }


  public float ClipTime {
    get {
      return mClipTime;
    }
    set {
      mClipTime = value;
    }
  }


  /// <summary>
  /// Setting this also copies the controller to the derived clip, so both hold the same one.
  /// </summary>
  public CinemaController CinemaController {
    get {
      return mController;
    }
    set {
      mController = value;
      DerivedClip.GetClip().CinemaController = mController;
    }
  }


  public CinemaClipDescriptor GetDescriptor()
  {
    CinemaClipDescriptor descriptor = DerivedClip.GetDescriptor();
    return descriptor;
  }


  public Type GetClipType()
  {
    Type t = DerivedClip.GetClipType();
    return t;
  }


  /// <summary>
  /// The back-reference is set here so that the derived clip's properties, which read through
  /// BaseClip, work right after creation.
  /// </summary>
  public void SetClipType(Type clipType)
  {
    DerivedClip.SetClipType(clipType);
    ICinemaClip derivedClip = DerivedClip.GetClip();
    derivedClip.BaseClip = this;
  }


  public ICinemaClip GetClip() {
    ICinemaClip clip = GetDerivedClip();
    return clip;
  }


  public CinemaCommand GetCinemaCommand() {
    CinemaCommand cinemaCommand = CinemaCommand.None;
    ICinemaClip clip = GetDerivedClip();
    if (clip != null)
    {
      cinemaCommand = clip.GetCinemaCommand();
    }
    return cinemaCommand;
  }


  /// <summary>
  /// If there is no derived clip, the user-chosen Duration is kept.
  /// </summary>
  public int CalculateAutoDuration() {
    int duration = Duration;  // default to user-chosen duration
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      duration = clip.CalculateAutoDuration();
    }
    return duration;
  }


  public int NumAssetProperties() {
    int num = 0;
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      num = clip.NumAssetProperties();
    }
    return num;
  }


  public string GetAssetProperty(int index) {
    string name = string.Empty;
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      name = clip.GetAssetProperty(index);
    }
    return name;
  }


  public string GetAssetNameProperty(int index) {
    string name = string.Empty;
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      name = clip.GetAssetNameProperty(index);
    }
    return name;
  }


  public void AbortClip() {
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      clip.AbortClip();
    }
  }


  public void ResetClip() {
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      clip.ResetClip();
    }
  }


  public void StartClip(CinemaMode mode) {
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      clip.StartClip(mode);
    }
  }


  /// <summary>
  /// A missing derived clip counts as already finished, so a player stops updating it.
  /// </summary>
  public bool UpdateClip(CinemaMode mode) {
    // returns true if clip is finished
    bool finished = true;
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      finished = clip.UpdateClip(mode);
    }
    return finished;
  }


  public void OnGUI(CinemaMode mode) {
    // draws user-interface overlay
    ICinemaClip clip = GetDerivedClip();
    if (clip != null) {
      clip.OnGUI(mode);
    }
  }


  /// <summary>
  /// BaseClip is reassigned on every access, so the derived clip always reads this instance's
  /// fields, even if the link was never set.
  /// </summary>
  private ICinemaClip GetDerivedClip()
  {
    ICinemaClip clip = DerivedClip.GetClip();
    if (clip != null)
    {
      clip.BaseClip = this;
    }
    return clip;
  }
}
