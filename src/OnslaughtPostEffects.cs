using UnityEngine;

[ExecuteInEditMode, AddComponentMenu ("Onslaught/ImageEffects/Vignette")]
[RequireComponent(typeof(Camera))]

public class OnslaughtPostEffects : PostEffectsBase
{
  public Shader mPostEffectShader = null;
  public Shader mSSAAShader       = null;
 
  private Material mPostEffectMaterial = null;
  private Material mSSAAMaterial       = null;

  public float   mVignetteIntensity          = 1.375f; // 1.375f == 55.0f slider value from the host app that dynamically changes this value.
  private bool  mVignetteEnabled            = false;
  private float mVignetteStartTime          = 0.0f;
  private float mVignetteFadeTime           = 1.0f;
  private eFadeMode mVignetteFadeMode       = eFadeMode.kNoFade;
  public  bool  bSSAAEnabled               = true;
  private float mCurrentVignetteIntensity   = 0.0f;
    
  public AnimationCurve lightningCurve;
  private bool mLightningEnabled        = false;
  private float mLightningStartTime     = 0.0f;
  
  // Fade Mode
  public enum eFadeMode
  {
    kNoFade,
    kFadeIn,
    kFadeOut
  }
	
	// create a render texture to render the post effects onto, and then render the SSAA from that onto the final render texture
	private RenderTexture dst;

  protected void Start ()
  {
    CreateMaterials();
		// One render-size buffer is made at start. It holds the vignette and lightning pass before
		// anti-aliasing is applied.
		dst = RenderTexture.GetTemporary((int)Onslaught.mRenderWidth, (int)Onslaught.mRenderHeight);
	}

  private void OnDestroy()
  {
    if (dst != null)
    {
      RenderTexture.ReleaseTemporary(dst);
      dst = null;
    }
  }

  private void CreateMaterials()
  {
    mPostEffectMaterial = CheckShaderAndCreateMaterial(mPostEffectShader,mPostEffectMaterial);
    mSSAAMaterial       = CheckShaderAndCreateMaterial(mSSAAShader, mSSAAMaterial);
  }
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Materials are checked again every frame, so a shader assigned or changed later,
		// including in edit mode, is picked up.
		CreateMaterials();
		
		if( mVignetteEnabled )
		{
		    // Assume no fade and full intensity
		    float fadeAmount = 1.0f;
		    // 0.0f - 1.0f mapping intependent of time.
		    if( mVignetteFadeMode != eFadeMode.kNoFade )
		    {
				
		      //Time since started
		      fadeAmount = ((Time.realtimeSinceStartup - mVignetteStartTime) / mVignetteFadeTime);
		      // The fade maps to a 0-1 value over mVignetteFadeTime. For example, 0.5 s into a 1 s
		      // fade-out gives 0.5.
		      fadeAmount = (mVignetteFadeMode == eFadeMode.kFadeIn) ? fadeAmount : (1.0f - fadeAmount);
		    }
		    // Normalise it between 0.0f & 1.0f so we can vary between no vignette and the specified vignette amount over the specified fade time.
		    mCurrentVignetteIntensity = Mathf.Clamp(fadeAmount, 0.0f, 1.0f) * mVignetteIntensity;
		    mPostEffectMaterial.SetFloat("_VignetteIntensity", mCurrentVignetteIntensity);
		     // for now disable vignettes that fall out of the above 0.0f - 1.0f range or effect are disabled due to undetermined or no fade...
		    mVignetteEnabled = (fadeAmount < 0.0f || fadeAmount > 1.0f || mVignetteFadeMode == eFadeMode.kNoFade) ? false : true;
		}
		
		if( mLightningEnabled )
		{
		      float animTime = Time.time - mLightningStartTime;

		      mPostEffectMaterial.SetFloat("_LightningIntensity", lightningCurve.Evaluate(animTime));
		      // Lightning stays on until the curve's time length has passed. The frame that
		      // evaluates past the end still sets the intensity.
		      mLightningEnabled = (lightningCurve.length > 0 && animTime <= lightningCurve[lightningCurve.length - 1].time) ? true : false;
		}
		
		if ( bSSAAEnabled )
		{
			// The extra pass through dst runs only while the vignette or lightning adds something.
			// Otherwise anti-aliasing alone is drawn straight from source.
			if (mCurrentVignetteIntensity > 0.0f || mLightningEnabled)
			{
				Graphics.Blit(source, dst, mPostEffectMaterial);
				source.DiscardContents();
				
				Graphics.Blit(dst, destination, mSSAAMaterial);
				dst.DiscardContents();
			}
			else
			{
				Graphics.Blit(source, destination, mSSAAMaterial);
				source.DiscardContents();
			}
		}
		else
		{
			Graphics.Blit(source, destination, mPostEffectMaterial);
			source.DiscardContents();
		}
	}
  
  public void TriggerLightning()
  {
    mLightningStartTime = Time.time;
    mLightningEnabled = true;
  }

  public void TriggerVignette( eFadeMode mode = eFadeMode.kNoFade, float fadeTime = 0.0f)     
  {   
    mVignetteStartTime = Time.realtimeSinceStartup;
    // A fade time of zero would divide by zero, so fades are held to at least 0.01 s.
    mVignetteFadeTime  = (mode != eFadeMode.kNoFade) ? Mathf.Max(fadeTime, 0.01f) : fadeTime;
    mVignetteFadeMode  = mode;
    mVignetteEnabled   = true;
  }
}
