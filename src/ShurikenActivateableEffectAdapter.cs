/*
 * Wraps a Shuriken ParticleSystem and the systems under it behind IActivateableEffect. Activate
 * enables emission and plays each system with its loop flag set. Deactivate stops them and, when
 * asked, clears live particles and disables emission.
 */
using UnityEngine;

public class ShurikenActivateableEffectAdapter : IActivateableEffect
{
	#region Attributes

	private ParticleSystem mShurikenParticleSystem;
	private ParticleSystem[] mChildren;
	
	#endregion
	
	#region Construction
	
	public ShurikenActivateableEffectAdapter( GameObject go )
	{
		// If the object has no ParticleSystem of its own, the root stays null and only the
		// children are driven; the null checks below allow for that.
		this.mShurikenParticleSystem = go.GetComponent<ParticleSystem>();
		this.mChildren = go.GetComponentsInChildren<ParticleSystem>();
	}
	
	public ShurikenActivateableEffectAdapter( ParticleSystem shurikenSystem )
	{
		this.mShurikenParticleSystem = shurikenSystem;
		this.mChildren = mShurikenParticleSystem.GetComponentsInChildren<ParticleSystem>();
	}
	
	#endregion
	
	#region IActivateableEffect implementation
	public void Activate( bool loop = false )
	{
		if (mShurikenParticleSystem != null)
		{
			mShurikenParticleSystem.enableEmission = true;
			
			mShurikenParticleSystem.Play(false); //we need to call play in case of looping effects
			// Passing false to Play, Stop and Clear acts on each system alone. The child array
			// covers the rest, and it includes the root because GetComponentsInChildren returns it
			// too.
			mShurikenParticleSystem.loop = loop;
		}
		
		if (mChildren != null)
		{
			for(int i=0; i < mChildren.Length; i++)
			{
				ParticleSystem child = mChildren[i];
				if (child == null)
					continue;
				child.enableEmission = true;
				
				child.Play(false);
				child.loop = loop;
			}
		}
	}

	public void Deactivate( bool clear = false )
	{
		if (mShurikenParticleSystem != null)
		{
			// Without clear, Stop lets existing particles finish while emission stays enabled for
			// the next Activate.
			mShurikenParticleSystem.Stop(false);
			
			if (clear) {
				mShurikenParticleSystem.Clear(false);
				mShurikenParticleSystem.enableEmission = false;
			}
		}
		
		if (mChildren != null)
		{
			for(int i=0; i < mChildren.Length; i++)
			{
				ParticleSystem child = mChildren[i];
				if (child != null)
				{
					child.Stop(false);
					
					if (clear) {
						child.Clear(false);
						child.enableEmission = false;
					}
				}
			}
		}
	}
	
	public void Detach()
	{
		// Reparents to the active chapter, or to the scene root if there is none.
		mShurikenParticleSystem.transform.parent = (Onslaught.Instance.ActiveChapter)?Onslaught.Instance.ActiveChapter.transform:null;
	}
	#endregion
}
