/*
 * Runs a particle effect made of the ParticleSystem and legacy ParticleEmitter components under
 * this object. Awake collects them, Start reparents configured child transforms onto named points
 * under the parent, Activate plays them and Deactivate stops them. Update adds up active time and,
 * once IsPlaying finds nothing left, calls Deactivate(true), which hides the object, disables this
 * component and fires the deactivate listener. Subclasses hook in through the virtual On* methods.
 * Each listener property holds a single delegate and replaces any earlier one.
 */
using UnityEngine;

public class effectInstanceManager : MonoBehaviour, IActivateableEffect
{
	public delegate void OnActivateCallback( effectInstanceManager manager );
	public delegate void OnDeactivateCallback( effectInstanceManager manager );
	public delegate void OnDetachCallback( effectInstanceManager manager );

	OnActivateCallback mOnActivateListener;
	OnDeactivateCallback mOnDeactivateListener;
	OnDetachCallback mOnDetachListener;

	ParticleEmitter[] mLegacyParticleSystems;
	ParticleSystem[] mParticleSystems;

	/// <summary>
	/// Set by Activate when legacy emitters exist and cleared only by Deactivate(true). It lets
	/// IsPlaying treat the emitters as running.
	/// </summary>
	bool mLegacyParticleStarted = false;
	public float mLegacyParticleEmitDuration = 1.0f;
	bool mLoop;
	bool mDeactivating;
	bool mDetached;

	public OnActivateCallback OnActivateListener { set { mOnActivateListener = value; } }
	public OnDeactivateCallback OnDeactivateListener { set { mOnDeactivateListener = value; } }
	public OnDetachCallback OnDetachListener { set { mOnDetachListener = value; } }

	public bool IsDetached { get { return mDetached; } }

	/// <summary>
	/// Seconds since the last Activate, reset there and added to in Update; IsPlaying compares it
	/// with mLegacyParticleEmitDuration.
	/// </summary>
	protected float mActiveTimeLapsed = 0;
	
	public bool IsActive { get { return IsPlaying(); } }
	public bool Loop { get { return mLoop; } }

	[System.Serializable]
	public class AttachEffectToPoint
	{
		public Transform mEffectTransform;
		public string mAttachPointName;
	}

	public AttachEffectToPoint[] mAttachEffectsToPoints;

	void Awake()
	{
		OnAwake();
		mParticleSystems = GetComponentsInChildren<ParticleSystem>();
		mLegacyParticleSystems = GetComponentsInChildren<ParticleEmitter>();

		// loops only if all of the particle systems are looping
		for(int i = 0; i < mParticleSystems.Length; i++)
		{
			// The last checked value wins and the loop stops at the first false. For flags true,
			// false, true, mLoop ends false at i = 1. With no systems it stays false, and Activate
			// overwrites it with its argument anyway.
			mLoop = mParticleSystems[i].loop;
			if(!mLoop)
			{
				break;
			}
		}
	}

	void Start()
	{
		if(mAttachEffectsToPoints != null)
		{
			for(int i = 0; i < mAttachEffectsToPoints.Length; i++)
			{
				if(mAttachEffectsToPoints[i].mAttachPointName == null)
				{
					Debug.LogError("Attach Point name not set in the AttachEffectsToPoints list!");
				}

				if(mAttachEffectsToPoints[i].mEffectTransform == null)
				{
					Debug.LogError("Effect not set in the AttachEffectsToPoints list!");
				}

				Transform effectTransform = mAttachEffectsToPoints[i].mEffectTransform;
				string attachPointName = mAttachEffectsToPoints[i].mAttachPointName;

				// Skipped when the effect transform already has the attach point's name.
				if(effectTransform.name.CompareTo(attachPointName) != 0)
				{
					bool pointFound = false;

					// Searches every transform under the parent, this effect included, and the
					// first name match wins; the object needs a parent here.
					Transform[] components = transform.parent.GetComponentsInChildren<Transform>();
					foreach(Transform t in components)
					{
						if(t.name.CompareTo(attachPointName) == 0)
						{
							// Setting parent keeps the world pose, so the local offsets are saved
							// and restored to keep them relative to the new point.
							Vector3 localPosition = effectTransform.localPosition;
							Quaternion localRotation = effectTransform.localRotation;
							effectTransform.parent = t;
							effectTransform.localPosition = localPosition;
							effectTransform.localRotation = localRotation;
							pointFound = true;
							break;
						}
					}

					if(pointFound == false)
					{
						Debug.LogError(string.Format("Couldn't locate effect attach point '{0}", attachPointName));
					}
				}
			}
		}

		OnStart();
	}

