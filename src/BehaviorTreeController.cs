/*
 * Runs behavior trees by keeping active behaviors in a scheduler queue and giving each running one
 * a tick in every Unity update phase. When Update finds the queue empty, it inserts the assigned
 * root, so a finished tree starts over on the next frame. Insert queues a behavior and calls its
 * Enter; the composites use Enter to insert their chosen child behind themselves. Each pass
 * removes every queued behavior once, puts still-running ones back at the end, and hands success
 * or failure to Terminate, which sets the status and calls Exit. A behavior with any other status
 * is dropped from the queue without being terminated.
 */
using System;
using UnityEngine;
using Talvavan.BehaviorTree;
/*
 * Behavior Tree Controller
 * 
 * This is the execution engine responsible for executing the behavior trees.
 * */
public sealed class BehaviorTreeController : MonoBehaviour  
{
    //------------------------------------------------
    // Behavior tree logic is stored in a scheduler
    private Scheduler<Behavior> mBehaviorScheduler = new Scheduler<Behavior>(48);
    /// <summary>
    /// Root of the tree. It is only set through Tree and is only inserted by Update when the queue
    /// is empty.
    /// </summary>
    private Behavior mRoot = null;
    /// <summary>
    /// Logs each Insert and Terminate.
    /// </summary>
    public bool mDebug = false;
    /// <summary>
    /// Logs the start and end of each pass and every behavior it visits.
    /// </summary>
    public bool mDebugScheduler = false;
    //------------------------------------------------    
    public Behavior Tree
    {
        // Assigning a root doesn't start it. It is inserted on the next Update that finds the
        // queue empty, so a tree already queued keeps running until it drains or Reset is called.
        set { mRoot = value; }
    }
    //------------------------------------------------
    void OnDisable()
    {
        // Disabling the component force-terminates everything queued, so the next Update after
        // re-enabling starts again from the root.
        Reset();
    }
    //------------------------------------------------
    // Call to reset all processing and completely terminate the stack.
    public void Reset()
    {
        // The count is read once, so the loop is bounded by the entries present when Reset began.
        int count = mBehaviorScheduler.Count;
        for (int i = 0; i < count; ++i)
        {
            Behavior Behavior = mBehaviorScheduler.RemoveFront();
            // Behaviors still kInvalid are dropped without Exit. All others get kForceTerminated,
            // which the composites waiting on them forward to their own Terminate.
            if (Behavior.Status != eStatus.kInvalid)
            {
                Terminate(Behavior, eStatus.kForceTerminated);
            }                    
        }                    
        mBehaviorScheduler.Reset();     
    }   
    //------------------------------------------------
    //------------------------------------------------
    public void Insert(Behavior behavior)
    {         
        // This check only logs: the behavior is still queued and entered below.
        if (behavior.Status == eStatus.kRunning || behavior.Status == eStatus.kSuspended)
        {
            Debug.LogError("GameObject: " + gameObject.name + ". Node: Name: " + behavior.Name + "Type: " + behavior.GetType().ToString() + " cannot be inserted with status " + behavior.Status);                     
        }        
        mBehaviorScheduler.AddBack(behavior);
        // All behavior begin in invalid state and we call enter first time when we encounter them.
        if (mDebug)
        {
            Debug.Log("Entering behavior : " + behavior.Name);                     
        }
        // Enter runs after the behavior is queued, so a composite that inserts its child from
        // Enter puts that child behind itself in the queue.
        behavior.Enter();
    }
    //------------------------------------------------
    public void Terminate(Behavior behavior, eStatus status)
    {
        // This check only logs: the given status is still applied.
        if (status == eStatus.kRunning || status == eStatus.kSuspended)
        {
            Debug.LogError("Node cannot be terminated with status " + status);                        
        }
        // The status is set before Exit, so code reached from Exit sees the final result rather
        // than kRunning.
        behavior.Status = status;
        if (mDebug)
        {
            // For an unnamed behavior, the declaring type of a nested class is printed, falling
            // back to the behavior's own type.
            Debug.Log("Terminating behavior : " + (behavior.Name == String.Empty ? (behavior.GetType().DeclaringType ?? behavior.GetType()).ToString() : behavior.Name) + " status : " + status);                     
        }          
        behavior.Exit();
    }
    //------------------------------------------------
    //------------------------------------------------    
    public void Update()
    {
        // Nothing is ticked while time doesn't advance, for example when Time.timeScale is zero,
        // and the root isn't inserted either.
        if (Time.deltaTime==0f)
        {
            return;
        }

        // An empty queue means no tree is active: at start, after Reset, or after the root and all
        // its children have left the queue. Reinserting mRoot restarts the tree.
        if (mBehaviorScheduler.Count == 0)
        {
            if(mRoot != null)
            {
                Insert(mRoot);
            }
            else
            {
                return;
            }
        }
        if (mDebugScheduler)
        {         
            Debug.Log("****** Start behavior processing : UPDATE *******");             
        }

        // The count is read before the loop, so behaviors re-added or inserted during the pass sit
        // past it and run next pass, and each behavior is ticked at most once per pass. Example:
        // with queue [A] and A running, A is removed, updated and re-added, and the loop stops
        // after one step.
        int count = mBehaviorScheduler.Count;        
        for (int i = 0; i < count; ++i)
        {            
            // Schedule an behavior to be updated/executed.
            Behavior behavior = mBehaviorScheduler.RemoveFront();
            // A null entry ends the whole pass, and the entries not yet reached stay queued.
            if (behavior == null)
            {
                return;   
            }
            if (mDebugScheduler)
            {         
                Debug.Log("Scheduler executing behavior : " + (behavior.Name == string.Empty ? behavior.GetType().Name : behavior.Name));             
            }           
            // Check the state of the current behavior 
            // Execute this behavior
            if (behavior.Status == eStatus.kRunning)
            {
                behavior.Update();
            }
            // Check execution status of behavior. If it has terminated, remove
            // from stack.
            if (behavior.Status != eStatus.kRunning)
            {
                // Only success and failure are terminated here. Any other non-running status, such
                // as a composite suspended on its child, just leaves the queue without Exit and is
                // finished through its child's completion handler.
                if(behavior.Status == eStatus.kSuccess || behavior.Status == eStatus.kFailure)
                {
                    Terminate(behavior, behavior.Status);
                }
            }
            else
            {
                // Still running, so it goes to the back and is ticked again on the next pass.
                mBehaviorScheduler.AddBack(behavior);   
            }
        }   
        if (mDebugScheduler)
        {         
            Debug.Log("****** End behavior processing *********");             
        }    
    }

