/*
 * Holds an ordered list of tracks and answers timeline questions about them. The timeline's length
 * is the longest track's frame count, turned into seconds at a fixed 30 frames per second.
 * Selection is read from the Selected flags on tracks and clips. Each lookup scans the list in
 * order and takes the first match, so if several items are flagged, only the earliest one counts.
 * Moving a track swaps it with its neighbour in the list.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable()]
public class Cinema
{
  public const int Fps = 30;
  public int Length = 1 * 90; // 90 seconds
  public List<CinemaTrack> Tracks = new List<CinemaTrack>();


  public int LengthInFrames {
    get {
      int len = GetTracksLengthInFrames();
      return len;
    }
  }

  public float LengthInSeconds {
    get {
      int frames = LengthInFrames;
      float seconds = FramesToSeconds(frames);
      return seconds;
    }
  }


  /// <summary>
  /// The frame count is cast to float before dividing, so 45 frames gives 1.5 seconds rather than
  /// 1.
  /// </summary>
  public static float FramesToSeconds(int numFrames) {
    float seconds = ((float) numFrames / Fps);
    return seconds;
  }


  /// <summary>
  /// The cast truncates toward zero: 1.99 seconds is 59.7 frames and becomes 59.
  /// </summary>
  public static int SecondsToFrames(float seconds) {
    int numFrames = (int) (seconds * Fps);
    return numFrames;
  }


  /// <summary>
  /// Tracks run side by side, so the length is the largest track length, not a sum. With no tracks
  /// it is 0.
  /// </summary>
  public int GetTracksLengthInFrames()
  {
    int len = 0;
    for (int i=0; i<Tracks.Count; ++i) {
      CinemaTrack track = Tracks[i];
      int trackLen = track.GetLengthInFrames();
      if (trackLen > len) {
        len = trackLen;
      }
    }
    return len;
  }


  public CinemaTrack GetSelectedTrack()
  {
    CinemaTrack track = null;
    for (int i=0; i<Tracks.Count; ++i) {
      CinemaTrack t = Tracks[i];
      if (t.Selected) {
        track = t;
        break;
      }
    }
    return track;
  }


  /// <summary>
  /// Returns -1 when no track is selected, which the move methods rely on to do nothing.
  /// </summary>
  public int GetSelectedTrackIndex()
  {
    int index = -1;
    for (int i=0; i<Tracks.Count; ++i) {
      CinemaTrack track = Tracks[i];
      if (track.Selected) {
        index = i;
        break;
      }
    }
    return index;
  }


  public void RemoveTrack(CinemaTrack track)
  {
    Tracks.Remove(track);
  }


  /// <summary>
  /// Index -1 (nothing selected) and index 0 (already first) both fail the guard. For example, a
  /// selected track at index 2 swaps places with the track at 1.
  /// </summary>
  public void MoveSelectedTrackUp()
  {
    int index = GetSelectedTrackIndex();
    if (index > 0)
    {
      int newIndex = index - 1;
      CinemaTrack trackToMove = Tracks[index];
      CinemaTrack otherTrack = Tracks[newIndex];
      Tracks[newIndex] = trackToMove;
      Tracks[index] = otherTrack;
    }
  }


  public void MoveSelectedTrackDown()
  {
    int index = GetSelectedTrackIndex();
    int maxIndex = Tracks.Count - 1;
    // This excludes -1 and the last index, so index + 1 is always a valid position for the swap.
    if (index >= 0 && index < maxIndex)
    {
      int newIndex = index + 1;
      CinemaTrack trackToMove = Tracks[index];
      CinemaTrack otherTrack = Tracks[newIndex];
      Tracks[newIndex] = trackToMove;
      Tracks[index] = otherTrack;
    }
  }


  public CinemaClip GetSelectedClip()
  {
    CinemaClip clip = null;
    for (int i=0; i<Tracks.Count; ++i) {
      CinemaTrack track = Tracks[i];
      clip = track.GetSelectedClip();
      if (clip != null) {
        break;
      }
    }
    return clip;
  }


  /// <summary>
  /// The result is a position inside the first track that has a selected clip, not a position
  /// across all tracks. Pair it with GetSelectedClipTrackIndex to find the clip.
  /// </summary>
  public int GetSelectedClipIndex()
  {
    int selectedClipIndex = -1;
    for (int t=0; t<Tracks.Count; ++t) {
      CinemaTrack track = Tracks[t];
      int clipIndex = track.GetSelectedClipIndex();
      if (clipIndex >= 0) {
        selectedClipIndex = clipIndex;
        break;
      }
    }

    return selectedClipIndex;
  }


  public int GetSelectedClipTrackIndex()
  {
    int trackIndex = -1;
    for (int t=0; t<Tracks.Count; ++t) {
      CinemaTrack track = Tracks[t];
      int clipIndex = track.GetSelectedClipIndex();
      if (clipIndex >= 0) {
        trackIndex = t;
        break;
      }
    }

    return trackIndex;
  }

  
  /// <summary>
  /// Hands the clip to each track's RemoveClip, so the caller does not need to know which track
  /// holds it.
  /// </summary>
  public void RemoveClip(CinemaClip clip)
  {
    for (int i=0; i<Tracks.Count; ++i) {
      CinemaTrack track = Tracks[i];
      track.RemoveClip(clip);
    }
  }
}
