using UnityEngine;
using System.Collections;

public class RandomizedToggler : MonoBehaviour {

	private IActivateable target;

	public FloatRangeBucket inactiveTime;
	public FloatRangeBucket activeTime;
	public bool bAutoStart = true;

	// Use this for initialization
	void Start () 
	{
	  	// Without an activateable target the loop is never started.
	  	target = ActivateableGameObject.GetActivateable(gameObject);
	 	if(bAutoStart) Begin();
	}

	void Begin()
	{
		if(target!=null) StartCoroutine("Loop");
	}
	
	/// <summary>
	/// Runs until the object is disabled or destroyed; each phase length is drawn from its own
	/// bucket range.
	/// </summary>
	IEnumerator Loop()
	{
		while(true)
		{	
			// Activate
			target.Activate();
			
			// Wait a random amount of time
			yield return new WaitForSeconds(activeTime.Pick());

			// Deactivate
			target.Deactivate();

			// Wait a random amount of time
			yield return new WaitForSeconds(inactiveTime.Pick());
		}
	}

}
