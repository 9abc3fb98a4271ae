/*
 * A named row of clips in a cinema, measured in frames, with lookup of the first clip marked
 * Selected.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CinemaTrack
{
    public string Name = null;
    public bool Selected;
    public List<CinemaClip> Clips = new List<CinemaClip>();

    public void AddClip(ICinemaClip clip)
    {
        // Stores the clip's BaseClip rather than the interface object passed in.
        Clips.Add(clip.BaseClip);
    }

    public void RemoveClip(CinemaClip clip)
    {
        Clips.Remove(clip);
    }

    public int GetLengthInFrames()
    {
        int length = 0;

        for (int i = 0; i < Clips.Count; i++)
        {
            CinemaClip clip = Clips[i];

            // Track length is the latest clip end. Clips starting at 10 with duration 20 and at 0
            // with duration 25 give 30; an empty track gives 0.
            int max = clip.StartTime + clip.Duration;

            if (max > length)
            {
                length = max;
            }
        }

        return length;
    }

    public CinemaClip GetSelectedClip()
    {
        CinemaClip selected = null;

        for (int i = 0; i < Clips.Count; i++)
        {
            CinemaClip clip = Clips[i];

            if (clip.Selected)
            {
                selected = clip;
                break;
            }
        }

        return selected;
    }

    public int GetSelectedClipIndex()
    {
        // Returns -1 when no clip is selected. When several clips are selected, the first one
        // wins.
        int index = -1;

        for (int i = 0; i < Clips.Count; i++)
        {
            CinemaClip clip = Clips[i];

            if (clip.Selected)
            {
                index = i;
                break;
            }
        }

        return index;
    }
}
