/*
 * Wraps a legacy ParticleEmitter and the emitters under it behind IActivateableEffect, so callers
 * start, stop and detach it through the same interface as the Shuriken adapter.
 */
using UnityEngine;

public class LegacyActivateableEffectAdapter : IActivateableEffect
{
	#region Attributes
	
	private ParticleEmitter mLegacyParticleSystem;
	private ParticleEmitter[] mChildren;
	
	#endregion
	
	#region Construction
	
	public LegacyActivateableEffectAdapter(ParticleEmitter legacySystem)
	{
		this.mLegacyParticleSystem = legacySystem;
		// GetComponentsInChildren also returns the emitter on the object itself, so the loops
		// below cover the root as well.
		this.mChildren = mLegacyParticleSystem.GetComponentsInChildren<ParticleEmitter>();
	}
	
	#endregion
	
	#region IActivateableEffect implementation

	public void Activate( bool loop = false)
	{
		// Emit gives a one-shot burst. Setting emit keeps the emitter spawning continuously, which
		// only looping use needs.
		mLegacyParticleSystem.Emit();
		
		if (loop)
		{
			mLegacyParticleSystem.emit = true;
		}
		
		if (mChildren != null)
		{
			for(int i=0; i < mChildren.Length; i++)
			{
				ParticleEmitter child = mChildren[i];
				if (child == null)
					continue;
				child.enabled = true;
				child.Emit();
				
				if (loop)
				{
					child.emit = true;
				}
			}
		}
	}


	public void Deactivate( bool clear = false )
	{
		mLegacyParticleSystem.emit = false;
		
		if (clear) {
			// Clearing removes particles already alive; without it they finish their lifetime
			// after emission stops.
			mLegacyParticleSystem.ClearParticles();
		}
		
		if (mChildren != null)
		{
			for(int i=0; i < mChildren.Length; i++)
			{
				ParticleEmitter child = mChildren[i];
				if (child == null)
					continue;
				child.emit = false;
				
				if (clear) {
					child.ClearParticles();
				}
			}
		}
	}
	
	public void Detach()
	{
		// Reparents to the active chapter, or to the scene root when there is none, so the effect
		// stops following its attach point.
		mLegacyParticleSystem.transform.parent = (Onslaught.Instance.ActiveChapter)?Onslaught.Instance.ActiveChapter.transform:null;
	}
	#endregion
}
