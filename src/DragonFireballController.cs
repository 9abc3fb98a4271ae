/*
 * Moves a fireball in a straight line each frame and destroys it after a set lifetime or on
 * touching any trigger except the player. It damages what it hit unless flagged as a dud.
 * Destroying it clears the turret's FireballSpawned flag, and a hit also asks the turret to spawn
 * a splash object at the fireball.
 */
using UnityEngine;

public class DragonFireballController : MonoBehaviour 
{
	private Transform mTransform;
	private Vector3 mDirection = Vector3.zero;
	private float mSpeed = 25.0f;
	private float mStartTimeInSec;
	private bool mControlled = true;
	private bool mIsDud;
	
	public float mDestructInSec = 3.0f;
	private float mDamageAmount = 100.0f;

	public bool Dud
	{
		get { return mIsDud; }
		set { mIsDud = value; }
	}

	public Vector3 Direction
	{
		set { mDirection = value; }
	}
	
	public float Speed
	{
		set	{ mSpeed = value; }
	}
	
	public float DamageAmount
	{
		set	{ mDamageAmount = value; }
	}
	
	public float SelfDestructTime
	{
		set	{ mDestructInSec = value; }
	}
	
	public bool Controlled
	{
		get			{	return mControlled; }
		set			{ mControlled = value; } 
	}

	protected dragonTurretController mDragonTurretController;
	
	// Use this for initialization
	void Start () 
	{
		mTransform 		= transform;
		mStartTimeInSec = Time.time;
		
		// If the turret controller is missing, Destroy and ProcessCollision skip the turret calls.
		mDragonTurretController = Onslaught.Instance.ActiveChapter.DragonTurret.GetComponent<dragonTurretController>();
		if (mDragonTurretController == null)
		{
			Debug.LogError("Failed to find dragonTurretController!");
			return;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Direction is used as given, so with a unit vector, speed 25 and a 0.02 s frame the
		// fireball moves 0.5 units.
		mTransform.position += mDirection * mSpeed * Time.deltaTime;
		
		// Lifetime counts from the time Start ran.
		if(mDestructInSec <= (Time.time - mStartTimeInSec))
		{
			Destroy();
		}
	}
	
	/// <summary>
	/// Clears the turret's spawned flag and destroys the fireball.
	/// </summary>
	void Destroy()
	{
		if (mDragonTurretController != null)
		{
			mDragonTurretController.FireballSpawned = false;
		}
		Object.Destroy(gameObject);
	}
	
	private void ProcessCollision(Collider collider)
	{
		damageParams param = new damageParams();
		param.mDamageAmount 	= mDamageAmount;
		param.mDamageFlags		= 6144u;
		param.mDamageDirection	= mDirection;
		
		// The message goes only to the hit collider's own GameObject, not to its parents.
		collider.gameObject.SendMessage("DamageMessage", param, SendMessageOptions.DontRequireReceiver);
		
		if (mDragonTurretController != null)
		{
			mDragonTurretController.SpawnSplashObject(transform);
		}
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		if(collider.gameObject == Onslaught.Instance.ActiveChapter.Player)
		{
			return;
		}
		
		if(!mIsDud)
		{
			ProcessCollision(collider);
		}
		
		Destroy();
	}
}
