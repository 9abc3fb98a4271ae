using UnityEngine;

/// <summary>
/// A rotating statue; it connects when its local yaw lies within 5 degrees of targetAngle and draws
/// a beam to the next connector.
/// </summary>
public class LightPuzzlePriestController : LightPuzzleConnector
{   
	public enum RotationDirection
	{
		kClockwise = 1,
		kAntiClockwise = -1
	}
	
    public float mRotationSpeed = 15.0f;                        // The rotation speed of the link.
    public RotationDirection mRotationDirection = RotationDirection.kClockwise;     // The direction the statue rotates in. 
    /// <summary>
    /// Captured in Start and restored by Reset on checkpoint restore.
    /// </summary>
    private Quaternion defaultOrientation = Quaternion.identity; //The default orientaiton of the statue
    public float targetAngle;
    public LightPuzzleConnector next;                                // The next link in the chain for the linecast
    private bool bRotate;                                       // Whether the link should rotate currently.
    
    private LineRenderer lineRenderer;
    public Transform start;
    private AudioManager mAudioManager;                         // The audio manager child in this object
    public GameObject onActivePSGameObject;                     // An object containing the particle system  when the statue is connected
    public GameObject onRotatePSGameObject;                     // An object containing the particle system when the statue is rotating
    private ParticleSystem onRotatePS;                          // The particle system when the statue is rotating
    private ParticleSystem[] onActivePS;                        // The particle system when the statue is connected
    public InteractiveEffectController interactiveAsset;        // An interactive asset attached to this statue

    #region Overrides
    /// <summary>
    /// After the base restores isActivated, an unsolved statue snaps back to its start pose while a
    /// solved one only relights its effects.
    /// </summary>
    public override void OnCheckPointRestore()
    {
        base.OnCheckPointRestore();
        if (!isActivated)
        {
            Reset();
        }
        else
        {
            TurnOnActiveParticleSystems();
        }
    }
    #endregion
    
    #region Inteface Methods
    public override void Reset ()
    {
        bRotate = false;
        transform.rotation = defaultOrientation;
        TurnOffActiveParticleSystems();   
        if (interactiveAsset != null)
        {
            interactiveAsset.Reset();
        }
    }
    #endregion
    #region Main Loop Methods
    private void Start()
    {
        bRotate = false;  
        defaultOrientation = transform.rotation;
        mAudioManager = gameObject.GetComponent<AudioManager>();
        
        if (onRotatePSGameObject != null)
        {
            onRotatePS = onRotatePSGameObject.GetComponentInChildren<ParticleSystem>();
        }
        if (onActivePSGameObject != null)
        {
            onActivePS = onActivePSGameObject.GetComponentsInChildren<ParticleSystem>();  
        }
        lineRenderer = gameObject.GetComponent<LineRenderer>();
    }
    
    public override bool IsConnected()
    {
        // Strictly within 5 degrees either side: with targetAngle 90 the yaw must be above 85 and
        // below 95. localEulerAngles.y lies in 0 to 360, so targets near 0 do not wrap.
        if (transform.localEulerAngles.y > targetAngle - 5)
        {
            if (transform.localEulerAngles.y < targetAngle + 5)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Activates the 'onActivePSGameObject' particle system 
    /// </summary>
    public void TurnOnActiveParticleSystems()
    {
        if (onActivePS != null)
        {
            for (int i = 0; i < onActivePS.Length; ++i)
            {
                onActivePS[i].enableEmission = true;
                onActivePS[i].Play(true);
            }
        }
    }
    /// <summary>
    /// Deactivates the 'onActivePSGameObject' particle system 
    /// </summary>
    public void TurnOffActiveParticleSystems()
    {
        if (onActivePS != null)
        {
            for (int i = 0; i < onActivePS.Length; ++i)
            {
                onActivePS[i].enableEmission = false;
                onActivePS[i].Clear(true);
                onActivePS[i].Stop(true);
            }
        }
    }
    
    #region Virtual Methods
    /// <summary>
    /// This is called when  this light puzzle statue connects to the previous one. 
    /// </summary>
    public override void OnActivated()
    {
        if (mAudioManager)
        {
            mAudioManager.PlayOneShot("sfx_LightPuzzleStatueActivate");
        }
        TurnOnActiveParticleSystems();
    }
    /// <summary>
    /// This is called when this light puzzle statue disconnects from the previous one.
    /// </summary>
    public override void OnDeactivated()
    {
        TurnOffActiveParticleSystems();
    }

    public override void Update()
    {
        base.Update();
        
        // Do default rotation if we're not connected
        float rotationSpeed = mRotationSpeed;
        
        // Rotate slowly to our target when connected
        if (IsConnected())
        {
            // Slows the turn to 2 degrees per second inside the window, making it easier for the
            // player to stop there.
            rotationSpeed = 2.0f;
        }
        
        // Rotate all the time left or right
        if (bRotate)
        {
            // The enum value of 1 or -1 sets the sign, giving degrees per second in that
            // direction.
            transform.Rotate(Vector3.up, (int) mRotationDirection * rotationSpeed * Time.deltaTime);
        }
        
        Vector3 start1 = start.position;
        Vector3 end1 = start.position;
        
        if (next != null && next.IsConnected())
        {
            end1 = next.targetPosition.position;
        }
        else if (next != null)
        {
            // Without a connected next link the beam aims toward the next link's target but at
            // three times the distance, overshooting it.
            end1 = start.position + (next.targetPosition.position-start.position) *3;
        }
        // While not activated both points sit at start, so no beam is visible.
        if (isActivated)
        {
            lineRenderer.SetPosition(0, start1);
            lineRenderer.SetPosition(1, end1);
        }
        else
        {
            lineRenderer.SetPosition(0, start1);
            lineRenderer.SetPosition(1, start1);
        }
        
    }
    #endregion
    /// <summary>
    /// Players the particle effect and starts rotation. Used in LightPuzzleButtonTrigger.cs 
    /// </summary>
    public void BeginRotation()
    {
        if (onRotatePS != null)
        {
            onRotatePS.Play();
        }
        // The turning sound only starts on the first call, so repeated calls while rotating do not
        // stack it.
        if (mAudioManager != null && !bRotate)
        {
            mAudioManager.PlayFrom("sfx_LightPuzzleStatueTurning", 0.0f);
        }
        
        if (interactiveAsset)
        {
            interactiveAsset.StartEffect();
        }
        
        bRotate = true;
    }
    
    /// <summary>
    /// Stops the particle effecg and ends rotation. Used in LightPuzzleButtonTrigger.cs
    /// </summary>
    public void EndRotation()
    {
        bRotate = false;  
        if(onRotatePS != null)
        {
            onRotatePS.Stop();
        }
        if (mAudioManager != null)
        {
            mAudioManager.StopLoopingSounds();
        }
        if (interactiveAsset)
        {
            interactiveAsset.StopEffect();
        }
    }
    #endregion
}
