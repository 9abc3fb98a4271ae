/*
 * Fades the screen by drawing a tinted GUITexture overlay under the object tagged "Region" and
 * changing its alpha over the clip. OnStartClip builds the overlay and sets the first alpha. Each
 * non-Skip update recomputes alpha from ClipTime. The overlay object is destroyed when the clip
 * finishes or is aborted. Alpha stays between 0 and 0.5.
 */
using UnityEngine;

[System.Serializable]
public class CinemaFadeScreenClip : CinemaClipBase
{
	public enum FadeType
	{
		FadeTo,
		FadeFrom
	}
	
	public Color FadeColor = Color.black;
	public FadeType FadeMode;
	/// <summary>
	/// Hold length in frames; converted to seconds and subtracted from the clip duration to get the
	/// time over which alpha changes.
	/// </summary>
	public int FadeHold;
	
	GameObject mFadeObject = null;
	GUITexture mFadeTexture = null;
	
	static CinemaFadeScreenClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaFadeScreenClip>();
		descriptor.UiName = "Fade Screen";
		descriptor.Tooltip = "Fades the screen in/out";
		CinemaClipRegistry.RegisterClipType(descriptor);
	}
	
	protected override void OnStartClip(CinemaMode mode)
	{
		InitFadeResources();
		
		UpdateFade();
	}
	
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool finished = base.OnUpdateClip(mode);
		
		if (!finished)
		{
			if (mode != CinemaMode.Skip)
				UpdateFade();
		}
		else
		{
			GameObject.Destroy(mFadeObject);
		}
				
		return finished;
	}
	
	void UpdateFade()
	{
		//remap fade color to max alpha
		Color color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, 1.0f);
		
		// Peak overlay alpha; the fade never goes more than half opaque.
		float fadeColorMaxSecondsPercentage = 0.5f;
		
		float holdTimeSeconds = Cinema.FramesToSeconds(FadeHold);
		// Example with a 4 s clip and a 1 s hold, giving 3 s of fading. FadeFrom: at ClipTime 0.5
		// progress is negative and clamps to 0, so alpha is 0.5; at 2.5 alpha is 0.25; at 4 alpha
		// is 0. FadeTo: alpha reaches 0.5 at ClipTime 3 and stays there, so the hold comes at the
		// end.
		float remainingTimeSeconds = DurationInSeconds - holdTimeSeconds;
		switch(FadeMode)
		{
			case FadeType.FadeFrom:
			{
				float progress = (ClipTime - holdTimeSeconds) / remainingTimeSeconds;
				float fadeColorScale = Mathf.Clamp(progress, 0.0f, 1.0f) * fadeColorMaxSecondsPercentage;
				color.a = fadeColorMaxSecondsPercentage - fadeColorScale;
				break;
			}
			case FadeType.FadeTo:
			{
				float progress = (ClipTime / remainingTimeSeconds);
				float fadeColorScale = Mathf.Clamp(progress, 0.0f, 1.0f) * fadeColorMaxSecondsPercentage;
				color.a = fadeColorScale;
				break;
			}
		}
		
		mFadeTexture.color = color;
	}
	
	void InitFadeResources()
	{
		//get the region first
		GameObject regionObject = GameObject.FindGameObjectWithTag("Region");
		if (regionObject == null) {
			Debug.LogError("Cinematics can only be played from inside a region!");
			return;
		}
		
		mFadeObject = new GameObject("CinemaFadeScreen");
		// Parenting under the Region object means the overlay is destroyed along with it. A
		// GUITexture position of (0.5, 0.5) is the viewport centre.
		mFadeObject.transform.parent = regionObject.transform;
		mFadeObject.transform.position = new Vector3(0.5f, 0.5f, 0.0f);
		
		mFadeTexture = mFadeObject.AddComponent<GUITexture>();
		mFadeTexture.texture = CinemaManager.GetFadeTexture();
		// Starts fully transparent; UpdateFade sets the real alpha immediately afterwards in
		// OnStartClip.
		mFadeTexture.color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, 0.0f);
		mFadeTexture.pixelInset = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
	}
	
	protected override void OnResetClip()
	{
		base.OnResetClip();
	}
	
	protected override void OnAbortClip()
	{
		base.OnAbortClip();
		
		GameObject.Destroy(mFadeObject);
	}
}
