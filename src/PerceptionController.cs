using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talvavan.BehaviorTree;

/// <summary>
/// The perception controller class is responsible to detect and store knowledge of the target and environment.
/// </summary>
[RequireComponent (typeof(BehaviorTreeController))]
public class PerceptionController : MonoBehaviour{
	
	/// <summary>
	/// Handlers take no arguments. After being notified they read what they need from Knowledge or
	/// the Is... queries.
	/// </summary>
	public delegate void PerceptionEventHandler();
	
	#region Public Constants
	
	/// <summary>
	/// These strings must match the keys registered in InitDefaultEvents. TriggerEvent and the
	/// sensors look events up by these values.
	/// </summary>
	public static class EventIds{
		public const string TargetInvisibleEvent = "TargetInvisibleEvent";
		public const string TargetVisibleEvent = "TargetVisibleEvent";
		public const string TargetWithinAttackDistanceEvent = "TargetWithinAttackDistanceEvent";
		public const string TargetWithinEngageDistanceEvent = "TargetWithinEngageDistanceEvent";
		public const string TargetWithinPursueDistanceEvent = "TargetWithinPursueDistanceEvent";
		public const string TargetDeadEvent = "TargetDeadEvent";
		public const string TargetAttackingEvent = "TargetAttackingEvent";
		public const string TargetRetreatingEvent = "TargetRetreatingEvent";
		public const string TargetFleeingEvent = "TargetFleeingEvent";
		public const string DeadEvent = "DeadEvent";
		public const string StunnedEvent = "StunnedEvent";
		public const string DamageEvent = "DamageEvent";
		public const string AttackEvent = "AttackEvent";
		public const string EvadeEvent = "EvadeEvent";
		public const string NotSafeFromTargetEvent = "NotSafeFromTargetEvent";
		public const string SafeFromTargetEvent = "SafeFromTargetEvent";
        public const string PauseEvent = "PauseEvent";
        public const string ResumeEvent = "ResumeEvent";
	}
	
	public static class BoolVariableIds{
		public const string IsTargetVisible = "IsTargetVisible";
		public const string IsTargetWithinAttackDistance = "IsTargetWithinAttackDistance";
		public const string IsTargetDead = "IsTargetDead";
		public const string IsTargetAttacking = "IsTargetAttacking";
		public const string IsTargetRetreating = "IsTargetRetreating";
		public const string IsTargetFleeing = "IsTargetFleeing";
		public const string IsDead = "IsDead";
		public const string IsDamage = "IsDamage";
		public const string IsAttack = "IsAttack";
		public const string IsEvade = "IsEvade";
		public const string IsSafeFromTarget = "IsSafeFromTarget";
	}
	
	#endregion
	
	#region Private Variables
	
	protected enemyController		mController;
	/// <summary>
	/// Null means there is no target. Evaluate and the per-frame observation both depend on it
	/// being set.
	/// </summary>
	protected GameObject 			mTargetGo; // the target game object to observe
	/// <summary>
	/// The target script that implements IObservableTarget
	/// </summary>
	protected IObservableTarget 	mTarget;
	public bool						mDebug;
	
	/// <summary>
	/// Flag to indicate initialization has already happened. Used by OnEnable to ensure there aren't
	/// multiple Evaluate functions running if this is reactivated before deactivation has completed.
	/// </summary>
	private bool mInitialized = false;
	
	/// <summary>
	/// The walls layer mask. It is used when raycasting to consider only walls collider.
	/// </summary>
	private int mWallsLayerMask = 0;
	
	/// <summary>
	/// The AI controller attached to the same game object.
	/// </summary>
	private AIController mAIController;
	
	#endregion
	
	#region Public Variables
	
	/// <summary>
	/// The knowledge of the enemy related to itself and its environment.
	/// </summary>
	private KnowledgeData mKnowledge = new KnowledgeData();
	
	/// <summary>
	/// The vision Field in degrees.
	/// </summary>
	public float mViewFieldRange = 175f;
	
	/// <summary>
	/// The vision distance in meters.
	/// </summary>
	public float mViewingDistance = 20f;
	
	/// <summary>
	/// Distance at which the target is within attack distance in meter.
	/// </summary>
	public float mAttackDistance = 2f;
	
	/// <summary>
	/// Distance at which the target is within engage distance in meter.
	/// </summary>
	public float mEngageDistance = 4f;
	
	/// <summary>
	/// Distance at which the target is within pursue distance in meter.
	/// </summary>
	public float mPursueDistance = 10f;
	
	/// <summary>
	/// Distance at which the is safe from target in meter.
	/// </summary>
	public float mSafeFromTargetDistance = 3f;
	
	/// <summary>
	/// Target facing angle range. It is used to determine if target is facing the enemy.
	/// </summary>
	public float mTargetFacingAngleRange = 10f;
	
	/// <summary>
	/// Rate at which perception is performed in seconds.
	/// </summary>
	public float mPerceptionUpdateInterval = 0.2f;
	
	/// <summary>
	/// The bool variables dictionary. Id used by component to access dictionary variables.
	/// </summary>
	private Dictionary<string, BoolVariable> mBoolVariablesDictionary = new Dictionary<string, BoolVariable>();
	
	/// <summary>
	/// The events dictionary.
	/// </summary>
	protected Dictionary<string, PerceptionEvent> mEventsDictionary = new Dictionary<string, PerceptionEvent>();
	
	#endregion
	
	#region Accesors
	
	/// <summary>
	/// Gets the bool variables dictionary.
	/// </summary>
	/// <value>
	/// The bool variables dictionary.
	/// </value>
	public Dictionary<string, BoolVariable> BoolVariablesDictionary{
		// Returns the live dictionary rather than a copy, so callers can change its entries.
		get{ return mBoolVariablesDictionary; }
	}
	
