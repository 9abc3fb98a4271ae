/*
 * Abstract base MonoBehaviour for enemy AI that requires a BehaviorTreeController and a
 * PerceptionController on the same GameObject. Awake caches those components and the
 * enemyController, then calls the OnAwake hook; Start calls InitBehaviorTree and then OnStart, so
 * subclasses build their tree after every component is cached. The nested listener behaviors tie
 * behavior-tree nodes to named perception events: each one adds its cached handler to a perception
 * event list on Enter and removes it on Exit. Pause, Resume and Reset forward to the components
 * and keep a local paused flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Talvavan.BehaviorTree;

[RequireComponent(typeof(BehaviorTreeController))]
[RequireComponent(typeof(PerceptionController))]
public abstract class AIController : MonoBehaviour
{
    private BehaviorTreeController mBehaviorTreeController;
    private PerceptionController mPerception;
    /// <summary>
    /// Fetched with GetComponent but not listed in RequireComponent, so it is null when the
    /// GameObject has no enemyController.
    /// </summary>
    private enemyController mController;
    /// <summary>
    /// Set by Pause and cleared by Resume and Reset; IsPaused is the only reader in this class.
    /// </summary>
    private bool  	 mPaused;

    /// <summary>
    /// Base for leaf behaviors that wait on a perception event. A subclass subscribes
    /// mCachedEventHandler to one EventsDictionary entry in Enter and unsubscribes it in Exit. When
    /// the event fires, the handler (DefaultHandle unless a subclass replaces it) marks the
    /// listener Success.
    /// </summary>
    public abstract class BaseEventListener
        : EventListener
    {
        /// <summary>
        /// A null controller is only logged, not rejected, so construction still completes; the
        /// listener then fails later, when Enter dereferences mController.Perception.
        /// </summary>
        public BaseEventListener(AIController controller)
        {
            if (controller == null)
            {
                Debug.LogError("AIController cannot be null!");
            }

            mController = controller;

            // The method-group delegate is created once, so Enter and Exit pass the same delegate
            // object to Add and Remove on the event list.
            if (mCachedEventHandler == null)
            {
                mCachedEventHandler = DefaultHandle;
            }
        }

        public virtual string GetId()
        {
            return "BaseEventListener";
        }

        /// <summary>
        /// Only sets Status to Success. It does not call Exit, so the listener stays subscribed
        /// until something else exits it.
        /// </summary>
        protected virtual void DefaultHandle()
        {
            Status = eStatus.kSuccess;
        }

        protected PerceptionController.PerceptionEventHandler mCachedEventHandler;
        protected AIController mController;
    }
    /// <summary>
    /// Completes when the perception controller raises TargetInvisibleEvent.
    /// </summary>
    public class TargetNotVisibleListener : BaseEventListener
    {
        /// <summary>
        /// A const, so the id can be read from the type without an instance; GetId returns it.
        /// </summary>
        public const string mId = "TargetNotVisibleListener";
        public TargetNotVisibleListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter() 
        {
            base.Enter();
            // base.Enter runs first, so Status is already Running by the time the handler can be
            // called and set it to Success.
            mController.Perception.EventsDictionary["TargetInvisibleEvent"].Add(mCachedEventHandler);
        }
        public override void Exit() 
        { 
            // The handler is removed before base.Exit, so the listener is detached from the
            // perception event before completion handlers run.
            mController.Perception.EventsDictionary["TargetInvisibleEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetVisibleEvent is raised.
    /// </summary>
    public class TargetVisibleListener : BaseEventListener
    {
        public const string mId = "TargetVisibleListener";
        public TargetVisibleListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter() 
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetVisibleEvent"].Add(mCachedEventHandler);
        }
        public override void Exit() 
        {
            mController.Perception.EventsDictionary["TargetVisibleEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetWithinAttackDistanceEvent is raised.
    /// </summary>
    public class TargetWithinAttackDistanceListener : BaseEventListener
    {
        public const string mId = "TargetWithinAttackDistanceListener";
        public TargetWithinAttackDistanceListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetWithinAttackDistanceEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetWithinAttackDistanceEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetWithinPursueDistanceEvent is raised.
    /// </summary>
    public class TargetWithinPursueDistanceListener : BaseEventListener
    {
        public const string mId = "TargetWithinPursueDistanceListener";
        public TargetWithinPursueDistanceListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetWithinPursueDistanceEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetWithinPursueDistanceEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetWithinEngageDistanceEvent is raised.
    /// </summary>
    public class TargetWithinEngageDistanceListener : BaseEventListener
    {
        public const string mId = "TargetWithinEngageDistanceListener";
        public TargetWithinEngageDistanceListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetWithinEngageDistanceEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetWithinEngageDistanceEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when SafeFromTargetEvent is raised.
    /// </summary>
    public class SafeFromTargetListener : BaseEventListener
    {
        public const string mId = "SafeFromTargetListener";
        public SafeFromTargetListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["SafeFromTargetEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["SafeFromTargetEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when NotSafeFromTargetEvent is raised.
    /// </summary>
    public class NotSafeFromTargetListener : BaseEventListener
    {
        public const string mId = "NotSafeFromTargetListener";
        public NotSafeFromTargetListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["NotSafeFromTargetEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["NotSafeFromTargetEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetDeadEvent is raised.
    /// </summary>
    public class TargetDeadListener : BaseEventListener
    {
        public const string mId = "TargetDeadListener";
        public TargetDeadListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetDeadEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetDeadEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Subscribes to the TargetDeadEvent entry, the same key used by TargetDeadListener.
    /// </summary>
    public class TargetAliveListener : BaseEventListener
    {
        public const string mId = "TargetAliveListener";
        public TargetAliveListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetDeadEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetDeadEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetAttackingEvent is raised.
    /// </summary>
    public class TargetAttackingListener : BaseEventListener
    {
        public const string mId = "TargetAttackingListener";
        public TargetAttackingListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetAttackingEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetAttackingEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetRetreatingEvent is raised.
    /// </summary>
    public class TargetRetreatingListener : BaseEventListener
    {
        public const string mId = "TargetRetreatingListener";
        public TargetRetreatingListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetRetreatingEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetRetreatingEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when TargetFleeingEvent is raised.
    /// </summary>
    public class TargetFleeingListener : BaseEventListener
    {
        public const string mId = "TargetFleeingListener";
        public TargetFleeingListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["TargetFleeingEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["TargetFleeingEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when DamageEvent is raised.
    /// </summary>
    public class DamageListener : BaseEventListener
    {
        public const string mId = "DamageListener";
        public DamageListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["DamageEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["DamageEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when StunnedEvent is raised.
    /// </summary>
    public class StunnedListener : BaseEventListener
    {
        public const string mId = "StunnedListener";
        public StunnedListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["StunnedEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["StunnedEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when DeadEvent is raised.
    /// </summary>
    public class DeadListener : BaseEventListener
    {
        public const string mId = "DeadListener";
        public DeadListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["DeadEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["DeadEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Reports the id WaitListener through GetId and completes when PauseEvent is raised.
    /// </summary>
    public class PauseListener : BaseEventListener
    {
        public const string mId = "WaitListener";
        public PauseListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["PauseEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["PauseEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    /// <summary>
    /// Completes when ResumeEvent is raised.
    /// </summary>
    public class ResumeListener : BaseEventListener
    {
        public const string mId = "ResumeListener";
        public ResumeListener(AIController controller)
            : base(controller) { }
        public override string GetId()
        {
            return mId;
        }
        public override void Enter()
        {
            base.Enter();
            mController.Perception.EventsDictionary["ResumeEvent"].Add(mCachedEventHandler);
        }
        public override void Exit()
        {
            mController.Perception.EventsDictionary["ResumeEvent"].Remove(mCachedEventHandler);
            base.Exit();
        }
    }
    
    
    /// <summary>
    /// Caches the components before calling OnAwake, so subclass code in OnAwake can use
    /// Perception, BehaviorTreeController and Controller. SetTarget may also call this method
    /// directly.
    /// </summary>
    protected void Awake()
    {
        mBehaviorTreeController = GetComponent<BehaviorTreeController>();
        mPerception = GetComponent<PerceptionController>();
        mController = GetComponent<enemyController>();

        OnAwake();
    }
    
    /// <summary>
    /// InitBehaviorTree runs before OnStart, so OnStart can rely on the tree already being built.
    /// </summary>
    protected void Start()
    {
        InitBehaviorTree();
        OnStart();
    }
    
    /// <summary>
    /// Keeps both required components enabled or disabled together with this one.
    /// </summary>
    protected void OnEnable()
    {
        Perception.enabled = true;
        BehaviorTreeController.enabled = true;
    }
    
    protected void OnDisable()
    {
        Perception.enabled = false;
        BehaviorTreeController.enabled = false;
    }
    
    public void Resume()
    {
        Perception.Resume();
        mPaused = false;
    }
    
    /// <summary>
    /// Perception is paused before the flag is set, so IsPaused turns true only after
    /// Perception.Pause has returned.
    /// </summary>
    public void Pause()
    {
        Perception.Pause();
        mPaused = true;
    }
    
    /// <summary>
    /// mPaused is cleared before the null check, so the flag resets even when the components are
    /// not cached yet. In that case the components are not reset.
    /// </summary>
    public void Reset()
    {
        mPaused = false;
        if (mBehaviorTreeController == null || mPerception == null)
        {
            return;
        }
        BehaviorTreeController.Reset();
        Perception.Reset();
    }
    
    protected PerceptionController Perception
    {
        get { return mPerception; }
    }
    
     protected BehaviorTreeController BehaviorTreeController
    {
        get { return mBehaviorTreeController; }
    }
     
    protected enemyController Controller
    {
        get { return mController; }
    }

    public bool IsPaused
    {
        get { return mPaused; }
    }
   
    protected virtual void OnAwake()
    {
    }
    
    protected virtual void OnStart()
    {
    }
    
    protected virtual void OnUpdate()
    {
    }
    
    /// <summary>
    /// Subclasses build their behavior tree here; Start calls it once, before OnStart.
    /// </summary>
    protected virtual void InitBehaviorTree()
    {
    }
    
    /// <summary>
    /// If the components are not cached yet, Awake runs here to cache them. That also runs OnAwake,
    /// which can then run a second time when Unity calls Awake itself.
    /// </summary>
    public void SetTarget(GameObject target)
    {
        if (mPerception == null)
        {
            Awake();
        }
        mPerception.SetTarget(target);
    }
    
    /// <summary>
    /// Unlike SetTarget, this does not force initialization; it returns null until Awake has cached
    /// the perception component.
    /// </summary>
    public GameObject GetTarget()
    {
        if (mPerception == null)
        {
            return null;
        }
        return mPerception.GetTarget();
    }
}