	public void Activate( bool loop = false )
	{
		enabled = true;
		mDeactivating = false;
		mDetached = false;
		mLoop = loop;
		mActiveTimeLapsed = 0;

		gameObject.SetActive( true );

		if( mParticleSystems != null && mParticleSystems.Length > 0 )
		{
			for( int i = 0; i < mParticleSystems.Length; ++i )
			{
				mParticleSystems[ i ].gameObject.SetActive( true );
				// Passing false plays only this system; child systems are already in the array
				// from GetComponentsInChildren.
				mParticleSystems[ i ].Play( false );
				mParticleSystems[ i ].loop = mLoop;
			}
		}

		if( mLegacyParticleSystems != null && mLegacyParticleSystems.Length > 0 )
		{
			for(int i = 0; i < mLegacyParticleSystems.Length; i++)
			{
				mLegacyParticleSystems[i].gameObject.SetActive(true);
				mLegacyParticleSystems[i].enabled = true;
				mLegacyParticleSystems[i].ClearParticles();
				// Emit gives an immediate burst, and setting emit keeps emission going until
				// Deactivate turns it off.
				mLegacyParticleSystems[i].Emit();
				mLegacyParticleSystems[i].emit = true;
			}

			mLegacyParticleStarted = true;
		}

		OnActivate();

		if( mOnActivateListener != null )
			mOnActivateListener( this );
	}

	public void Deactivate( bool clear = false )
	{
		mDeactivating = true;

		if( mParticleSystems != null && mParticleSystems.Length > 0 )
		{
			for( int i = 0; i < mParticleSystems.Length; ++i )
			{
				// Without clear, live particles are left to die out. IsPlaying stays true until
				// particleCount reaches 0, and then Update calls Deactivate(true).
				mParticleSystems[ i ].Stop( false );

				if( clear )
				{
					mParticleSystems[ i ].Clear( false );

					mParticleSystems[ i ].gameObject.SetActive( false );
				}
			}
		}

		if(mLegacyParticleSystems != null && mLegacyParticleSystems.Length > 0)
		{
			for(int i = 0; i < mLegacyParticleSystems.Length; i++)
			{
				mLegacyParticleSystems[i].emit = false;
				mLegacyParticleSystems[i].enabled = false;
				mLegacyParticleSystems[i].ClearParticles();
				mLegacyParticleSystems[i].gameObject.SetActive(false);
			}
		}

		// Only the clearing path hides the object, disables this component (which stops Update)
		// and notifies the listener.
		if( clear )
		{
			mLegacyParticleStarted = false;
			OnDeactivate();
			
			gameObject.SetActive( false );
			enabled = false;

			if( mOnDeactivateListener != null )
				mOnDeactivateListener( this );
		}
	}

	// semi hax: detach from parent, so when parent destroyed, the effect survives
	public void Detach()
	{
		mDetached = true;
		// Unity's object-to-bool check sends the effect to the scene root when there is no active
		// chapter.
		transform.parent = Onslaught.Instance.ActiveChapter ? Onslaught.Instance.ActiveChapter.transform : null;
		if( mOnDetachListener != null )
			mOnDetachListener( this );
	}

	protected void Update()
	{
		mActiveTimeLapsed += Time.deltaTime;

		if( !IsPlaying() )
		{
			Deactivate( true );
		}

		// OnUpdate stops once deactivation starts, even while particles are still fading.
		if( !mDeactivating )
		{
			OnUpdate();
		}
	}

	protected virtual void OnDestroy()
	{

	}
	
	protected virtual void OnAwake()
	{

	}

	protected virtual void OnStart()
	{

	}

	protected virtual void OnActivate()
	{

	}

	protected virtual void OnDeactivate()
	{

	}
	
	protected virtual void OnUpdate()
	{

	}

	private bool IsPlaying()
	{
		bool stillPlaying = false;

		// Legacy emitters have no stop state to poll, so they count as playing for a fixed time,
		// or until deactivated when looping. With the default 1.0, the first Update after one second of
		// activity can end the effect.
		if(mLegacyParticleStarted && (mLoop ? !mDeactivating : mActiveTimeLapsed < mLegacyParticleEmitDuration))
		{
			stillPlaying = true;
		}

		for( int i = 0; i < mParticleSystems.Length; ++i )
		{
			ParticleSystem ps = mParticleSystems[ i ];
			// A system counts as playing if it has not stopped or still has particles alive.
			if( !ps.isStopped || ps.particleCount > 0 )
			{
				stillPlaying = true;
				break;
			}
		}

		return stillPlaying;
	}
}
