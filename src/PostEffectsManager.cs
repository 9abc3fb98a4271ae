/*
 * Forwards bloom intensity, lightning and vignette requests to post-effect components on the same
 * object, found in Start. A request is ignored when the matching component is absent.
 */
using UnityEngine;

public class PostEffectsManager : MonoBehaviour
{
  BloomAndLensFlares mBloomMgr;
  AntialiasingAsPostEffect mAntiAliasMgr;
  OnslaughtPostEffects mPostEffectMgr;

  // Use this for initialization
  public void Start()
  {
    mBloomMgr = GetComponent<BloomAndLensFlares>();
    mPostEffectMgr = GetComponent<OnslaughtPostEffects>();
  }

  public void SetBloomIntensity(float intensity)
  {
    if (mBloomMgr != null)
    {
      mBloomMgr.bloomIntensity = intensity;
    }
  }

  public void TriggerLightning()
  {
    if (mPostEffectMgr != null)
    {
      mPostEffectMgr.TriggerLightning();
    }
  }

  /// <summary>
  /// With no arguments, passes kNoFade and a zero fade time.
  /// </summary>
  public void TriggerVignette(OnslaughtPostEffects.eFadeMode mode = OnslaughtPostEffects.eFadeMode.kNoFade,
                              float fadeTime = 0.0f)
  {
    if (mPostEffectMgr != null)
    {
      mPostEffectMgr.TriggerVignette(mode, fadeTime);
    }
  }
}
