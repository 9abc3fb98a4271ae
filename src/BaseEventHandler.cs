/*
 * Routes events that carry a clip, effect name, trail id or duration to components found near this
 * object's parent. Camera shake goes to the main camera's CameraFollow, damage windows to every
 * WeaponController under the parent, sounds to the parent's AudioManager, effects to its
 * EffectManager and trails to a WeaponTrailManager. Start caches all of these, so the handlers
 * depend on Start having run. The trail id and duration arrive as two separate events and are
 * paired through static fields.
 */
using UnityEngine;

public class BaseEventHandler : MonoBehaviour
{
    private CameraFollow mCameraFollow;
    private WeaponController[] mWeaponControllers;
    protected AudioManager mAudioManager;
    protected EffectManager mEffectManager;
    protected WeaponTrailManager mTrailManager;

    /// <summary>
    /// These fields are static, so a pending id or duration is shared by every BaseEventHandler
    /// instance rather than kept per object.
    /// </summary>
    private static class TrailDataHolder
    {
        public static float mDuration = 0.0f;
        public static string mId = null;
    }

    // This must be public as we want it to be callable by gameobjects
    // using SendMessage using the BaseEvent.EventHandler() delegate
    //
    // Just note that: gameObject.SendMessage()  can only send messages to
    // monobehaviours.
    //
    public BaseEventHandler()
    {
    }

    /// <summary>
    /// Subclasses that override Start must call this base version, or every cached reference stays
    /// null.
    /// </summary>
    protected virtual void Start()
    {
        mCameraFollow = Onslaught.Instance.GetMainCameraGO().GetComponent<CameraFollow>();
        mWeaponControllers = transform.parent.gameObject.GetComponentsInChildren<WeaponController>();
        mAudioManager = transform.parent.gameObject.GetComponent<AudioManager>();
        mEffectManager = transform.parent.gameObject.GetComponent<EffectManager>();
        mTrailManager = transform.parent.gameObject.GetComponentInChildren<WeaponTrailManager>();
    }

    protected void OnCameraShakeEvent(float duration)
    {
        if (mCameraFollow == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain a CameraFollow component", Onslaught.Instance.GetMainCameraGO().name));
        }

        mCameraFollow.ActivateCameraShake(duration, transform.position);
    }

    protected void OnDamageStartEvent()
    {
        if (mWeaponControllers == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain any WeaponController components", transform.parent.gameObject.name));
        }
        else
        {
            // Sets DamageActive on every weapon controller cached in Start; OnDamageEndEvent
            // clears it the same way.
            for (int i = 0; i < mWeaponControllers.Length; i++)
            {
                mWeaponControllers[i].DamageActive = true;
            }
        }
    }

    protected void OnDamageEndEvent()
    {
        if (mWeaponControllers == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain any WeaponController components", transform.parent.gameObject.name));
        }
        else
        {
            for (int i = 0; i < mWeaponControllers.Length; i++)
            {
                mWeaponControllers[i].DamageActive = false;
            }
        }
    }

    protected void OnAudioEvent(AudioClip clip)
    {
        if (mAudioManager == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain an AudioManager component", transform.parent.gameObject.name));
        }

        mAudioManager.PlayOneShotRandPitchVol(clip);
    }

    protected virtual void OnFootstep(int foot)
    {

    }

    private void OnEffectOneShotEvent(string effect)
    {
        if (mEffectManager == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name));
        }

        // Passes false, while OnEffectStartEvent passes true to the same call.
        mEffectManager.Emit(effect, false);
    }

    private void OnEffectStartEvent(string effect)
    {
        if (mEffectManager == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name));
        }

        mEffectManager.Emit(effect, true);
    }

    private void OnEffectEndEvent(string effect)
    {
        if (mEffectManager == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name));
        }

        // OnEffectEndImmediateEvent differs only in passing true.
        mEffectManager.Stop(effect, false);
    }

    private void OnEffectEndImmediateEvent(string effect)
    {
        if (mEffectManager == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name));
        }

        mEffectManager.Stop(effect, true);
    }

    private void OnEffectDetachEvent(string effect)
    {
        if (mEffectManager == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name));
        }

        mEffectManager.Detach(effect);
    }

    private void OnTrailEvent(string trailId)
    {
        // Whichever of the id and duration events comes second sends the pair to the trail manager
        // and clears both. Example: OnTrailDurationEvent(0.3) then OnTrailEvent("a") calls
        // SetTrail("a", 0.3). A duration of 0 counts as not yet received.
        TrailDataHolder.mId = trailId;

        if (TrailDataHolder.mDuration != 0)
        {
            if (mTrailManager != null)
            {
                mTrailManager.SetTrail(TrailDataHolder.mId, TrailDataHolder.mDuration);
            }

            // Both values are cleared even when there is no trail manager, so a pair is never
            // reused.
            TrailDataHolder.mDuration = 0;
            TrailDataHolder.mId = null;
        }
    }

    private void OnTrailDurationEvent(float duration)
    {
        TrailDataHolder.mDuration = duration;

        if (TrailDataHolder.mId != null)
        {
            if (mTrailManager != null)
            {
                mTrailManager.SetTrail(TrailDataHolder.mId, TrailDataHolder.mDuration);
            }

            TrailDataHolder.mDuration = 0;
            TrailDataHolder.mId = null;
        }
    }

    protected virtual void OnSpawnObjectEvent(string objectName)
    {
    }
}
