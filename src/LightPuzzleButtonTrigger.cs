using UnityEngine;

/// <summary>
/// The collider acts as the trigger volume; DisableTrigger and EnableTrigger toggle it directly.
/// </summary>
[RequireComponent(typeof(Collider))]
public class LightPuzzleButtonTrigger : MonoBehaviour, IMustReset
{
    public LightPuzzlePriestController targetPriest; //The statue linked to this button    
    private ParticleSystem particleEffects; //Particle system while the trigger is active
    private CameraFollow cameraController;
    
    public Vector3 cameraOffset = new Vector3(5.0f, 0.0f, 0.0f);
    public float cameraZoom = 0.75f;
    #region Main Loop Methods
    protected void Start ()
    {
        particleEffects = gameObject.GetComponentInChildren<ParticleSystem>();
        cameraController = Camera.main.GetComponent<CameraFollow>();
    }
    #endregion
    
    #region Interface Function
    /// <summary>
    /// Re-enables the collider first, then runs Off so the camera and linked statue return to their
    /// idle state.
    /// </summary>
    public void Reset ()
    {
        EnableTrigger();
        Off ();
    }
    #endregion

    #region Collider Methods
    protected void OnTriggerEnter (Collider other)
    {
        if (other.CompareTag ("Player"))
        {
            On ();
        }
    }

    protected void OnTriggerExit (Collider other)
    {
        if (other.CompareTag ("Player"))
        {
            Off ();
        }
    }
    #endregion
    
    #region Public Methods
    /// <summary>
    /// Turns on the light trigger. Called by the collider but can be called in other scripts.
    /// </summary>
    public void On()
    {
        // Overrides the gameplay camera with this trigger's zoom and offset while the player
        // stands inside the volume.
        cameraController.SetMode(CameraFollow.eCameraMode.kGameplayOverride, cameraZoom);
        cameraController.SetOffset(cameraOffset);
        if (particleEffects != null)
        {
            particleEffects.Play ();
        }
        if (targetPriest != null)
        {
            targetPriest.BeginRotation ();
        }
    }

    /// <summary>
    /// Turns off the light trigger. Called by the collider but can be called in other scripts.
    /// </summary>
    public void Off()
    {
        // The camera is reset before action mode is set, and the offset cleared, undoing what On
        // applied.
        cameraController.SetMode(CameraFollow.eCameraMode.kReset, 1.1f);
        cameraController.SetMode(CameraFollow.eCameraMode.kAction, 1.1f);
        cameraController.SetOffset(Vector3.zero);
        if (particleEffects != null)
        {
            particleEffects.Stop ();
        }
        if (targetPriest != null)
        {
            targetPriest.EndRotation ();
        }
    }
    
    public void DisableTrigger()
    {
        // Off runs first so the statue stops turning and the camera is restored before the
        // collider stops sending exit events.
        Off();
        gameObject.GetComponent<Collider>().enabled = false;
    }
    public void EnableTrigger()
    {
        gameObject.GetComponent<Collider>().enabled = true;
    }
    #endregion
}
