/*
 * Drives a crank through its activation states. While it is activating, it asks the chapter's
 * dragonfly to orbit a target. Once activated, it stops the linked effects, releases the
 * dragonfly, plays an optional cinematic and switches its own GameObject off. State changes come
 * from the SimpleStateMachine base through onStateChanged. A checkpoint save records whether the
 * crank has fired, and a restore either leaves a fired crank disabled or re-enables and resets an
 * unfired one.
 */
using UnityEngine;

public class CrankController : SimpleStateMachine, ICheckPointSupport
{

	public GameObject dragonFlyTarget;
	public CinemaController cinematicAfterActivation;
	public InteractiveEffectController[] interactiveAssets;
	
    private dragonflyController dragonFly;
    /// <summary>
    /// Handle returned by RequestOrbit; the same handle is passed to CancelRequest to end that
    /// orbit.
    /// </summary>
    private dragonflyController.DFBehavior dragonBhvr;
	private bool mTriggered = false;
    
	private struct CheckPointData
	{
		public bool mSaved;
		public bool mTriggered;
	} 
	
	private CheckPointData mCheckPointData;
	
	private void Initialize()
	{
		// Assumes the active chapter's DragonFly object carries a dragonflyController.
		dragonFly = Onslaught.Instance.ActiveChapter.DragonFly.GetComponent<dragonflyController>();
		mTriggered = false;
	}
    
    protected override void Start()
    {
        base.Start();
		Initialize();
    }
    
    public override void onStateChanged()
    {
        base.onStateChanged();
        
        if (State == eState.kActivating)
        {
            dragonBhvr = dragonFly.RequestOrbit(dragonFlyTarget, 2.5f);
        }
        else if (State == eState.kActivated)
        {
			InteractiveAssets_Disable();
            dragonFly.CancelRequest(dragonBhvr);
			if (cinematicAfterActivation)
			{
				cinematicAfterActivation.PlayCinema();
			}
			mTriggered = true;
			
			// Disable this gameobject to avoid hit detection!
			gameObject.SetActive(false);
        }
        else if (State == eState.kInactive)
        {
            dragonFly.CancelRequest(dragonBhvr);
			InteractiveAssets_Reset();
        }
    }
	
	private void InteractiveAssets_Disable()
	{
        for (int a = 0; a < interactiveAssets.Length; ++a)
        {
            interactiveAssets[a].StopEffect();
        }
	}
	
	private void InteractiveAssets_Reset()
	{
        for (int a = 0; a < interactiveAssets.Length; ++a)
        {
            interactiveAssets[a].Reset();
        }
	}
	#region implemented abstract members of ICheckPointSupport


	public virtual void OnCheckPointRestore ()
	{
		// A restore before any save treats the crank as untriggered.
		if(mCheckPointData.mSaved)
		{
			mTriggered = mCheckPointData.mTriggered;
		}
		else
		{
			mTriggered = false;
		}
		
		if (mTriggered == false)
		{
			// Reenable the gameobject because after activation it will be disabled!
			gameObject.SetActive(true);
			
			Reset();
		}
	}
	
	public virtual void OnCheckPointSave ()
	{
		mCheckPointData.mTriggered = mTriggered;
		mCheckPointData.mSaved = true;
	}


	/// <summary>
	/// Only rewinds the effects, the cinematic and the base state; reactivating the GameObject is
	/// left to OnCheckPointRestore.
	/// </summary>
	public override void Reset()
	{
		// Don't restart the object here, this will be controlled by the checkpoints!	
		InteractiveAssets_Reset();
		if (cinematicAfterActivation != null)
		{
			// resets the cinematic
			cinematicAfterActivation.Reset ();
		}
		
		base.Reset ();
	}

	#endregion
}