	/// <summary>
	/// Gets the events dictionary.
	/// </summary>
	/// <value>
	/// The events dictionary.
	/// </value>
	public Dictionary<string, PerceptionEvent> EventsDictionary{
		// Returns the live dictionary. Subscribers add and remove handlers on the events it holds.
		get{ return mEventsDictionary; }
	}
	
	/// <summary>
	/// Gets the ememy's knowledge about itself and environment.
	/// </summary>
	/// <value>
	/// The knowledge.
	/// </value>
	public KnowledgeData Knowledge{
		// Returns the live object. The sensors write to it in place on every pass.
		get{return mKnowledge;}
		protected set{mKnowledge = value;}
	}
	
	/// <summary>
	/// Gets the enemy controller.
	/// </summary>
	/// <returns>
	/// The controller.
	/// </returns>
	public enemyController Controller{
		get{return mController;}
		protected set{mController = value;}
	}
	
	#endregion
	
	#region Perception Event
	
	/// <summary>
	/// Perception event. 
	/// </summary>
	public class PerceptionEvent{
		
		/// <summary>
		/// The event handler stack.
		/// </summary>
		private Stack<PerceptionEventHandler> mEventHandlerStack = new Stack<PerceptionEventHandler>();
		
		/// <summary>
		/// Adds the event handler.
		/// </summary>
		/// <param name='eventHandler'>
		/// Event handler.
		/// </param>
		public void Add(PerceptionEventHandler eventHandler){
			// A duplicate is detected only when it is the current top. The handler is pushed again
			// anyway, so it must then be removed twice.
			if(mEventHandlerStack.Count != 0){
				PerceptionEventHandler topEventHandler = mEventHandlerStack.Peek();
				if(eventHandler == topEventHandler){
					Debug.LogError("Added event handler "+eventHandler.Target.ToString()+" already added!");
				}
			}
			
			// The newest handler shadows older ones. Notify calls only this handler until it is
			// removed.
			mEventHandlerStack.Push(eventHandler);
		}
		
		/// <summary>
		/// Removes the event handler.
		/// </summary>
		/// <param name='eventHandler'>
		/// Event handler.
		/// </param>
		public void Remove(PerceptionEventHandler eventHandler){
			// Removing from an empty stack pauses the editor through Debug.Break and leaves the
			// stack unchanged.
			if(mEventHandlerStack.Count == 0){
				Debug.LogError("Stack is empty!");
				Debug.Break();
				return;
			}
			
			PerceptionEventHandler topEventHandler = mEventHandlerStack.Peek();
			// Removal is strictly last-in-first-out. A handler that is not on top is not removed,
			// and the editor is paused so the mismatch shows up.
			if(eventHandler != topEventHandler){
				Debug.LogError("Perception event handler addition and removal missmatch!"+eventHandler.Target.ToString()+" != "+topEventHandler.Target.ToString());
				Debug.Break();
				return;
			}
			
			mEventHandlerStack.Pop();
		}
		
		/// <summary>
		/// Notify subscribers. 
		/// </summary>
		public bool Notify(){
			// False tells the caller that nobody received the event. DamageMessage relies on this.
			if( mEventHandlerStack.Count == 0){
				return false;
			}
			
			// Only the most recently added handler runs. Earlier handlers stay silent until it is
			// removed.
			PerceptionEventHandler eventHandler = mEventHandlerStack.Peek();
			eventHandler();
			return true;
		}
	}
	
	#endregion
	
	#region KnowledgeData Class
	
	/// <summary>
	/// Knowledge contains data about the enemy itself and its environment.
	/// </summary>
	public class KnowledgeData{
		
		/// <summary>
		/// Gets or sets a value indicating whether enemy is spawn entrance transitioned.
		/// </summary>
		public bool SpawnEntranceTransitioned{
			get{ return mSpawnEntranceTransitioned;}
			set{ mSpawnEntranceTransitioned = value;}
		}
		
		private bool mSpawnEntranceTransitioned = false;
		
		/// <summary>
		/// The damage parameters
		/// </summary>
		private damageParams mDamageParams;
		/// <summary>
		/// Gets or sets the damage parameters.
		/// </summary>
		/// <value>
		/// The damage parameters.
		/// </value>
		public damageParams DamageParams{
			get{ return mDamageParams;}
			set{ mDamageParams = value;}
		}
		
		#region Target Data
		
		/// <summary>
		/// The position of the target.
		/// </summary>
		private Vector3 mTargetPosition = Vector3.zero;
		/// <summary>
		/// Gets or sets the target's position in world coordinates.
		/// </summary>
		/// <value>
		/// The target position.
		/// </value>
		public Vector3 TargetPosition{
			get{ return mTargetPosition;}
			set{ mTargetPosition = value;}
		}
		
		/// <summary>
		/// The direction to the target.
		/// </summary>
		private Vector3 mTargetDirection = Vector3.zero;
		/// <summary>
		/// Gets or sets the direction from enemy to target in world coordinates.
		/// </summary>
		/// <value>
		/// The target direction.
		/// </value>
		public Vector3 TargetDirection{
			get{ return mTargetDirection;}
			set{ mTargetDirection = value;}
		}
		
		/// <summary>
		/// The target's amount of speed.
		/// </summary>
		private float mTargetSpeed;
		/// <summary>
		/// Gets or sets the target's speed.
		/// </summary>
		/// <value>
		/// The target speed.
		/// </value>
		public float TargetSpeed{
			get{ return mTargetSpeed;}
			set{ mTargetSpeed = value;}
		}
		
		/// <summary>
		/// The target same species flag.
		/// </summary>
		private bool mTargetSameSpecies;
		/// <summary>
		/// Gets or sets a value indicating whether target is same species.
		/// </summary>
		/// <value>
		/// <c>true</c> if target same species; otherwise, <c>false</c>.
		/// </value>
		public bool TargetSameSpecies{
			get{ return mTargetSameSpecies;}
			set{ mTargetSameSpecies = value;}
		}
		
