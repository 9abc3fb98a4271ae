/*
 * Spins the object about its local up axis while active, easing the speed toward a target.
 * Activate sets the target to speed and restarts the easing clock; Deactivate sets the target to
 * zero, and Update disables the component once both speeds reach zero. Checkpoints store whether
 * it was spinning, the speed setting and the local rotation.
 */
using UnityEngine;

public class Rotatable : MonoBehaviour, IActivateable, ICheckPointSupport
{
	public enum RotationDirection
	{
		/// <summary>
		/// The enum values are used as sign multipliers on the speed in Update.
		/// </summary>
		kClockwise = 1,
		kAntiClockwise = -1,
	}
	
	public bool bRotateOnAwake;
	public float speed = 20;
	
	// settings for rotating
	public RotationDirection direction = RotationDirection.kClockwise;
	
	private bool bRotate;
	
    private float currentSpeed;
	private float targetSpeed;
	public  float easeInOut = 0.001f;
	private float startTime;
    
    private AudioClipPlayer audioClipPlayer;

    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        
        public bool bRotate;
        public float speed;
        public Quaternion orientation;
    }    
    
	protected virtual void Start ()
	{
        audioClipPlayer = new AudioClipPlayer();
        audioClipPlayer.Initialize(gameObject);
		
        // activate if appropriate variable is set
		currentSpeed = speed;
		
		if(bRotateOnAwake == true)
		{
			Activate();
		}
	}
	
	public virtual void Update ()
	{
		if(bRotate == true)
		{
			// SmoothStep clamps its factor, so the speed reaches the target once easeInOut seconds
			// have passed; with easeInOut 0.5, a quarter second after Activate the factor is 0.5,
			// and in that frame the speed moves halfway from its current value toward the target.
			currentSpeed = Mathf.SmoothStep(currentSpeed, targetSpeed, (Time.time - startTime) / easeInOut);
				
			gameObject.transform.Rotate(Vector3.up, ((int)direction * currentSpeed) * Time.deltaTime);
			
			// Both speeds must be at or below float.Epsilon, so a spin still easing up from zero
			// keeps running.
			if (currentSpeed <= float.Epsilon && targetSpeed <= float.Epsilon)
			{
				bRotate = false;
				enabled = false;
			}
		}
	}
	
    public void Activate()
	{
		// in case a control has been disabled, re-enable it
		enabled = true;
		bRotate = true;
		targetSpeed = speed;
		startTime = Time.time;
		
		
        if(audioClipPlayer != null)
        {
            audioClipPlayer.Play();
        }
	}
    
    public void Deactivate()
	{
		targetSpeed = 0.0f;
        
        if(audioClipPlayer != null)
        {
            audioClipPlayer.Stop();
        }
	}
	
    public void OnCheckPointRestore()
    {
        if( cpsd.bValid )
        {
            bRotate = cpsd.bRotate;
            speed = cpsd.speed;
            transform.localRotation = cpsd.orientation;
        }

        if( bRotate )
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }
    
    public void OnCheckPointSave()
    {
        cpsd.bValid = true;
        
        cpsd.bRotate = bRotate;
        cpsd.speed = speed;
        cpsd.orientation = transform.localRotation;
    }
    

}
