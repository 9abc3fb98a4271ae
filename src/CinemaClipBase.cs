/*
 * A default ICinemaClip implementation for typed clips to extend. Its name, selection and timing
 * properties store nothing themselves and read or write through BaseClip, so BaseClip must be set
 * before they are used. The public Start, Update, Reset and Abort methods wrap protected virtual
 * hooks that subclasses override. By default, a clip reports finished once ClipTime reaches its
 * duration.
 */
using UnityEngine;


[System.Serializable()]
public class CinemaClipBase : ICinemaClip
{
  private CinemaClip mBaseClip;
  private CinemaController mController;

  public CinemaClip BaseClip {
    get {
      return mBaseClip;
    }
    set {
      mBaseClip = value;
    }
  }


  public string Name {
    get {
      return BaseClip.Name;
    }
    set {
      BaseClip.Name = value;
    }
  }


  public bool Selected {
    get {
      return BaseClip.Selected;
    }
    set {
      BaseClip.Selected = value;
    }
  }


  public int StartTime {
    get {
      return BaseClip.StartTime;
    }
    set {
      BaseClip.StartTime = value;
    }
  }


  public float StartTimeInSeconds {
    get {
      return BaseClip.StartTimeInSeconds;
    }
  }


  public int Duration {
    get {
      return BaseClip.Duration;
    }
    set {
      BaseClip.Duration = value;
    }
  }


  public float DurationInSeconds {
    get {
      return BaseClip.DurationInSeconds;
    }
  }


  public float ClipTime {
    get {
      return BaseClip.ClipTime;
    }
  }


  /// <summary>
  /// For example, 1 second into a 60-frame (2 second) clip gives 0.5. With a Duration of 0, the
  /// float division gives infinity or NaN instead of throwing.
  /// </summary>
  public float NormalizedClipTime {
    get {
      return ClipTime / DurationInSeconds;
    }
  }


  public CinemaController CinemaController {
    get {
      return mController;
    }
    set {
      mController = value;
    }
  }


  /// <summary>
  /// Uses the runtime type, so a subclass finds its own registered descriptor. Returns null if that
  /// type was never registered.
  /// </summary>
  public CinemaClipDescriptor GetDescriptor()
  {
    System.Type clipType = GetType();
    CinemaClipDescriptor descriptor = CinemaClipRegistry.FindDescriptorByType(clipType);
    return descriptor;
  }


  public virtual CinemaCommand GetCinemaCommand() {
    return CinemaCommand.None;
  }


  public virtual int CalculateAutoDuration() {
    return Duration;
  }


  public virtual int NumAssetProperties() {
    return 0;
  }


  public virtual string GetAssetProperty(int index) {
    return string.Empty;
  }


  public virtual string GetAssetNameProperty(int index) {
    return string.Empty;
  }


  public void AbortClip() {
    OnAbortClip();
  }


  public void ResetClip() {
    OnResetClip();
  }


  public void StartClip(CinemaMode mode) {
    // The clip's name is logged only when the controller's Debug flag is on.
    if (CinemaController.Debug) {
      Debug.Log("Playing clip: "+Name);
    }
    OnStartClip(mode);
  }


  public bool UpdateClip(CinemaMode mode) {
    bool finished = OnUpdateClip(mode);
    return finished;
  }


  public virtual void OnGUI(CinemaMode mode) {
  }


  protected virtual void OnStartClip(CinemaMode mode) {
  }


  protected virtual void OnResetClip() {
  }


  protected virtual void OnAbortClip() {
  }


  /// <summary>
  /// Without a base clip there is no timing, so the clip reports finished. For example, a ClipTime
  /// of 2.0 against a 60-frame duration (2.0 seconds) also counts as finished.
  /// </summary>
  protected virtual bool OnUpdateClip(CinemaMode mode) {
    bool finished = true;
    if (BaseClip != null)
    {
      finished = (ClipTime >= DurationInSeconds);
    }
    return finished;
  }


  /// <summary>
  /// A helper for subclasses to build the descriptor they pass to CinemaClipRegistry.
  /// </summary>
  protected static CinemaClipDescriptor CreateDescriptor<T>() where T : ICinemaClip
  {
    var descriptor = CinemaClipDescriptor.Create<T>();
    return descriptor;
  }
}