    /// <summary>
    /// Same pass as Update, but it calls FixedUpdate on running behaviors. It never inserts the
    /// root, so nothing runs here until Update has started a tree.
    /// </summary>
    public void FixedUpdate()
    {    
        if (Time.deltaTime==0f)
        {
            return;
        }
        if (mDebugScheduler)
        {         
            Debug.Log("****** Start behavior processing FIXED UPDATE *******");             
        }
        
        int count = mBehaviorScheduler.Count;        
        for (int i = 0; i < count; ++i)
        {            
            // Schedule an behavior to be updated/executed.
            Behavior behavior = mBehaviorScheduler.RemoveFront();
            if (behavior == null)
            {
                return;   
            }
            if (mDebugScheduler)
            {         
                Debug.Log("Scheduler executing behavior : " + (behavior.Name == string.Empty ? behavior.GetType().Name : behavior.Name));             
            }
            // Check the state of the current behavior 
            // Execute this behavior
            if (behavior.Status == eStatus.kRunning)
            {
                behavior.FixedUpdate();
            }
            // Check execution status of behavior. If it has terminated, remove
            // from stack.
            if (behavior.Status != eStatus.kRunning)
            {
                if(behavior.Status == eStatus.kSuccess || behavior.Status == eStatus.kFailure)
                {
                    Terminate(behavior, behavior.Status);
                }
            }
            else
            {
                mBehaviorScheduler.AddBack(behavior);   
            }
        }   
        if (mDebugScheduler)
        {         
            Debug.Log("****** End behavior processing *********");             
        }    
   }

   /// <summary>
   /// Same pass as FixedUpdate, but it calls LateUpdate. A behavior may finish in any of the three
   /// phases.
   /// </summary>
   public void LateUpdate()
   {
        if (Time.deltaTime==0f)
        {
            return;
        }
        if (mDebugScheduler)
        {         
            Debug.Log("****** Start behavior processing LATEUPDFATE *******");             
        }

        int count = mBehaviorScheduler.Count;
        for (int i = 0; i < count; ++i)
        {            
            // Schedule an behavior to be updated/executed.
            Behavior behavior = mBehaviorScheduler.RemoveFront();
            if (behavior == null)
            {
                return;   
            }
            if (mDebugScheduler)
            {         
                Debug.Log("Scheduler executing behavior : " + (behavior.Name == string.Empty ? behavior.GetType().Name : behavior.Name));             
            }
            // Check the state of the current behavior 
            // Execute this behavior
            if (behavior.Status == eStatus.kRunning)
            {
                behavior.LateUpdate();
            }
            // Check execution status of behavior. If it has terminated, remove
            // from stack.
            if (behavior.Status != eStatus.kRunning)
            {
                if(behavior.Status == eStatus.kSuccess || behavior.Status == eStatus.kFailure)
                {
                    Terminate(behavior, behavior.Status);
                }
            }
            else
            {
                mBehaviorScheduler.AddBack(behavior);   
            }
        }   
        if (mDebugScheduler)
        {         
            Debug.Log("****** End behavior processing *********");             
        }    
   }
}
