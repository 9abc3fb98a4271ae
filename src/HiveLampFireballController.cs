/*
 * A fireball hazard built from five child particle systems and a trigger that is enabled only
 * briefly. Start moves the fireball to z 20, caches children 0–4 as particle systems, stops them
 * and disables the collider. EnableTrigger restarts the particles and enables the collider. Update
 * disables the collider after mColliderTime and, once no system is alive, stops the effects and
 * reports to the lamp trigger through RemoveImpactParticles. A player entering while the collider
 * is on is damaged once and counted.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class HiveLampFireballController : MonoBehaviour 
{
	private DroppingLampTrigger mLampTrigger = null;

	private ParticleSystem mFireFlies1 = null;
	private ParticleSystem mFireFlies2 = null;
	private ParticleSystem mGlass = null;
	private ParticleSystem mGlow = null;
	private ParticleSystem mPulse = null;

	private bool mbIsActive = false;
	private float mCurrTime = 0.0f;
	
	private Vector3 mDirection = Vector3.zero;
	
	public float mDamageAmount = 100.0f;
	/// <summary>
	/// Seconds the collider stays on after EnableTrigger.
	/// </summary>
	private float mColliderTime = 0.1f;
	
	private Vector3 mStartPos = Vector3.zero;
	private float mStartZOffset = 20.0f;

	public Vector3 Direction
	{
		set
		{
			mDirection = value;
		}
	}

	public float DamageAmount
	{
		set 
		{ 
			mDamageAmount = value;
		}
	}

	/// <summary>
	/// Must be set before an active run ends, because Update calls RemoveImpactParticles on it at
	/// that point.
	/// </summary>
	public DroppingLampTrigger LampTrigger {
		set { mLampTrigger = value; }
	}

	public float ColliderTime
	{
		set 
		{ 
			mColliderTime = value;
		}
	}
	
	private void Start()
	{
		Transform trans = base.gameObject.transform;
		mStartPos = trans.position;
		// Only z is replaced: a spawn at (3, 5, 0) ends up at (3, 5, 20).
		mStartPos.z = mStartZOffset;
		trans.position = mStartPos;
		
		// Children are read by position, so the fireball needs at least five children. A child
		// with no ParticleSystem leaves its field null, and that system then counts as not alive.
		mFireFlies1 = base.gameObject.transform.GetChild(0).GetComponent<ParticleSystem>();
		mFireFlies2 = base.gameObject.transform.GetChild(1).GetComponent<ParticleSystem>();
		mGlass = base.gameObject.transform.GetChild(2).GetComponent<ParticleSystem>();
		mGlow = base.gameObject.transform.GetChild(3).GetComponent<ParticleSystem>();
		mPulse = base.gameObject.transform.GetChild(4).GetComponent<ParticleSystem>();
		
		DeactivateParticles();
		
		//Deactivate collider upon start
		(GetComponent<Collider>() as Collider).enabled = false;
	}

	public void Reset()
	{
		// reactivate particles (if they had been disabled for death)
		ActivateParticles();
	}

	public void EnableTrigger()
	{
		mbIsActive = true;
		Reset();
		(this.GetComponent<Collider>() as Collider).enabled = true;
		mCurrTime = Time.time;
	}

	private void Update()
	{
		if(mbIsActive)
		{
			bool bFireflies1 = true;
			bool bFireflies2 = true;
			bool bGlass = true;
			bool bGlow = true;
			bool bPulse = true;
			
			// A missing system counts as dead, so with all five null the run ends on the first
			// active frame.
			if(mFireFlies1 != null)
			{
				bFireflies1 = mFireFlies1.IsAlive();
			}
			else
			{
				bFireflies1 = false;
			}
			
			if(mFireFlies2 != null)
			{
				bFireflies2 = mFireFlies2.IsAlive();	
			}
			else
			{
				bFireflies2 = false;
			}
			
			if(mGlass != null)
			{
				bGlass = mGlass.IsAlive();	
			}
			else
			{
				bGlass = false;
			}
			
			if(mGlow != null)
			{
				bGlow = mGlow.IsAlive();	
			}
			else
			{
				bGlow = false;	
			}
			
			if(mPulse != null)
			{
				bPulse = mPulse.IsAlive();	
			}
			else
			{
				bPulse = false;
			}
			
			// Disable the collider after the desired amount of time has passed
			if(Time.time - mCurrTime >= mColliderTime)
			{
				(this.gameObject.GetComponent<Collider>() as Collider).enabled = false;
			}
			
			
			// The run continues while any one of the five systems is still alive.
			mbIsActive = (bFireflies1 ||
						  bFireflies2 ||
						  bGlass ||
						  bGlow ||
						  bPulse) ? true : false;
			
			if(mbIsActive == false)
			{
				DeactivateParticles();
				mLampTrigger.RemoveImpactParticles(gameObject);
			}
		}
	}
	
	private void Destroy()
	{
		mbIsActive = false;
		DeactivateParticles();
	}

	private void Deactivate()
	{
		mbIsActive = false;
		DeactivateParticles();
	}

	private void ProcessCollision(Collider other)
	{
		damageParams param = new damageParams();
		param.mDamageAmount = mDamageAmount;
		// Passed through as the fixed flag value for fireball damage.
		param.mDamageFlags = 4098u;
		param.mDamageDirection = mDirection;

		other.SendMessageUpwards("DamageMessage", param, SendMessageOptions.DontRequireReceiver);
	}

	public void OnTriggerEnter(Collider other) 
	{
		//for fireball use, disable the collider & only damage Harpy once
		if(mbIsActive && other.CompareTag("Player")
			&& (GetComponent<Collider>() as Collider).enabled == true)
		{				
			Onslaught.Instance.IncrementHiveLampCount();
			Onslaught.Instance.IncrementHazardCount();
			(GetComponent<Collider>() as Collider).enabled = false;
			ProcessCollision(other);
		}
	}

	private void DrawChildren(bool on = true)
	{
		// Toggles the renderers of children and grandchildren only; deeper descendants are left
		// unchanged.
		int numChildren = base.gameObject.transform.childCount;
		
		for(int i=0;i<numChildren;i++)
		{
			Transform currTrans = base.gameObject.transform.GetChild(i);				
			GameObject currGO = currTrans.gameObject;
				
			if(currGO != null)
			{
				if(currGO.renderer != null)
				{
					currGO.renderer.enabled = on;
				}
				
				int currNumChildren = currGO.transform.childCount;
				
				if(currNumChildren > 0)
				{
					for(int j=0;j<currNumChildren;j++)
					{
						Transform moreTrans = currGO.transform.GetChild(j);
						GameObject moreGO = moreTrans.gameObject;
						
						if(moreGO != null && moreGO.renderer != null)
						{
							moreGO.renderer.enabled = on;
						}
					}
				}
			}
		}
	}
	
	private void ActivateParticles()
	{
		if(mFireFlies1 != null)
		{
			// The GameObject is reactivated before Play because DeactivateParticles disabled it.
			// Play(false) starts this system only, not its children.
			mFireFlies1.gameObject.SetActive(true);
			mFireFlies1.enableEmission = true;
			mFireFlies1.Play(false);
		}
		
		if(mFireFlies2 != null)
		{
			mFireFlies2.gameObject.SetActive(true);
			mFireFlies2.enableEmission = true;
			mFireFlies2.Play(false);
		}

		if(mGlass != null)
		{
			mGlass.gameObject.SetActive(true);
			mGlass.enableEmission = true;
			mGlass.Play(false);
		}
		
		if(mGlow != null)
		{
			mGlow.gameObject.SetActive(true);
			mGlow.enableEmission = true;
			mGlow.Play(false);	
		}
		
		if(mPulse != null)
		{
			mPulse.gameObject.SetActive(true);
			mPulse.enableEmission = true;
			mPulse.Play(false);	
		}
	}
	
	private void DeactivateParticles()
	{
		if(mFireFlies1 != null)
		{
			// Clear removes the particles still alive, so a later restart does not show leftovers
			// from the previous run.
			mFireFlies1.Stop(false);
			mFireFlies1.Clear(false);
			mFireFlies1.gameObject.SetActive(false);
		}
		
		if(mFireFlies2 != null)
		{
			mFireFlies2.Stop(false);
			mFireFlies2.Clear(false);
			mFireFlies2.gameObject.SetActive(false);
		}
		
		if(mGlass != null)
		{
			mGlass.Stop(false);
			mGlass.Clear(false);
			mGlass.gameObject.SetActive(false);
		}
		
		if(mGlow != null)
		{
			mGlow.Stop(false);
			mGlow.Clear(false);
			mGlow.gameObject.SetActive(false);
		}
		
		if(mPulse != null)
		{
			mPulse.Stop(false);
			mPulse.Clear(false);
			mPulse.gameObject.SetActive(false);
		}
	}
}