		/// <summary>
		/// The flag indicating that the target is attacking the enemy.
		/// </summary>
		private bool mTargetAttackingMe;
		/// <summary>
		/// Gets or sets a value indicating whether target is attacking the enemy.
		/// </summary>
		/// <value>
		/// <c>true</c> if target attacking; otherwise, <c>false</c>.
		/// </value>
		public bool TargetAttackingMe{
			get{ return mTargetAttackingMe;}
			set{ mTargetAttackingMe = value;}
		}
		
		/// <summary>
		/// The target moving flag.
		/// </summary>
		private bool mTargetMoving;
		/// <summary>
		/// Gets or sets a value indicating whether target is moving.
		/// </summary>
		/// <value>
		/// <c>true</c> if target moving; otherwise, <c>false</c>.
		/// </value>
		public bool TargetMoving{
			get{ return mTargetMoving;}
			set{ mTargetMoving = value;}
		}
		
		/// <summary>
		/// The target running flag.
		/// </summary>
		private bool mTargetRunning;
		/// <summary>
		/// Gets or sets a value indicating whether target is running.
		/// </summary>
		/// <value>
		/// <c>true</c> if target running; otherwise, <c>false</c>.
		/// </value>
		public bool TargetRunning{
			get{ return mTargetRunning;}
			set{ mTargetRunning = value;}
		}
		
		/// <summary>
		/// The target moving direction.
		/// </summary>
		private Vector3 mTargetMovingDirection = Vector3.zero;
		/// <summary>
		/// Gets or sets the target moving direction.
		/// </summary>
		/// <value>
		/// The target moving direction.
		/// </value>
		public Vector3 TargetMovingDirection{
			get{ return mTargetMovingDirection;}
			set{ mTargetMovingDirection = value;}
		}
		
		/// <summary>
		/// The target idle flag.
		/// </summary>
		private bool mTargetIdle;
		/// <summary>
		/// Gets or sets a value indicating whether target is idle.
		/// </summary>
		/// <value>
		/// <c>true</c> if target idle; otherwise, <c>false</c>.
		/// </value>
		public bool TargetIdle{
			get{ return mTargetIdle;}
			set{ mTargetIdle = value;}
		}
		
		/// <summary>
		/// The target hit flag.
		/// </summary>
		private bool mTargetHit;
		/// <summary>
		/// Gets or sets a value indicating whether target is hit.
		/// </summary>
		/// <value>
		/// <c>true</c> if target hit; otherwise, <c>false</c>.
		/// </value>
		public bool TargetHit{
			get{ return mTargetHit;}
			set{ mTargetHit = value;}
		}
		
		/// <summary>
		/// The target knockdowned flag.
		/// </summary>
		private bool mTargetKnockdowned;
		/// <summary>
		/// Gets or sets a value indicating whether target is knockdowned.
		/// </summary>
		/// <value>
		/// <c>true</c> if target knockdowned; otherwise, <c>false</c>.
		/// </value>
		public bool TargetKnockdowned{
			get{ return mTargetKnockdowned;}
			set{ mTargetKnockdowned = value;}
		}
		
		/// <summary>
		/// The target dead flag.
		/// </summary>
		private bool mTargetDead;
		/// <summary>
		/// Gets or sets a value indicating whether target is dead.
		/// </summary>
		/// <value>
		/// <c>true</c> if target dead; otherwise, <c>false</c>.
		/// </value>
		public bool TargetDead{
			get{ return mTargetDead;}
			set{ mTargetDead = value;}
		}
		
		/// <summary>
		/// The target visible flag.
		/// </summary>
		private bool mTargetVisible;
		/// <summary>
		/// Gets or sets a value indicating whether target is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if target visible; otherwise, <c>false</c>.
		/// </value>
		public bool TargetVisible{
			get{ return mTargetVisible;}
			set{ mTargetVisible = value;}
		}
		
		/// <summary>
		/// The target detection flag.
		/// </summary>
		private bool mTargetDetected = false;
		/// <summary>
		/// Gets or sets a value indicating whether target is detected.
		/// </summary>
		/// <value>
		/// <c>true</c> if target detected; otherwise, <c>false</c>.
		/// </value>
		public bool TargetDetected{
			get{ return mTargetDetected;}
			set{ mTargetDetected = value;}
		}
		
		/// <summary>
		/// The target facing me flag.
		/// </summary>
		private bool mTargetFacingMe;
		/// <summary>
		/// Gets or sets a value indicating whether the target facing me.
		/// </summary>
		/// <value>
		/// <c>true</c> if target facing me; otherwise, <c>false</c>.
		/// </value>
		public bool TargetFacingMe{
			get{ return mTargetFacingMe;}
			set{ mTargetFacingMe = value;}
		}
		
		/// <summary>
		/// The target facing direction.
		/// </summary>
		private Vector3 mTargetFacingDirection = Vector3.zero;
		/// <summary>
		/// Gets or sets the target facing direction.
		/// </summary>
		/// <value>
		/// The target facing direction.
		/// </value>
		public Vector3 TargetFacingDirection{
			get{ return mTargetFacingDirection;}
			set{ mTargetFacingDirection = value;}
		}
		
		/// <summary>
		/// Target's distance from enemy.
		/// </summary>
		private float mTargetDistance;
		/// <summary>
		/// Gets or sets the distance between enemy and target.
		/// </summary>
		/// <value>
		/// The target distance.
		/// </value>
		public float TargetDistance{
			get{ return mTargetDistance;}
			set{ mTargetDistance = value;}
		}
		
		/// <summary>
		/// The target distance squared, for faster processing.
		/// </summary>
		private float mTargetDistanceSqrd;
		/// <summary>
		/// Gets or sets squared distance between enemy and target.
		/// </summary>
		/// <value>
		/// The target distance sqrd.
		/// </value>
		public float TargetDistanceSqrd{
			get{ return mTargetDistanceSqrd;}
			set{ mTargetDistanceSqrd = value;}
		}
		
