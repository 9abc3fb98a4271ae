/*
 * Plays an ambient clip when a collider tagged "Player" enters this trigger. Start picks the
 * source: the shared ambient source from Onslaught.Instance, or this object's own AudioSource.
 * Object-type audio stops when the player leaves. Camera-type audio keeps playing until
 * TurnOffAmbientAudio or Reset stops it.
 */
using UnityEngine;

public class AmbientAudioController : MonoBehaviour, IMustReset
{
	public enum eAmbientType
	{
		eCamera,
		eObject
	};
	
	public AudioClip mAmbientClip;
	public eAmbientType mType = eAmbientType.eCamera;
	public bool mDebug = false;
	
	AudioSource mAudioSource;
	bool mActivated = false;

	// Use this for initialization
	void Start ()
	{
		if(mType == eAmbientType.eCamera)
		{
			mAudioSource = Onslaught.Instance.AmbientAudio;
		}
		else
		{
			mAudioSource = GetComponent<AudioSource>();
		}

		mAudioSource.clip = mAmbientClip;
		mAudioSource.volume = 1.0f;
	}

	protected void OnTriggerEnter( Collider other )
	{
		if( !mActivated && other.CompareTag("Player"))
		{
			// The camera source may be shared by several controllers, so the clip is set again on
			// each entry.
			mAudioSource.clip = mAmbientClip;
			if(mDebug)
			{
				Debug.Log( "Starting ambient audio: " + mAudioSource.clip.name );
			}
			
			mAudioSource.Play();
			mActivated = true;
		}
	}

	protected void OnTriggerExit( Collider other )
	{
		// Leaving does not stop the camera source, so its ambience lasts past the trigger's
		// bounds.
		if( mActivated && mType != eAmbientType.eCamera && other.CompareTag("Player"))
		{
			if(mDebug)
			{
				Debug.Log( "Stopping ambient audio: " + mAudioSource.clip.name);
			}
			
			mAudioSource.Stop();
			mActivated = false;
		}
	}
	
	public void TurnOffAmbientAudio()
	{
		if(mAudioSource != null && mAudioSource.clip != null)
		{
			Debug.Log( "Stopping ambient audio: " + mAudioSource.clip.name );
			
			mAudioSource.Stop();
			mActivated = false;
		}
	}
	public void Reset()
	{
		
		// Stops only the shared source, even when this controller uses its own AudioSource.
		if(Onslaught.Instance != null && Onslaught.Instance.AmbientAudio !=null )			
		{
				Onslaught.Instance.AmbientAudio.Stop();
				mActivated = false;	
		}	
	}
	
	void OnDestroy()
	{
		Reset();	
	}
}
