/*
 * Cycles a wind hazard on and off forever with two coroutines that start each other, each waiting
 * for the next duration from enableDisableSequence.
 */
using UnityEngine;
using System.Collections;

public class WindTurbineController : MonoBehaviour 
{
	public float[] enableDisableSequence;
	private int enabledDisabledIndex = 0; // Do not set this value in the inspector..
	
	public WindHazardController mWindHazardController;
	
	public void Start()
	{
		if (mWindHazardController==null) {
			Debug.LogError ("WindTurbineController needs at least one WindHazardController! Please fix!");
		}
		StartCoroutine("Activate");
	}
	
	private float NextInSequence () 
	{
		float next  = 0f;
		if (enableDisableSequence.Length > 0)
		{
			next  = enableDisableSequence[enabledDisabledIndex];
			// Index wraps, so {2, 3} gives on 2 s, off 3 s, repeating; an empty array gives zero
			// waits.
			enabledDisabledIndex = (enabledDisabledIndex + 1) % enableDisableSequence.Length;
		} 
		return next;
	}
	
	private IEnumerator Activate () 
	{
		mWindHazardController.Activate();		
		yield return new WaitForSeconds ( NextInSequence() );
		StartCoroutine("Deactivate");
	}
		
	private IEnumerator Deactivate () 
	{
		mWindHazardController.Deactivate();		
		yield return new WaitForSeconds ( NextInSequence() );
		StartCoroutine("Activate");
	}
}
