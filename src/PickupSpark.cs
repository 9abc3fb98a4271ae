/*
 * Plays one glow and spark burst from two child particle emitters. Start looks up the emitters
 * named Glow and Spark, emits once, then turns emission off at the end of the first frame.
 */
using System.Collections;
using UnityEngine;

public class PickupSpark : MonoBehaviour, IActivateableEffect
{
	private ParticleEmitter mGlowEmitter;
	private ParticleEmitter mSparkEmitter;
	
	private IEnumerator Start()
	{
		mGlowEmitter = transform.FindChild( "Glow" ).gameObject.GetComponent<ParticleEmitter>();
		
		if ( !mGlowEmitter )
		{
			Debug.LogError("PickupSpark instance failed to locate 'Glow' child emitter");
		}
		
		mSparkEmitter = transform.FindChild( "Spark" ).gameObject.GetComponent<ParticleEmitter>();
		
		if ( !mSparkEmitter )
		{
			Debug.LogError("PickupSpark instance failed to locate 'Spark' child emitter");
		}
		
		Activate(false);
		yield return new WaitForEndOfFrame();
		Deactivate(true);
	}
	
	/// <summary>
	/// Emits a single burst from each emitter that was found.
	/// </summary>
	public void Activate( bool loop = false )
	{
		if ( mGlowEmitter )
		{
			mGlowEmitter.Emit();
		}

		if ( mSparkEmitter )
		{
			mSparkEmitter.Emit();
		}
	}
	
	/// <summary>
	/// Turns off continuous emission on each emitter that was found.
	/// </summary>
	public void Deactivate( bool clear = false )
	{
		if ( mGlowEmitter )
		{
			mGlowEmitter.emit = false;
		}
		
		if ( mSparkEmitter )
		{
			mSparkEmitter.emit = false;
		}
	}
	
	public void Detach()
	{
	}
	
}