		/// <summary>
		/// The target within attack distance flag.
		/// </summary>
		private bool mTargetWithinAttackDistance;
		/// <summary>
		/// Gets or sets a value indicating whether target is within attack distance.
		/// </summary>
		/// <value>
		/// <c>true</c> if target within attack distance; otherwise, <c>false</c>.
		/// </value>
		public bool TargetWithinAttackDistance{
			get{ return mTargetWithinAttackDistance;}
			set{ mTargetWithinAttackDistance = value;}
		}
		
		/// <summary>
		/// The target within engage distance flag.
		/// </summary>
		private bool mTargetWithinEngageDistance;
		/// <summary>
		/// Gets or sets a value indicating whether target is within engage distance.
		/// </summary>
		/// <value>
		/// <c>true</c> if target within engage distance; otherwise, <c>false</c>.
		/// </value>
		public bool TargetWithinEngageDistance{
			get{ return mTargetWithinEngageDistance;}
			set{ mTargetWithinEngageDistance = value;}
		}
		
		/// <summary>
		/// The target within pursue distance flag.
		/// </summary>
		private bool mTargetWithinPursueDistance;
		/// <summary>
		/// Gets or sets a value indicating whether target is within pursue distance.
		/// </summary>
		/// <value>
		/// <c>true</c> if target within pursue distance; otherwise, <c>false</c>.
		/// </value>
		public bool TargetWithinPursueDistance{
			get{ return mTargetWithinPursueDistance;}
			set{ mTargetWithinPursueDistance = value;}
		}
		
		#endregion
		
		#region Environment Data
		
		/// <summary>
		/// The defend position.
		/// </summary>
		private Vector3 mDefendPosition = Vector3.zero;
		/// <summary>
		/// Gets or sets the defend position.
		/// </summary>
		/// <value>
		/// The defend position.
		/// </value>
		public Vector3 DefendPosition{
			get{ return mDefendPosition;}
			set{ mDefendPosition = value;}
		}
		
		#endregion
		
		#region Self Data
		
		/// <summary>
		/// Flag indicating weather the enemy is dead.
		/// </summary>
		private bool mDead = false;
		/// <summary>
		/// Gets or sets a value indicating whether enemy is dead.
		/// </summary>
		/// <value>
		/// <c>true</c> if dead; otherwise, <c>false</c>.
		/// </value>
		public bool Dead{
			get{ return mDead;}
			set{ mDead = value;}
		}
		
		/// <summary>
		/// Flag indicating weather the enemy has been hit.
		/// </summary>
		private bool mHit = false;
		/// <summary>
		/// Gets or sets a value indicating whether enemy is hit.
		/// </summary>
		/// <value>
		/// <c>true</c> if hit; otherwise, <c>false</c>.
		/// </value>
		public bool Hit{
			get{ return mHit;}
			set{ mHit = value;}
		}
		
		/// <summary>
		/// Flag indicating if the enemy is safe from target.
		/// </summary>
		private bool mSafeFromTarget;
		/// <summary>
		/// Gets or sets a value indicating whether enemy is safe from target.
		/// </summary>
		/// <value>
		/// <c>true</c> if safe from target; otherwise, <c>false</c>.
		/// </value>
		public bool SafeFromTarget{
			get{return mSafeFromTarget;}
			set{mSafeFromTarget = value;}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether enemy is stunned.
		/// </summary>
		/// <value>
		/// <c>true</c> if stun; otherwise, <c>false</c>.
		/// </value>
		private bool mStun = false;
		public bool Stun{
			get{ return mStun;}
			set{ mStun = value;}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether enemy is paused.
		/// </summary>
		/// <value>
		/// <c>true</c> if pause; otherwise, <c>false</c>.
		/// </value>
		private bool mPause = false;
		public bool Pause{
			get{ return mPause;}
			set{ mPause = value;}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether enemy is attacking.
		/// </summary>
		/// <value>
		/// <c>true</c> if attacking; otherwise, <c>false</c>.
		/// </value>
		private bool mAttacking = false;
		public bool Attacking{
			get{ return mAttacking;}
			set{ mAttacking = value;}
		}
		
		#endregion
		
		#region Methods
		/// <summary>
		/// Resets the perception knowledge.
		/// </summary>
		public virtual void Reset(){
			// Clearing the target position to zero makes the next speed sample read 0 instead of
			// the jump from the old position.
			mSpawnEntranceTransitioned = false;
			
			mTargetPosition = Vector3.zero;
			mTargetDirection = Vector3.zero;
			mTargetSpeed = 0;
			mTargetSameSpecies = false;
			mTargetAttackingMe = false;
			mTargetHit = false;
			mTargetKnockdowned = false;
			mTargetDead = false;
			mTargetIdle = false;
			mTargetMoving = false;
			mTargetMovingDirection = Vector3.zero;
			mTargetVisible = false;
			mTargetDetected = false;
			mTargetFacingMe = false;
			mTargetFacingDirection = Vector3.zero;
			mTargetDistance = 0;
			mTargetDistanceSqrd = 0;
			mTargetWithinAttackDistance = false;
			mTargetWithinEngageDistance = false;
			mTargetWithinPursueDistance = false;
			mSafeFromTarget = false;
			
			mDefendPosition = Vector3.zero;
			
			mDead = false;
			mHit = false;
			mStun = false;
			mPause = false;
			mAttacking = false;
		}
		
		#endregion
	}
	
	#endregion
	
	#region Privarte Functions
	
	void Awake () {
		// A missing enemyController is only logged here. VisionSensor and the health checks use it
		// later.
		mController = GetComponent<enemyController>();
		if( mController == null){
			Debug.LogError("Enemy Controller not found!");
		}
		
		mAIController = GetComponent<AIController>();
		
		// The events must exist before OnAwake runs, so subclasses can subscribe to them or add
		// their own.
		InitDefaultEvents();
		
		// layer mask used when raycasting against walls
		mWallsLayerMask = (1<<LayerMask.NameToLayer("Wall"));
		
		// This subclass hook runs after the events and the wall mask are set up, but before
		// mInitialized is raised.
		OnAwake();
		
		// This is set last, so OnEnable restarts Evaluate only once Awake has fully run.
		mInitialized = true;
	}
	
	/// <summary>
	/// Raises the draw gizmos selected event.
	/// </summary>
	void OnDrawGizmosSelected(){
		// attack distance
		Gizmos.color = Color.red;
		// The three spheres show the distance bands. They are centred on the body position, which
		// is also where the observation sensor measures from.
		Gizmos.DrawWireSphere(transform.position, mAttackDistance);
		// engage distance
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, mEngageDistance);
		// pursue distance
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, mPursueDistance);
	}
	
