/*
 * Pulses a rim-light tint over every material under this object. Awake wraps each renderer
 * material in a BuffMaterial that remembers its default _RimColor and _RimPower. While the effect
 * is active, Update advances a timer and pushes a colour and a swinging rim power to each
 * material, and StopEffect writes the defaults back. Reset, also run from Awake, only sets the
 * active flag from mAutoStart and zeroes the timer; it touches no material.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyBuffEffectController : MonoBehaviour, IMustReset
{
	public Color mEffectColor = new Color(1.0f, 1.0f, 1.0f);
	/// <summary>
	/// A value of zero or less means the effect runs until StopEffect is called.
	/// </summary>
	public float mEffectDuration = 0.0f;
	public float mMinEffectLevel;
	public float mMaxEffectLevel;
	public bool mAutoStart;
	
    private bool mEffectActivated;
    private float mEffectTime;
	private List<BuffMaterial> mBuffMaterials;
	
	public void StartEffect(float duration, Color effectColor, float minEffectLevel, float maxEffectLevel)
	{
		mEffectActivated = true;
		mEffectTime = 0.0f;
		mEffectDuration = duration;
		mEffectColor = effectColor;
		mMinEffectLevel = minEffectLevel;
		mMaxEffectLevel = maxEffectLevel;
	}
	
	public void StopEffect()
	{
		foreach (BuffMaterial mat in mBuffMaterials)
		{
			mat.RevertMaterialValues();
		}
		
		mEffectActivated = false;
		mEffectTime = 0.0f;
	}
	
	public void Reset()
	{
		if (mAutoStart)
			mEffectActivated = true;
		else
			mEffectActivated = false;
		
		mEffectTime = 0.0f;
	}
	
	protected void Awake()
	{
		Reset();
		
		mBuffMaterials = new List<BuffMaterial>();
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in renderers)
		{
			// Renderer.materials gives the renderer its own material instances, so the pulse does
			// not change shared materials.
			foreach (Material material in rend.materials)
			{
				BuffMaterial buffMaterial = new BuffMaterial(material);
				mBuffMaterials.Add(buffMaterial);
			}
		}
	}
	
	protected void Start()
	{
	}
	
	protected void Update()
	{
		if (mEffectActivated)
		{
			mEffectTime += Time.deltaTime;
			
			if (mEffectDuration > 0.0f && mEffectTime > mEffectDuration)
				StopEffect();
			else
				UpdateMaterialProperties();
		}
	}
	
	private void UpdateMaterialProperties()
	{
		float period = 1.5f;
		// Phase goes from 0 to 1 and back once every 1.5 seconds: 0 at 0 s, 0.5 at 0.375 s, 1 at
		// 0.75 s.
		float t = Mathf.Repeat(mEffectTime, period) / period;
		float angle = t * Mathf.PI * 2.0f;
		float phase = 0.5f - Mathf.Cos(angle) / 2.0f;
		
		for (int i = 0; i < mBuffMaterials.Count; i++)
		{
			BuffMaterial mat = mBuffMaterials[i];
			mat.RimColor = mEffectColor;
			// The target rim power is fixed at 1 for every material.
			mat.RimPower = 1.0f;
			mat.MinEffectLevel = mMinEffectLevel;
			mat.MaxEffectLevel = mMaxEffectLevel;
			mat.SetMaterialValues(phase);
		}
	}
	
	public class BuffMaterial
	{
		private Material mMaterial;
		
		private bool mHasRimColor;
		private Color mRimColorDefault;
		private Color mRimColor;
		
		private bool mHasRimPower;
		private float mRimPowerDefault;
		private float mRimPower;
		
		private float mMinEffectLevel;
		private float mMaxEffectLevel;
		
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
		
		public BuffMaterial(Material material)
		{
			mMaterial = material;
			SaveDefaultPropertyValues();
		}
		
		public void SetMaterialValues(float phase)
		{
			if (mMaterial != null)
			{
				if (mHasRimColor)
				{
					mMaterial.SetColor("_RimColor", mRimColor);
				}
				
				if (mHasRimPower)
				{
					// The min and max levels pick two points between the default and target rim
					// power, and phase moves between them. For example, default 4, target 1,
					// levels 0 and 1, and phase 0.5 give lo 4, hi 1 and f 2.5.
					float lo = Mathf.Lerp (mRimPowerDefault, mRimPower, mMinEffectLevel);
					float hi = Mathf.Lerp (mRimPowerDefault, mRimPower, mMaxEffectLevel);
					float f = Mathf.Lerp (lo, hi, phase);
					mMaterial.SetFloat("_RimPower", f);
				}	
			}
		}
		
		public void RevertMaterialValues()
		{
			if (mMaterial != null)
			{
				if (mHasRimColor)
				{
					mMaterial.SetColor("_RimColor", mRimColorDefault);
				}
				
				if (mHasRimPower)
				{
					mMaterial.SetFloat("_RimPower", mRimPowerDefault);
				}
			}
		}
		
		private void SaveDefaultPropertyValues()
		{
			if (mMaterial != null)
			{
				// Properties the shader lacks are never written, neither while pulsing nor on
				// revert.
				if (mMaterial.HasProperty("_RimColor"))
				{
					mHasRimColor = true;
					mRimColorDefault = mMaterial.GetColor("_RimColor");
				}
				
				if (mMaterial.HasProperty("_RimPower"))
				{
					mHasRimPower = true;
					mRimPowerDefault = mMaterial.GetFloat("_RimPower");
				}
			}
		}
	}
}
