/*
 * Base for behavior tree nodes with several children. The children are stored in order, and each
 * composite shares one cached OnChildComplete delegate for subscribing to them. Subclasses decide
 * how children run and react through OnChildComplete. Exit force-terminates every child that is
 * still Running or Suspended before the composite reports its own completion.
 */
namespace Talvavan.BehaviorTree
{
    using System.Collections.Generic;
    using UnityEngine;

    /**
     * Base class for all behavior tree composites
     */
    public abstract class Composite
        : Behavior
    {
        public Composite(string name, 
            BehaviorTreeController controller, params Behavior[] behaviors)
        {
            Name = name;
            mController = controller;

            // On the first duplicate, the constructor logs and returns at once, so that child and
            // every later child are left out.
            for (int i = 0; i < behaviors.Length; ++i)
            {
                if (mChildren.Contains(behaviors[i]))
                {
                    Debug.LogError("Behavior already added! Remove duplicate entries of the behavior: " + behaviors[i].Name + " under subtree: " + Name);
                    return;
                }

                mChildren.Add(behaviors[i]);
            }

            if (mCachedHandler == null)
            {
                mCachedHandler = OnChildComplete;
            }
        }

        public override void Enter()
        {
            base.Enter();
            // base.Enter briefly sets Running; the composite then parks itself as Suspended while
            // its children do the work.
            Status = eStatus.kSuspended;
        }

        public override void Exit()
        {
            // A subclass is expected to set a final status before Exit; Running or Suspended at
            // this point is only logged.
            if (Status == eStatus.kRunning ||
                Status == eStatus.kSuspended)
            {
                Debug.LogError("Behavior exiting with status: " +
                    Status + "!");
            }

            if (mChildren.Count == 0)
            {
                Debug.LogWarning(GetType().ToString() + " has no children!");
            }

            // termainte most recently added children first
            for (int i = mChildren.Count - 1; i >= 0; --i)
            {
                if (mChildren[i].Status == eStatus.kRunning ||
                    mChildren[i].Status == eStatus.kSuspended)
                {
                    // The cached handler is removed before Terminate, so any completion the child
                    // raises afterwards does not reach this composite's OnChildComplete.
                    mChildren[i].OnCompleteEvent.Remove(mCachedHandler);
                    mController.Terminate(mChildren[i], eStatus.kForceTerminated);
                }
            }

            mCurrentIndex = 0;

            base.Exit();
        }

        public virtual void Add(Behavior child)
        {
            mChildren.Add(child);
        }

        protected abstract void OnChildComplete(Behavior child, eStatus status);

        protected const int mRandomSeed = 12345;
        protected BehaviorTreeController mController;
        protected Behavior mSelectedBehavior;
        protected List<Behavior> mChildren = new List<Behavior>();
        protected int mCurrentIndex;
        /// <summary>
        /// Every composite is seeded with the same constant, 12345.
        /// </summary>
        protected RandomGenerator mRandom = new RandomGenerator(mRandomSeed);
        protected OnBehaviorCompleteHandler mCachedHandler;
    }
}