	/// <summary>
	/// Inits the default events.
	/// </summary>
	private void InitDefaultEvents(){
		// These keys are literal copies of the EventIds values. If a constant is renamed, the key
		// here must be renamed too, or lookups by it will throw.
		mEventsDictionary["TargetInvisibleEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetVisibleEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetWithinAttackDistanceEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetWithinEngageDistanceEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetWithinPursueDistanceEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetDeadEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetAttackingEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetRetreatingEvent"] = new PerceptionEvent();
		mEventsDictionary["TargetFleeingEvent"] = new PerceptionEvent();
		mEventsDictionary["DeadEvent"] = new PerceptionEvent();
		mEventsDictionary["StunnedEvent"] = new PerceptionEvent();
		mEventsDictionary["DamageEvent"] = new PerceptionEvent();
		mEventsDictionary["AttackEvent"] = new PerceptionEvent();
		mEventsDictionary["EvadeEvent"] = new PerceptionEvent();
		mEventsDictionary["SafeFromTargetEvent"] = new PerceptionEvent();
		mEventsDictionary["NotSafeFromTargetEvent"] = new PerceptionEvent();
        mEventsDictionary["PauseEvent"] = new PerceptionEvent();
        mEventsDictionary["ResumeEvent"] = new PerceptionEvent();
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable(){
		// Evaluation restarts only after Awake has completed and a target is set. With no target,
		// nothing runs until SetTarget is called.
		if(mInitialized){
			if(mTargetGo){
				// Stopping first ensures re-enabling never leaves two Evaluate loops running.
				// StopCoroutine by name only stops coroutines that were started by name, which is
				// why the string form is used.
				StopCoroutine("Evaluate");
				StartCoroutine("Evaluate");
			}
		}
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable(){
		// Disabling a component alone does not stop its coroutines in Unity, so the loop is
		// stopped explicitly here.
		StopCoroutine("Evaluate");
	}
	
	/// <summary>
	/// Pause perception operation.
	/// </summary>
	public void Pause(){
		// stop Evaluate co-routine
		OnDisable();
		// update pause knowledge
		mKnowledge.Pause = true;
        // The event fires after the flag is set, so handlers see IsWaiting() return true.
        mEventsDictionary["PauseEvent"].Notify();
	}
	
	/// <summary>
	/// Resume perception operation.
	/// </summary>
	public void Resume(){
		// update pause knowledge
		mKnowledge.Pause = false;
        // Handlers see IsWaiting() return false. Evaluation restarts afterwards, but only if a
        // target is set.
        mEventsDictionary["ResumeEvent"].Notify();
		// perform behavior if allowed to operate
		OnEnable();
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset(){
		// This clears knowledge only. The target, the handlers and any running evaluation are left
		// as they are.
		mKnowledge.Reset();
	}
	
	/// <summary>
	/// Sets the target to observe.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	public void SetTarget(GameObject target){
		mTargetGo = target;
		
		// A null target stops evaluation and clears the observed interface. Knowledge keeps its
		// last values.
		if(mTargetGo==null){
			mTarget = null;
			StopCoroutine("Evaluate");
			return;
		}
		
		// The first component implementing IObservableTarget is used. Any later ones on the same
		// object are ignored.
		Component[] components = mTargetGo.GetComponents<Component>();
		foreach(Component component in components){
			if(component is IObservableTarget){
				mTarget = component as IObservableTarget;
				break;
			}
		}
		
		if( mTarget==null ){
			Debug.LogError("IObservableTarget component not found!");
		}
		else{
			enemyController controller = mTargetGo.GetComponent<enemyController>();
			// This is set on every new target, to true only when the target is an enemy too.
			mKnowledge.TargetSameSpecies = (controller!=null);
			
			if(mInitialized){
				// Coroutines cannot start on an inactive game object. In that case OnEnable starts
				// the loop when the object is reactivated.
				if(gameObject.activeSelf){
					StopCoroutine("Evaluate");
					StartCoroutine("Evaluate");
				}
			}
		}
	}
	
	/// <summary>
	/// Gets the target game object.
	/// </summary>
	/// <returns>
	/// Target game object.
	/// </returns>
	public GameObject GetTarget(){
		return mTargetGo;
	}
	
	/// <summary>
	/// Triggers the event.
	/// </summary>
	/// <param name='eventId'>
	/// Event identifier.
	/// </param>
	public void TriggerEvent(string eventId, bool requireReceiver = false){
		// The error and early return apply only when requireReceiver is true.
		if( !mEventsDictionary.ContainsKey(eventId) && requireReceiver ){
			Debug.LogError("Event Id "+eventId+" does not exist!");
			return;
		}
		
		// Nothing happens when the event has no handler.
		mEventsDictionary[eventId].Notify();
	}
	
	/// <summary>
	/// Evaluate this instance.
	/// </summary>
	public IEnumerator Evaluate(){
		// The interval is read on each pass, so a change to mPerceptionUpdateInterval applies from
		// the next wait. At the default 0.2 s, vision is checked five times a second.
		while(true){
			
			// if there is no target then stop evaluation
			if(mTargetGo==null){
				// The loop exits when there is no target, whatever the state of the AI
				// controller.
				yield break; // break from coroutine
			}
			
			// steps 1: perform vision sensor
			VisionSensor();
			
			// step 2: perform evaluation after sense has been updated
			OnEvaluate();
			
			// wait before next sense
			yield return new WaitForSeconds(mPerceptionUpdateInterval);
		}
	}
	
	/// <summary>
	/// Raises the update event.
	/// </summary>
	void Update(){
		// Observation runs every frame, while vision runs on the slower Evaluate interval. Because
		// observation also requires TargetVisible, it can lag behind vision by up to one interval.
		if( mTargetGo!=null && mAIController.enabled){
			TargetObservationSensor();
		}
	}
	
	/// <summary>
	/// Performs a vision sensor. Checks if target is visible.
	/// </summary>
	protected void VisionSensor(){
		// Sight is measured from the head, but the view angle uses the body's forward direction.
		Vector3 enemyPosition = this.mController.HeadTransform.position;
		Vector3 enemyDirection = this.mController.transform.forward;
		
		// The aim point is the target's position raised by its CharacterController height. For
		// example, feet at y 0 with height 1.8 give an aim point at y 1.8. The target or one of
		// its children must have a CharacterController.
		Vector3 targetPosition = mTargetGo.transform.position + mTargetGo.GetComponentInChildren<CharacterController>().height*Vector3.up;
		Vector3 targetOffset = targetPosition - enemyPosition;
		Vector3 targetDirection = targetOffset.normalized;
		// Vector3.Angle returns 0 to 180, so mViewFieldRange is a half-angle. At the default 175,
		// the only blind spot is a 10 degree wedge directly behind.
		float targetViewAngle = Vector3.Angle(enemyDirection, targetDirection);
		float targetDistance = Vector3.Distance(enemyPosition, targetPosition);
		
		bool prevTargetVisible = mKnowledge.TargetVisible;
		bool TargetVisible = false;
		
		// If either limit is exceeded, the raycast is skipped entirely.
		if( (targetDistance>mViewingDistance) || (targetViewAngle>mViewFieldRange) ){
			TargetVisible = false;
		}
		else{
			// fire raycast towards walls to check for visibility
			RaycastHit hitInfo;
			// Only the wall layer is tested, and only up to the target's distance. The target's
			// own collider and walls beyond it never block sight.
			if( Physics.Raycast(enemyPosition, targetDirection, out hitInfo, targetDistance, mWallsLayerMask) ){
				if(mDebug){
					Debug.Log(name+" collided  with "+hitInfo.collider.name);
				}
				TargetVisible = false;
			}
			else{
				TargetVisible = true;
			}
		}
		
		// Knowledge changes only on a transition, so each event fires once per change rather than
		// on every pass.
		if(prevTargetVisible!=TargetVisible){
			if(TargetVisible){
				// Handlers run before knowledge is updated, so IsTargetVisible() still returns the
				// old value inside them.
				mEventsDictionary["TargetVisibleEvent"].Notify();
				mKnowledge.TargetVisible = true;
				// Detected stays true after the target is lost. Only Reset clears it.
				mKnowledge.TargetDetected = true;
			}
			else{
				mEventsDictionary["TargetInvisibleEvent"].Notify();
				mKnowledge.TargetVisible = false;
			}
		}
	}
	
	/// <summary>
	/// Performs the target observation sensor.
	/// </summary>
	protected void TargetObservationSensor(){
		// Nothing is updated while the target is not visible, including position and speed. All
		// values stay frozen at the last sighting.
		if( mKnowledge.TargetVisible ){
			// calculate target speed
			Vector3 prevTargetPosition  = mKnowledge.TargetPosition;
			Vector3 targetPosition = mTargetGo.transform.position;
			mKnowledge.TargetPosition = targetPosition;
			// Speed is the distance in metres moved since the previous frame, not divided by time.
			// For example, moving 0.05 m in one frame gives 0.05. A stored position of zero counts
			// as no previous sample, so the first reading after Reset is 0.
			mKnowledge.TargetSpeed = (prevTargetPosition==Vector3.zero) ? 0 : (targetPosition-prevTargetPosition).magnitude;
			
			// target location info
			Vector3 enemyPosition = this.mController.transform.position;
			Vector3 targetLocation = mTargetGo.transform.position;
			
			Vector3 targetOffset = targetLocation - enemyPosition;
			
			// if target is too close ignore processing, it might end up with zero distance and this will
			// cause error/crash on next calculation
			if( targetOffset.sqrMagnitude <= Mathf.Epsilon ){
				// Returning early keeps the previous direction, distance and band flags. Position
				// and speed have already been updated by this point.
				return;
			}
			
			mKnowledge.TargetDirection = targetOffset.normalized;
			mKnowledge.TargetDistance = targetOffset.magnitude;
			mKnowledge.TargetDistanceSqrd = targetOffset.sqrMagnitude;
			
			float targetFacingAngle = Vector3.Angle(mTargetGo.transform.forward, enemyPosition-targetLocation);
			mKnowledge.TargetFacingMe = (targetFacingAngle<mTargetFacingAngleRange) ? true: false;
			mKnowledge.TargetFacingDirection = mTargetGo.transform.forward;
			
			// target within attack distance
			bool prevTargetWithinAttackDistance = mKnowledge.TargetWithinAttackDistance;
			// The bands use the distance between body positions, not the raised aim point used for
			// vision.
			bool targetWithinAttackDistance = (mKnowledge.TargetDistance<=mAttackDistance);
			
			// Only entering the band raises an event. Leaving it just clears the flag.
			if(prevTargetWithinAttackDistance!=targetWithinAttackDistance){
				if(targetWithinAttackDistance){
					// The event is raised before the flag is set, so handlers still read the old
					// value.
					mEventsDictionary["TargetWithinAttackDistanceEvent"].Notify();
					mKnowledge.TargetWithinAttackDistance = true;
				}
				else{
					mKnowledge.TargetWithinAttackDistance = false;
				}
			}
			
			// target within engage distance
			bool prevTargetWithinEngageDistance = mKnowledge.TargetWithinEngageDistance;
			// The bands are exclusive. With the defaults 2, 4 and 10, a distance of 1.5 is attack
			// only, 3 is engage only, 7 is pursue only, and 12 is none. This holds only while
			// attack < engage < pursue.
			bool targetWithinEngageDistance = (mKnowledge.TargetDistance<=mEngageDistance&&mKnowledge.TargetDistance>mAttackDistance);
			
			if(prevTargetWithinEngageDistance!=targetWithinEngageDistance){
				if(targetWithinEngageDistance){
					mEventsDictionary["TargetWithinEngageDistanceEvent"].Notify();
					mKnowledge.TargetWithinEngageDistance = true;
				}
				else{
					mKnowledge.TargetWithinEngageDistance = false;
				}
			}
			
			// target within pursue distance
			bool prevTargetWithinPursueDistance = mKnowledge.TargetWithinPursueDistance;
			// The lower bound is mEngageDistance, so this band starts where the engage band ends.
			bool targetWithinPursueDistance = (mKnowledge.TargetDistance<=mPursueDistance && mKnowledge.TargetDistance>mEngageDistance);
			
			if(prevTargetWithinPursueDistance!=targetWithinPursueDistance){
				if(targetWithinPursueDistance){
					mEventsDictionary["TargetWithinPursueDistanceEvent"].Notify();
					mKnowledge.TargetWithinPursueDistance = true;
				}
				else{
					mKnowledge.TargetWithinPursueDistance = false;
				}
			}
			
			// target attacking me
			bool prevTargetAttacking = mKnowledge.TargetAttackingMe;
			// The target counts as attacking me only within attack distance. An attack from
			// farther away is ignored.
			bool targetAttacking = mTarget.IsAttacking && mKnowledge.TargetDistance<=mAttackDistance;
 			
			if(prevTargetAttacking!=targetAttacking){
				if(targetAttacking){
					mEventsDictionary["TargetAttackingEvent"].Notify();
					mKnowledge.TargetAttackingMe = targetAttacking;
				}
				else{
					mKnowledge.TargetAttackingMe = false;
				}
			}
			
			// safe from target
			bool prevSafeFromTarget = mKnowledge.SafeFromTarget;
			// Unlike the bands, this check raises an event in both directions. With the defaults,
			// safety starts at 3 m, inside the engage band, so an engaged target can be either
			// safe or not.
			bool targetSafe = mKnowledge.TargetDistance>=mSafeFromTargetDistance;
			
			if(prevSafeFromTarget!=targetSafe){
				if(targetSafe){
					mEventsDictionary["SafeFromTargetEvent"].Notify();
					mKnowledge.SafeFromTarget = true;
				}
				else{
					mEventsDictionary["NotSafeFromTargetEvent"].Notify();
					mKnowledge.SafeFromTarget = false;
				}
			}
			
			// target dead
			bool prevTargetDead = mKnowledge.TargetDead;
			// Only becoming dead raises an event. A change back just clears the flag.
			bool targetDead = mTarget.IsDead;
			if(prevTargetDead!=targetDead){
				if(targetDead){
					mEventsDictionary["TargetDeadEvent"].Notify();		
					mKnowledge.TargetDead = true;
				}
				else{
					mKnowledge.TargetDead = false;
				}
			}
			
			// idle
			mKnowledge.TargetIdle = mTarget.IsIdle;
			
			// target moving
			mKnowledge.TargetMoving = mTarget.IsMoving;
			
			// target running
			mKnowledge.TargetRunning = mTarget.IsRunning;
			
			// target moving direction
			mKnowledge.TargetMovingDirection = (targetPosition-prevTargetPosition).normalized;
			
			// target hit
			mKnowledge.TargetHit = mTarget.IsHit;
			
			// target knockdowned
			mKnowledge.TargetKnockdowned = mTarget.IsKnockdowned;
			
			// Output is limited to every 30th frame while mDebug is on.
			if( mDebug && (Time.frameCount%30)==0 ){
				// target speed
				Debug.Log("mKnowledge.TargetSpeed: "+mKnowledge.TargetSpeed.ToString());
				
				Debug.Log ("mKnowledge.TargetPosition = "+mKnowledge.TargetPosition);
				Debug.Log ("mKnowledge.TargetDirection = "+mKnowledge.TargetDirection);
				Debug.Log ("mKnowledge.TargetFacingMe = "+mKnowledge.TargetFacingMe);
				Debug.Log ("mKnowledge.TargetDistance = "+mKnowledge.TargetDistance.ToString());
				Debug.Log ("mKnowledge.TargetAttackingMe = "+mKnowledge.TargetAttackingMe);
				Debug.Log ("mKnowledge.TargetIdle = "+mKnowledge.TargetIdle);
				Debug.Log ("mKnowledge.TargetDead = "+mKnowledge.TargetDead);
				Debug.Log ("mKnowledge.TargetKnockdowned = "+mKnowledge.TargetKnockdowned);
				Debug.Log ("mKnowledge.TargetMoving = "+mKnowledge.TargetMoving);
				Debug.Log ("mKnowledge.TargetHit = "+mKnowledge.TargetHit);
			}
		}
	}
	
	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// Called when enemy has been damage.
	/// </summary>
	virtual public void DamageMessage(damageParams damage){
		// The damage parameters are stored even when no handler takes the event.
		Knowledge.DamageParams = damage;
		
		// Hit is set only when some handler received DamageEvent. Nothing in this class clears it
		// except Reset.
		if(mEventsDictionary["DamageEvent"].Notify()){
			mKnowledge.Hit = true;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is spawn entrance transitioned.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is spawn entrance transitioned; otherwise, <c>false</c>.
	/// </returns>
	public bool IsSpawnEntranceTransitioned(){
		return mKnowledge.SpawnEntranceTransitioned;
	}
	
	/// <summary>
	/// Determines whether this instance is dead.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is dead; otherwise, <c>false</c>.
	/// </returns>
	public bool IsDead(){
		return mKnowledge.Dead;
	}
	
	/// <summary>
	/// Determines whether this instance is stunned.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is stunned; otherwise, <c>false</c>.
	/// </returns>
	public bool IsStunned(){
		return mKnowledge.Stun;
	}
	
	/// <summary>
	/// Determines whether enemy is hit.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is hit; otherwise, <c>false</c>.
	/// </returns>
	public bool IsHit(){
		return mKnowledge.Hit;
	}
	
	/// <summary>
	/// Determines whether this instance is waiting.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is waiting; otherwise, <c>false</c>.
	/// </returns>
	public bool IsWaiting(){
		return mKnowledge.Pause;
	}
	
	/// <summary>
	/// Determines whether this instance is low health.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is low health; otherwise, <c>false</c>.
	/// </returns>
	public bool IsLowHealth(){
		// Both thresholds are inclusive. With MaxHealth 100, health 33 is low, 50 is mid, and 66
		// is high.
		return mController.Health <= (mController.MaxHealth*0.33f);
	}
	
	/// <summary>
	/// Determines whether this instance is mid health.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is mid health; otherwise, <c>false</c>.
	/// </returns>
	public bool IsMidHealth(){
		// Mid is any value that is neither low nor high.
		return !(IsLowHealth()||IsHighHealth()); 
	}
	
	/// <summary>
	/// Determines whether this instance is high health.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is high health; otherwise, <c>false</c>.
	/// </returns>
	public bool IsHighHealth(){
		return mController.Health>=(mController.MaxHealth*0.66f);
	}
	
	/// <summary>
	/// Determines whether target is visible.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target visible; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetVisible(){
		return mKnowledge.TargetVisible;
	}
	
	/// <summary>
	/// Determines whether target is detected.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is detected; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetDetected(){
		return mKnowledge.TargetDetected;
	}
	
	/// <summary>
	/// Determines whether target is idle.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is idle; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetIdle(){
		return mKnowledge.TargetIdle;
	}
	
	/// <summary>
	/// Determines whether target is hit.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is hit; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetHit(){
		return mKnowledge.TargetHit;
	}
	
