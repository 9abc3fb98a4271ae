/*
 * Handles a one-way crank: while activating it lights its particle systems and asks the level's
 * dragonfly to orbit a target, and once activated it stops the linked effects, cancels the orbit,
 * optionally plays a cinematic, and hides itself. Going inactive cancels the orbit and turns the
 * particles off. Checkpoint save records whether the crank was finished, and restore reactivates
 * and resets it only if it was not.
 */
using UnityEngine;

public class NonReversingCrankController : SimpleStateMachine, ICheckPointSupport
{
	public GameObject dragonFlyTarget;
	public CinemaController cinematicAfterActivation;

	public InteractiveEffectController[] interactiveAssets;

	public GameObject onActivePSGameObject;

	// Private instance copied by reference from the onslaught singleton class.
	private dragonflyController dragonFly;
	/// <summary>
	/// Handle from RequestOrbit, kept so later states can cancel that orbit request.
	/// </summary>
	private dragonflyController.DFBehavior dragonBhvr;
	
	struct CheckPointData 
	{
		public bool mSaved;
		public bool mTriggered;
	};

	private bool mTriggered;
	private CheckPointData mCheckPointData;
    private ParticleSystem[] onActivePS;

    /// <summary>
    /// Runs from Start, so the dragonfly and particle list exist only after Start.
    /// </summary>
    private void Initialize() {
		dragonFly = Onslaught.Instance.ActiveChapter.DragonFly.GetComponent<dragonflyController> ();

		if (onActivePSGameObject != null) {
			onActivePS = onActivePSGameObject.GetComponentsInChildren<ParticleSystem> ();
		}

		mTriggered = false;
	}
	
	protected override void Start ()
    {
		base.Start ();
		Initialize ();
	}
	
	public override void onStateChanged( )
	{
		base.onStateChanged();
		
		if (State == eState.kActivating) 
		{
			TurnOnActiveParticleSystems();

			dragonBhvr = dragonFly.RequestOrbit(dragonFlyTarget, 2.5f); 
		}else if ( State == eState.kActivated ) 
		{

			InteractiveAssets_Disable();

			TurnOffActiveParticleSystems();
			dragonFly.CancelRequest(dragonBhvr);

			if (cinematicAfterActivation) {
				cinematicAfterActivation.PlayCinema();
			}
			
			mTriggered = true;

			// Deactivating the object keeps a finished crank out of play until a checkpoint
			// restore reactivates it.
			gameObject.SetActive( false );
		}
		else if ( State == eState.kInactive)
		{
			dragonFly.CancelRequest(dragonBhvr);
			TurnOffActiveParticleSystems();
		}
	}

	void InteractiveAssets_Disable ()
	{
		for(int i =0 ; i < interactiveAssets.Length ; i++)
		{
			interactiveAssets[i].StopEffect();
		}
	}
	
	void InteractiveAssets_Reset ()
	{
		for(int i =0 ; i < interactiveAssets.Length ; i++)
		{
			interactiveAssets[i].Reset();
		}
	}
	
	public virtual void OnCheckPointRestore()
	{
		// With no saved checkpoint the crank counts as untriggered and is always reset.
		if (mCheckPointData.mSaved) 
		{
			mTriggered = mCheckPointData.mTriggered;
		}
		else 
		{
			mTriggered 		= false;
		}
		
		// reset if we haven't already gone around
		if (!mTriggered)
		{
			// The object is re-enabled before Reset, since an activated crank hid itself.
			gameObject.SetActive( true );
			
			Reset();
		}
	}
	
	public virtual void OnCheckPointSave ()
	{
		mCheckPointData.mTriggered 	= mTriggered;
		mCheckPointData.mSaved 		= true;
	}
	
	public override void Reset ()
	{
        base.Reset ();
		
		InteractiveAssets_Reset ();
        TurnOffActiveParticleSystems();

        if (cinematicAfterActivation != null) {
            cinematicAfterActivation.Reset ();
        }
	}

    private void TurnOnActiveParticleSystems () {
        if (onActivePS != null) {
            for (int i = 0; i < onActivePS.Length; i++) {
                onActivePS[i].enableEmission = true;
                onActivePS[i].Play(true);
            }
        }
    }

    /// <summary>
    /// Emission is turned off and existing particles cleared before stopping, so nothing remains
    /// visible, children included.
    /// </summary>
    private void TurnOffActiveParticleSystems () {
        if (onActivePS != null) {
            for (int i = 0; i < onActivePS.Length; i++) {
                onActivePS[i].enableEmission = false;
                onActivePS[i].Clear(true);
                onActivePS[i].Stop(true);
            }
        }
    }
}
