/*
 * Defines the cinema play and skip modes, the commands a clip can issue, and the contract each
 * clip implements. That contract covers naming, selection, timing, its controller and base clip,
 * and asset properties. It also covers start, update, abort and reset calls that take the current
 * mode.
 */
using UnityEngine;

public enum CinemaMode
{
    Play = 0,
    Skip,
}

public enum CinemaCommand
{
    None = 0,
    AbortCinema,
    SkipCinema,
}

public interface ICinemaClip {

    CinemaClip BaseClip
    {
        get;
        set;
    }

    string Name
    {
        get;
        set;
    }

    bool Selected
    {
        get;
        set;
    }

    /// <summary>
    /// Start time and duration are set as integers, and the InSeconds properties expose them
    /// separately as read-only floats.
    /// </summary>
    int StartTime
    {
        get;
        set;
    }

    float StartTimeInSeconds
    {
        get;
    }

    int Duration
    {
        get;
        set;
    }

    float DurationInSeconds
    {
        get;
    }

    float ClipTime
    {
        get;
    }

    float NormalizedClipTime
    {
        get;
    }

    CinemaController CinemaController
    {
        get;
        set;
    }

    CinemaClipDescriptor GetDescriptor();

    CinemaCommand GetCinemaCommand();
    int CalculateAutoDuration();

    int NumAssetProperties();
    string GetAssetProperty(int index);
    string GetAssetNameProperty(int index);

    void StartClip(CinemaMode mode);
    bool UpdateClip(CinemaMode mode);
    void AbortClip();
    void ResetClip();

    void OnGUI(CinemaMode mode);
};
