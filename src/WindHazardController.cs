/*
 * Drives a wind hazard: while a Player-tagged collider stays in the trigger it is sent a
 * PushMessage with the wind zone's forward direction scaled by mPower, and on exit a zero push.
 * The wind zone is found by its component name, so its radius, strength, turbulence and pulse
 * settings are reached through reflection on accessor methods. Activate and Deactivate flip the
 * active flag, show or hide child and grandchild renderers, and forward to onActivated; Start must
 * run first to resolve the wind zone type and initialize onActivated.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(CapsuleCollider))] 
public class WindHazardController : MonoBehaviour 
{		
    /// <summary>
    /// Public, but overwritten in Start by the component named "Wind Zone" on this object, or null
    /// if there is none.
    /// </summary>
    public Component mWindZone;
    private Type mWindZoneType;

	public float mRadius;
	public float mMain;
	public float mTurbulence;
	public float mPulseMagnitude;
	public float mPulseFrequency;
	
	public ActivateableGameObjects onActivated;
	
	public bool mIsActive = false;
	public bool IsActive 
	{
		get { return mIsActive; }
		set { mIsActive = value; }
	}
 
	public float Radius 
    {
        get { return (float)GetWindZoneValue("get_radius"); }
        set { SetWindZoneValue("set_radius", value); }
    }
 
    public float WindMain 
    {
        get { return (float)GetWindZoneValue("get_windMain"); }
        set { SetWindZoneValue("set_windMain", value); }
    }

    public float Turbulence 
	{
        get { return (float)GetWindZoneValue("get_windTurbulence"); }
        set { SetWindZoneValue("set_windTurbulence", value); }
    }
 
    public float PulseMagnitude 
    {
        get { return (float)GetWindZoneValue("get_windPulseMagnitude"); }
        set { SetWindZoneValue("set_windPulseMagnitude", value); }
    }
 
    public float PulseFrequency 
    {
        get { return (float)GetWindZoneValue("get_windPulseFrequency"); }
        set { SetWindZoneValue("set_windPulseFrequency", value); }
    }
    
	/// <summary>
	/// Force multiplier; the setter only caps it at 1, so 1.5 becomes 1 while -2 stays -2, and
	/// writing the public field skips the cap.
	/// </summary>
	public float mPower = 1f;
	public float Power 
	{
        set { mPower = Mathf.Min(1.0f, value); }
        get { return mPower; }
    }

	private void Start () 
	{
        //find the object with the WindZone component
        mWindZone = transform.GetComponent("Wind Zone");
        //if no WindZone is found
        if (mWindZone == null)
        {
            Debug.LogWarning("Unity currently has no way to access Wind Zone component! Sorry...");
        }
        else
        {
            Debug.Log("Found Wind Zone Component");
            //initialize the Type
            mWindZoneType = mWindZone.GetType();
        }

		onActivated.Initialize();
		IsActive = true;
	}

	public void OnTriggerStay (Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// An inactive hazard still sends Vector3.zero on each call instead of sending nothing.
			Vector3 force = IsActive ? GetWindZoneForce() * mPower : Vector3.zero;
			other.SendMessage("PushMessage", force, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnTriggerExit (Collider other) 
	{
		if (other.CompareTag("Player"))
		{
			Vector3 force = Vector3.zero;
			other.SendMessage("PushMessage", force, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Reused by every SetWindZoneValue call, so each set passes its single boxed float without
	/// allocating a new array.
	/// </summary>
	private object[] mWindZoneArgs = new object[1];
	
    private object GetWindZoneValue(string name) 
    {		
        // Property getters compile to public instance methods named get_X, so InvokeMember with
        // InvokeMethod reaches them by that name.
        return mWindZoneType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, mWindZone, null);
    }
 
	private void SetWindZoneValue(string name, float value) 
	{
		mWindZoneArgs[0] = value;
		mWindZoneType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, mWindZone, mWindZoneArgs);
	}
	
	private Vector3 GetWindZoneForce()
	{
        // Only a direction is used: the wind zone's unit forward vector, or this object's own
        // forward when no wind zone was found, so the push ignores the wind zone's strength
        // settings.
        return (mWindZone != null) ? mWindZone.transform.forward : transform.forward;
	}
	
	public void Activate () 
	{
		mIsActive = true;
		
		// Make first layer active.
		DrawChildren( true );

		onActivated.Activate();
	}
		
	public void Deactivate () 
	{		
		mIsActive = false;				

		// Make first layer inactive.
		DrawChildren( false );
		
		onActivated.Deactivate();
	}
	
	// Displays effect objects
	private void DrawChildren( bool on = true )
	{		
		// Walks two levels only, direct children and their children; deeper descendants keep their
		// renderer state.
		int children = gameObject.transform.childCount;
		for (int i = 0; i < children; i++) 
		{		    
  	        Transform childTransform = gameObject.transform.GetChild(i);
	        GameObject childObject = childTransform.gameObject;
	        
	        if ( null != childObject )
	        {
	            if ( null != childObject.renderer )
	            {
	                childObject.renderer.enabled = on;
	            }
	            
	            // Now go through the first level of children as some the effects are nested in a parent group and show/hide flags don't get inherited.
	            int grandchildren = childObject.transform.childCount;
	            if ( grandchildren > 0 )
	            {
	                for (int j = 0; j < grandchildren; j++) 
                    {                       
                        Transform grandchildTransform = childObject.transform.GetChild(j);
                        GameObject gameObjectChild = grandchildTransform.gameObject;
                                               
                        if ( null != gameObjectChild )
                        {
                            if ( null !=  gameObjectChild.renderer )
                            {
                                gameObjectChild.renderer.enabled = on;
                            }
                        } 
                    }
	            }
	        }
		}
	}
}
