/*
 * Pulses the rim colour and rim power of every material under this object while the effect runs.
 * Start calls Reset and wraps each renderer material in a BuffMaterial that records the shader
 * defaults. Update advances the effect clock only while the effect is activated, the object is
 * visible and the object is within 20 units of the player. It then pushes a 0–1 pulse into the
 * materials. StopEffect restores the recorded defaults, and Reset reapplies mAutoStart.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractiveEffectController : MonoBehaviour, IMustReset
{	
	public Color mEffectColor = new Color(1.0f, 1.0f, 1.0f);
	
	public float mMinEffectLevel = 0.0f;
	public float mMaxEffectLevel = 1.0f;

	private bool mEffectActivated = false;
	private float mEffectTime = 0f;
	
	private List<BuffMaterial> mBuffMaterials = null;
	
	public bool mAutoStart = true;
	
	private bool mPaused = false;

	// Active distance is squared for performance consideration
	private float mActiveDistanceSqrd = 400f;

	//BEGIN Behavior Adjustments for Optimization
	private Transform mTransform;
	//END Behavior Adjustments for Optimization

	public void StartEffect()
	{
		mEffectActivated = true;
		mEffectTime = 0f;
	}
	
	public void StopEffect()
	{
		// Must only be called after Start, because the list is created there.
		foreach(BuffMaterial mat in mBuffMaterials)
		{
			mat.RevertMaterialValues();
		}
		
		mEffectActivated = false;
		mEffectTime = 0f;
	}
	
	public void Reset()
	{
		if(mAutoStart)
		{
			mEffectActivated = true;
		}
		else
		{
			mEffectActivated = false;
		}
		
		mEffectTime = 0f;
	}
	
	protected void Start()
	{
		Reset();
		mTransform = transform;

		// Process all renderers for materials.
		mBuffMaterials = new List<BuffMaterial>();
		Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			// Renderer.materials returns this renderer's own material instances, so the changes
			// affect only this object.
			foreach(Material material in renderer.materials)
			{
				BuffMaterial buffMat = new BuffMaterial(material);
				mBuffMaterials.Add(buffMat);
			}
		}
	}
	
	protected void Update()
	{
		if(mEffectActivated && !mPaused)
		{
			//BEGIN Behavior Adjustments for Optimization
			if((mTransform.position - Onslaught.Instance.ActiveChapter.Player.transform.position).sqrMagnitude < mActiveDistanceSqrd)
			{
				mEffectTime += Time.deltaTime;
				UpdateMaterialProperties();
			}
			//END Behavior Adjustments for Optimization
		}
	}
	
	private void OnBecameVisible()
	{
		mPaused = false;
	}

	private void OnBecameInvisible()
	{
		mPaused = true;
	}

	private void UpdateMaterialProperties()
	{
		float maxTime = 1.5f;
		// The pulse period is 1.5 s. At mEffectTime 2.25: currTime is 0.75, phase 0.5, angle π,
		// and t = 0.5 + 0.5 = 1, the peak. At 0 or 1.5, t is 0.
		float currTime = Mathf.Repeat(mEffectTime, maxTime);
		float phase = currTime / maxTime;
		float angle = phase * Mathf.PI * 2;
		float t = 0.5f - Mathf.Cos(angle) / 2;
		
		if(mBuffMaterials != null)
		{
			for(int i = 0; i < mBuffMaterials.Count; ++i)
			{
				BuffMaterial buffMat = mBuffMaterials[i];
				buffMat.RimColor = mEffectColor;
				buffMat.RimPower = 1f;
				buffMat.MinEffectLevel = mMinEffectLevel;
				buffMat.MaxEffectLevel = mMaxEffectLevel;
				buffMat.SetMaterialValues(t);
			}
		}
	}
	
	/// <summary>
	/// Remembers one material's rim defaults and drives those properties between the default and a
	/// target value.
	/// </summary>
	public class BuffMaterial
	{
		private Material mMaterial = null;
		
		private bool mHasRimColor = false;
		private Color mRimColorDefault = new Color(0f, 0f, 0f);
		private Color mRimColor = new Color(0f, 0f, 0f);
		
		private bool mHasRimPower = false;
		private float mRimPowerDefault = 0f;
		private float mRimPower = 0f;
		
		private float mMinEffectLevel = 0f;
		private float mMaxEffectLevel = 1f;
		
		public BuffMaterial(Material material)
		{
			mMaterial = material;
			SaveDefaultPropertyValues();
		}

		public Color RimColor
		{
			get { return mRimColor; }
			set { mRimColor = value; }
		}
		
		public float RimPower
		{
			get { return mRimPower; }
			set { mRimPower = value; }
		}
		
		public float MinEffectLevel
		{ 
			get { return mMinEffectLevel; }
			set { mMinEffectLevel = value; }
		}
		
		public float MaxEffectLevel
		{ 
			get { return mMaxEffectLevel; }
			set { mMaxEffectLevel = value; }
		}

		public void SetMaterialValues(float phase)
		{
			if(mMaterial != null)
			{
				if(mHasRimColor)
				{
					mMaterial.SetColor("_RimColor", mRimColor);
				}
				
				if(mHasRimPower)
				{
					// Example: default 2, target 1, levels 0 and 1 give a range from 2 down to 1;
					// phase 0.5 sets 1.5.
					float minRimPower = Mathf.Lerp(mRimPowerDefault, mRimPower, mMinEffectLevel);
					float maxRimPower = Mathf.Lerp(mRimPowerDefault, mRimPower, mMaxEffectLevel);
					float newRimPower = Mathf.Lerp(minRimPower, maxRimPower, phase);
					
					mMaterial.SetFloat("_RimPower", newRimPower);
				}
			}
		}
		
		public void RevertMaterialValues()
		{
			if(mMaterial != null)
			{
				if(mHasRimColor)
				{
					mMaterial.SetColor("_RimColor", mRimColorDefault);
				}
				
				if(mHasRimPower)
				{
					mMaterial.SetFloat("_RimPower", mRimPowerDefault);
				}
			}
		}
		
		private void SaveDefaultPropertyValues()
		{
			if(mMaterial != null)
			{
				// Only properties the shader has are flagged, so properties it lacks are never set
				// or reverted.
				if(mMaterial.HasProperty("_RimColor"))
				{
					mHasRimColor = true;
					mRimColorDefault = mMaterial.GetColor("_RimColor");
				}
				
				if(mMaterial.HasProperty("_RimPower"))
				{
					mHasRimPower = true;
					mRimPowerDefault = mMaterial.GetFloat("_RimPower");
				}
			}
		}
	}
}
