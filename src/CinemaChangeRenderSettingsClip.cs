/*
 * Overwrites the global RenderSettings for fog, ambient light, skybox, halo strength and flare
 * strength with this clip's inspector values when the clip starts. Before writing, it copies the
 * current values into a private snapshot struct. OnUpdateClip writes that snapshot back when the
 * clip finishes, or on any Skip-mode update, but only if RevertToPreviousSettingsOnFinish is set;
 * otherwise the new settings stay in force after the clip. OnStartClip must run before any revert,
 * because the snapshot is filled only there.
 */
using UnityEngine;

[System.Serializable]
public class CinemaChangeRenderSettingsClip : CinemaClipBase
{
	/// <summary>
	/// Snapshot of the RenderSettings values taken in OnStartClip and read back by
	/// RevertToPreviousSettings.
	/// </summary>
	struct PreviousRenderSettings
	{
		public bool mFog;
		public Color mFogColor;
		public FogMode mFogMode;
		public float mFogDensity;
		public float mLinearFogStart;
		public float mLinearFogEnd;
		public Color mAmbientLight;
		public Material mSkyboxMaterial;
		public float mHaloStrength;
		public float mFlareStength;
		public bool mRevertToPreviousSettingsOnFinish;
	}
	
	public bool Fog;
	public Color FogColor = Color.gray;
	public FogMode FogMode = FogMode.Linear;
	public float FogDensity = 1.0f;
	public float LinearFogStart = 1.0f;
	public float LinearFogEnd = 50.0f;
	public Color AmbientLight = Color.gray;
	public Material SkyboxMaterial;
	public float HaloStrength = 0.5f;
	public float FlareStength = 1.0f;
	public bool RevertToPreviousSettingsOnFinish = false;
	
	/// <summary>
	/// Holds the values as they were when this clip last started; each start overwrites it.
	/// </summary>
	PreviousRenderSettings mPreviousSettings;
	
	static CinemaChangeRenderSettingsClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaChangeRenderSettingsClip>();
		descriptor.UiName = "Change Render Settings";
		descriptor.Tooltip = "Changes the render settings of the game";
		CinemaClipRegistry.RegisterClipType(descriptor);
	}
	
	protected override void OnStartClip(CinemaMode mode)
	{
		//save the old settings
		mPreviousSettings.mFog = RenderSettings.fog;
		mPreviousSettings.mFogColor = RenderSettings.fogColor;
		mPreviousSettings.mFogDensity = RenderSettings.fogDensity;
		mPreviousSettings.mLinearFogStart = RenderSettings.fogStartDistance;
		mPreviousSettings.mLinearFogEnd = RenderSettings.fogEndDistance;
		mPreviousSettings.mAmbientLight = RenderSettings.ambientLight;
		mPreviousSettings.mSkyboxMaterial = RenderSettings.skybox;
		
		mPreviousSettings.mHaloStrength = RenderSettings.haloStrength;
		mPreviousSettings.mFlareStength = RenderSettings.flareStrength;
		
		//set new cinematics settings
		RenderSettings.fog = Fog;
		RenderSettings.fogColor = FogColor;
		RenderSettings.fogDensity = FogDensity;
		RenderSettings.fogStartDistance = LinearFogStart;
		RenderSettings.fogEndDistance = LinearFogEnd;
		RenderSettings.ambientLight = AmbientLight;
		// A null SkyboxMaterial reuses the skybox just saved in the snapshot, so leaving the field
		// empty keeps the current sky.
		RenderSettings.skybox = (SkyboxMaterial != null ? SkyboxMaterial : mPreviousSettings.mSkyboxMaterial);
		
		RenderSettings.haloStrength = HaloStrength;
		RenderSettings.flareStrength = FlareStength;
	}
	
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool finished = base.OnUpdateClip(mode);
		
		if (finished) {
			if (RevertToPreviousSettingsOnFinish) {
				RevertToPreviousSettings();
			}
		}
		else
		{
			// An unfinished update in Skip mode also restores the snapshot, so skipping does not
			// leave the cinematic settings applied. Each such skip update writes the same saved
			// values again.
			if (mode == CinemaMode.Skip) {
				if (RevertToPreviousSettingsOnFinish) {
					RevertToPreviousSettings();
				}
			}
		}
		
		return finished;
	}
	
	/// <summary>
	/// Restores the same nine settings that OnStartClip overwrote, from the snapshot taken at
	/// start.
	/// </summary>
	void RevertToPreviousSettings()
	{
		//revert to old settings
		RenderSettings.fog = mPreviousSettings.mFog;
		RenderSettings.fogColor = mPreviousSettings.mFogColor;
		RenderSettings.fogDensity = mPreviousSettings.mFogDensity;
		RenderSettings.fogStartDistance = mPreviousSettings.mLinearFogStart;
		RenderSettings.fogEndDistance = mPreviousSettings.mLinearFogEnd;
		RenderSettings.ambientLight = mPreviousSettings.mAmbientLight;
		RenderSettings.skybox = mPreviousSettings.mSkyboxMaterial;
		
		RenderSettings.haloStrength = mPreviousSettings.mHaloStrength;
		RenderSettings.flareStrength = mPreviousSettings.mFlareStength;
	}
}
