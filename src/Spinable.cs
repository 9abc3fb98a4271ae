/*
 * Makes one full turn about the local X or Z axis when activated, then snaps back to its starting
 * rotation, fires a child dust effect and switches its collider off. The collider is enabled only
 * while the turn is under way, and any Player-tagged or CharacterController collider that enters
 * it then receives FallMessage. Update detects the start of the turn when the angle from the
 * original rotation passes angleThreshold, and the end when it falls back under it or topSpeed
 * seconds have elapsed. IsRotationComplete reports that the last turn ended.
 */
using UnityEngine;

public class Spinable : MonoBehaviour, IActivateable, ICheckPointSupport
{
	public enum RotationAxis
	{
		kXAxis = 0,
		kZAxis,
	}
	
	public bool bRotateOnAwake;
	public RotationAxis axis = RotationAxis.kXAxis;
	/// <summary>
	/// Seconds per full turn, not a rate: the angular speed is 360 / topSpeed degrees per second.
	/// </summary>
	public float topSpeed = 4;
	public float startSpeed = 0;
	public float accel = 0.5f;
	public int tileIndex = 0;

	private bool bRotate = false;
	private bool bRotationStarted = false;	
	private bool bRotationComplete = false;
	private bool bReverseRotation = false;
	
	private float currentSpeed;
	private float startTime;
	private float rotateTime;
    /// <summary>
    /// Degrees from the original rotation, used both to detect the turn starting and to detect it
    /// arriving home again.
    /// </summary>
    private float angleThreshold = 5f;
    
	private Quaternion originalRot;
	
    private AudioClipPlayer audioClipPlayer;
	
	private new Collider collider;

	private GameObject particleGo;
	
	effectInstanceManager mDustEffect;
	
    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        
        public bool bRotate;
        public float speed;
        public Quaternion orientation;
    }    
    
	public bool IsRotationComplete
	{
		get { return bRotationComplete; }
	}	
	
	public bool ReverseRotation
	{
		get { return bReverseRotation; }
		set { bReverseRotation = value;}
	}

	public float StartTime
	{
		get 
		{ 
			return startTime; 
		}
	}
	
	public float Speed
	{
		get { return topSpeed;}
		set { topSpeed = value;}
	}
	

	public int TileIndex
	{
		get { return tileIndex;}
	}
	
	protected virtual void Awake()
	{
		audioClipPlayer = new AudioClipPlayer();
		audioClipPlayer.Initialize(gameObject);
		
		originalRot = gameObject.transform.localRotation;
		
		// With topSpeed 4, 360 / 4 gives 90 degrees per second, so one turn takes about four
		// seconds.
		currentSpeed = 360 / topSpeed;
		
		currentSpeed = 360 / topSpeed;
		
		bRotationStarted = false;
		bRotationComplete = false;
		
		// find dust effect from children (only one child supported)
		mDustEffect = GetComponentInChildren<effectInstanceManager>();		

		collider = gameObject.GetComponent<Collider>();
		
		if( collider != null )
		{
			// Starts off, so nothing falls before the first turn begins.
			collider.enabled = false;
		}
	}
	
	protected virtual void Start ()
	{
		// activate if appropriate variable is set
		if(bRotateOnAwake == true)
		{
			Activate();
		}
	}
	
	public virtual void Update ()
	{
		if(bRotate == true)
		{
			// ReverseRotation flips only the sign, turning the same amount the other way.
			float orient = 1;
				
			if(bReverseRotation == true)
			{
				orient = -1;
			}
			
			float rotation = orient * currentSpeed * Time.deltaTime;
			
		
			if(axis == RotationAxis.kXAxis)
			{
				gameObject.transform.Rotate(Vector3.right, rotation);
			}
			else
			{
				gameObject.transform.Rotate(Vector3.forward, rotation);
			}

				
			// check for rotation complete
			float angle = Quaternion.Angle( originalRot, gameObject.transform.localRotation);
		
			if(bRotationStarted == false)
			{
				// catch commencement of rotation
				if(angle > angleThreshold)
				{
					bRotationStarted = true;
					
					if( collider != null )
					{
						collider.enabled = true;
					}

					// rotateTime marks when the turn passed the threshold; the time limit measures
					// from it, so a turn that never gets back within angleThreshold still ends
					// after topSpeed seconds.
					rotateTime = Time.time;
				}
			}
			else if(	angle <= angleThreshold 
						|| Time.time - rotateTime > topSpeed )
			{
				// catch rotation complete
				TriggerParticles();
								
				bRotationComplete = true;
				bRotationStarted = false;
				bRotate = false;
			
				// Snapping back removes the few degrees left short of a full turn, so the next
				// activation starts from the same pose.
				gameObject.transform.localRotation = originalRot;
				
				if( collider != null )
				{
					collider.enabled = false;
				}

			}
		}
	}
	
	private void TriggerParticles()
	{
		if( mDustEffect != null )
		{
			mDustEffect.Activate(false);
		}
	}
	
    public void Activate()
	{
		// in case a control has been disabled, re-enable it
		enabled = true;

		bRotate = true;
		bRotationStarted = false;
		bRotationComplete = false;
				
		// Recomputed from topSpeed, so a Speed change between activations takes effect on the next
		// turn.
		currentSpeed = 360 / topSpeed;
		startTime = Time.time;
		rotateTime = 0.0f;
		
		if(audioClipPlayer != null)
		{
            audioClipPlayer.Play();
		}
	}
	
    public void Deactivate()
	{
		if(audioClipPlayer != null)
		{
			audioClipPlayer.Stop();
		}
		
		gameObject.transform.localRotation = originalRot;
		bRotate = false;
		enabled = false;
		
		if( collider != null )
		{
			collider.enabled = false;
		}
	}
	
	protected void OnTriggerEnter(Collider other)
	{
		if( other.CompareTag("Player") || other is CharacterController )
		{
			other.SendMessage("FallMessage", SendMessageOptions.DontRequireReceiver);
		}
	}

    public void OnCheckPointRestore()
    {
        if( cpsd.bValid )
        {
            bRotate = cpsd.bRotate;
            currentSpeed = cpsd.speed;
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
        cpsd.speed = currentSpeed;
        cpsd.orientation = transform.localRotation;
    }
    

}