	/// <summary>
	/// Determines whether target is knockdowned.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is knockdowned; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetKnockdowned(){
		return mKnowledge.TargetKnockdowned;
	}
	
	/// <summary>
	/// Determines whether target is moving.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is moving; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetMoving(){
		return mKnowledge.TargetMoving;
	}
	
	/// <summary>
	/// Determines whether target is running.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is running; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetRunning(){
		return mKnowledge.TargetRunning;
	}
	
	/// <summary>
	/// Determines whether the enemy has been granted permission by squad to attack.
	/// </summary>
	/// <returns>
	/// <c>true</c> if have permission from squad to attack; otherwise, <c>false</c>.
	/// </returns>
	public bool HavePermissionFromSquadToAttack(){
		// Without a squad, the enemy may always attack.
		if( mController.Squad!=null ){
			if( mController.GetEnemyType()==enemyController.EnemyType.Weak ){
				return mController.Squad.CanWeakAttack;
			}
			else if( mController.GetEnemyType()==enemyController.EnemyType.Strong){
				return mController.Squad.CanStrongAttack;
			}
			else{
				// An unrecognised enemy type only logs a warning, then falls through and allows
				// the attack.
				Debug.LogWarning("Enemy type not implemented!");
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Determines whether target is same spicies.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is same spicies; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetSameSpicies(){
		return mKnowledge.TargetSameSpecies;
	}
	
	/// <summary>
	/// Determines whether target is attacking me.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target is attacking me; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetAttackingMe(){
		return mKnowledge.TargetAttackingMe;
	}
	
	/// <summary>
	/// Determines whether target is facing me.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target facing me; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetFacingMe(){
		return mKnowledge.TargetFacingMe;
	}
	
	/// <summary>
	/// Determines whether target is dead.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target dead; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetDead(){
		return mKnowledge.TargetDead;
	}
	
	/// <summary>
	/// Determines whether target is within attack distance.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target within attack distance; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetWithinAttackDistance(){
		return mKnowledge.TargetWithinAttackDistance;
	}
	
	/// <summary>
	/// Determines whether target is within engage distance.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target within engage distance; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetWithinEngageDistance(){
		return mKnowledge.TargetWithinEngageDistance;
	}
	
	/// <summary>
	/// Determines whether target is within pursue distance.
	/// </summary>
	/// <returns>
	/// <c>true</c> if target within pursue distance; otherwise, <c>false</c>.
	/// </returns>
	public bool IsTargetWithinPursueDistance(){
		return mKnowledge.TargetWithinPursueDistance;
	}
	
	/// <summary>
	/// Determines whether this instance is safe from target.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is safe from target; otherwise, <c>false</c>.
	/// </returns>
	public bool IsSafeFromTarget(){
		return mKnowledge.SafeFromTarget;
	}
	#endregion
	
	#region Virtual functions
	
	/// <summary>
	/// Raises the awake event.
	/// </summary>
	virtual protected void OnAwake(){}
	
	/// <summary>
	/// Raises the evaluate event.
	/// </summary>
	virtual protected void OnEvaluate(){}
	
	#endregion
}
