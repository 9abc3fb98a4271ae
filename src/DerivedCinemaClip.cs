using System;
using System.Collections.Generic;

/// <summary>
/// This class contains all the clip organized in one class
/// </summary>
[System.Serializable]
public class DerivedCinemaClip {
    public string ClipTypeName = string.Empty;
    public CinemaChangeRenderSettingsClip CinemaChangeRenderSettingsClip = new CinemaChangeRenderSettingsClip();
    public CinemaChangeGameStateClip CinemaChangeGameStateClip = new CinemaChangeGameStateClip();
    public CinemaFadeScreenClip CinemaFadeScreenClip = new CinemaFadeScreenClip();
    public CinemaFollowObjectClip CinemaFollowObjectClip = new CinemaFollowObjectClip();
    public CinemaGoToObjectClip CinemaGoToObjectClip = new CinemaGoToObjectClip();
    public CinemaGoToTransformClip CinemaGoToTransformClip = new CinemaGoToTransformClip();
    public CinemaObjectCommandClip CinemaObjectCommandClip = new CinemaObjectCommandClip();
    public CinemaPlayAnimationClip CinemaPlayAnimationClip = new CinemaPlayAnimationClip();
    public CinemaPlaySoundClip CinemaPlaySoundClip = new CinemaPlaySoundClip();
    public CinemaSkipCinemaClip CinemaSkipCinemaClip = new CinemaSkipCinemaClip();
    public CinemaSpawnObjectClip CinemaSpawnObjectClip = new CinemaSpawnObjectClip();
    public CinemaWarpToObjectClip CinemaWarpToObjectClip = new CinemaWarpToObjectClip();
    public CinemaWarpToTransformClip CinemaWarpToTransformClip = new CinemaWarpToTransformClip();
    public CinemaGUITextureClip CinemaGUITextureClip = new CinemaGUITextureClip();
    public CinemaAbortCinemaClip CinemaAbortCinemaClip = new CinemaAbortCinemaClip();

    /// <summary>
    /// Lookup list over the fields above, built in the constructor. A new clip type needs both a
    /// field and an Add here, or GetClip will not find it.
    /// </summary>
    private List<ICinemaClip> mClips = new List<ICinemaClip>();

    /// <summary>
    /// Constructor
    /// </summary>
    public DerivedCinemaClip() {
		mClips.Add(CinemaChangeRenderSettingsClip);
		mClips.Add(CinemaChangeGameStateClip);
		mClips.Add(CinemaFadeScreenClip);
		mClips.Add(CinemaFollowObjectClip);
		mClips.Add(CinemaGoToObjectClip);
		mClips.Add(CinemaGoToTransformClip);
		mClips.Add(CinemaObjectCommandClip);
		mClips.Add(CinemaPlayAnimationClip);
		mClips.Add(CinemaPlaySoundClip);
		mClips.Add(CinemaSkipCinemaClip);
        mClips.Add(CinemaAbortCinemaClip);
		mClips.Add(CinemaSpawnObjectClip);
		mClips.Add(CinemaWarpToObjectClip);
		mClips.Add(CinemaWarpToTransformClip);
        mClips.Add(CinemaGUITextureClip);
    }

    /// <summary>
    /// Gets the clip descriptor associated with the clip.
    /// </summary>
    /// <returns>The CinemaClipDescriptor for this clip</returns>
    public CinemaClipDescriptor GetDescriptor() {
        Type type = this.GetClipType();
        CinemaClipDescriptor descriptor = CinemaClipRegistry.FindDescriptorByType(type);
        return descriptor;
    }

    /// <summary>
    /// Gets the system type object for this clip.
    /// </summary>
    /// <returns>The system type of this clip</returns>
    public Type GetClipType() {
        // Type.GetType returns null for an empty or unknown name, and callers then receive a null
        // descriptor or clip.
        Type type = Type.GetType(ClipTypeName);
        return type;
    }

    /// <summary>
    /// Sets the system type object for this clip.
    /// </summary>
    /// <param name="type">Clip system type</param>
	public void SetClipType(System.Type clipType) {
		// The name is cleared first, so a type that is not in the list leaves the clip with no
		// type at all rather than the old one.
		ClipTypeName = string.Empty; // Invalidate...
		ICinemaClip cinemaClip = GetClip(clipType);
		if (cinemaClip != null) {
			ClipTypeName = clipType.ToString();
		}
	}

    /// <summary>
    /// Gets the CinemaClip for this track
    /// </summary>
    /// <returns>CinemaClip</returns>
    public ICinemaClip GetClip() {
        Type type = this.GetClipType();
        ICinemaClip clip = GetClip(type);
        return clip;
    }

    /// <summary>
    /// Gets the CinemaClip for this track
    /// </summary>
    /// <returns>CinemaClip</returns>
    public T GetClip<T>() where T : class, ICinemaClip {
        Type type = typeof(T);
        ICinemaClip clip = GetClip(type);
        T t = clip as T;
        return t;
    }

    /// <summary>
    /// Gets the clip for this track given a type descriptor.
    /// </summary>
    /// <param name="type">System type</param>
    /// <returns>ICinemaClip</returns>
    public ICinemaClip GetClip(Type clipType) {
        ICinemaClip cinemaClip = null;

        // Find the clip for this track...
        for (int i = 0; i < mClips.Count; ++i) {
            ICinemaClip clip = mClips[i];
            Type type = clip.GetType();
            if (type == clipType) {
                cinemaClip = clip;
                break;
            }
        }

        return cinemaClip;
    }
};
