using UnityEngine;
using System;
using System.Collections.Generic;
using Talvavan.AI;

namespace Talvavan.AI
{
    /// <summary>
    /// Base of every tree node. Update is called once per tick and reports running, success or
    /// failure; Reset puts the node back so its next Update starts from scratch.
    /// </summary>
    public abstract class Node
    {
        public abstract eResult Update(BehaviorTreeController manager);
        public abstract void Reset();
    }

    // Leaf
    public class Action : Node
    {
        public Action(IAction action)
	    {
	        mAction = action;
	    }

	    public override void Reset()
	    {
	        mAction.Reset();
	    }

	    public override eResult Update(BehaviorTreeController manager)
	    {
	        // Execute is called every tick. A finished action is reset so the next visit restarts
	        // it, and a running one is recorded on the controller as the active action.
	        eResult result = mAction.Execute();
            if (result != eResult.kRunning)
	        {
	            Reset();
	        }
	        else
	        {
                manager.ActiveAction = mAction;
	        }

	        return result;
	    }

	    private IAction mAction;
	}

	/* 
	    Decorators 
	*/
    public abstract class Decorator : Node
    {
        public Decorator(Node node)
        {
            mNode = node;
        }

        public override void Reset()
        {
            mNode.Reset();
        }

        public override eResult Update(BehaviorTreeController manager)
        {
            return mNode.Update(manager);
        }

        private Node mNode;
    }

    public class Wait : Decorator
    {
        public Wait(float seconds, Node node) : base(node)
        {
            mSeconds = seconds;
        }

        public override void Reset()
        {
            mStartTime = 0.0f;
            base.Reset();
        }

        public override eResult Update(BehaviorTreeController manager)
        {
            // A zero start time means the wait has not begun. The first tick only records the time
            // and reports running, so the child is updated on a later tick. For example, with 2
            // seconds and a start at 10.0, the child first runs on the first tick after 12.0.
            if (mStartTime == 0f)
            {
                mStartTime = Time.time;
            }
            else if (Time.time - mStartTime > mSeconds)
            {
                var result = base.Update(manager);

                // The timer is cleared whatever the child returned. If the child is still running,
                // the next Update waits the full delay again before updating it.
                mStartTime = 0.0f;

                return result;
            }

            return eResult.kRunning;
        }

        private float mStartTime;
        private float mSeconds;
    }

    public class LimitExecution : Decorator
    {
        public LimitExecution(float seconds, Node node) : base(node)
        {
            mSeconds = seconds;
        }

        public override void Reset()
        {
            base.Reset();

            mStartTime = 0.0f;
        }

        public override eResult Update(BehaviorTreeController manager)
        {
            // Start counting
            const float kEpsilon = 0.001f;
            // A start time at or below the epsilon counts as not started. The check uses the
            // epsilon rather than exact zero.
            if (mStartTime <= kEpsilon)
            {
                mStartTime = Time.time;
            }

            eResult result = base.Update(manager);

            if (result == eResult.kRunning)
            {
                // A child still running after the limit is reset and reported as success, not
                // failure. For example, with 3 seconds and a start at 5.0, the first tick after
                // 8.0 returns success.
                if (Time.time - mStartTime > mSeconds)
                {
                    Reset();

                    // Force node completion with success!
                    return eResult.kSuccess;
                }
            }
            else
            {
                // Any finished result clears the timer, so the next run gets the full limit again.
                Reset();
            }

            return result;
        }

        private float mStartTime;
        private float mSeconds;
    }

	/*
	    Composite
	*/
    public abstract class Composite : Node
    {
        public override void Reset()
        {
            // Only the child at mCurrentIndex is reset, since it is the only one that can have
            // been left running. An empty list logs a warning instead of indexing.
            if (mChildren.Count > 0)
            {
                mChildren[mCurrentIndex].Reset();
            }
            else
            {
                Debug.LogWarning(GetType() + " has no children!");
            }

            mCurrentIndex = 0;
        }

        public virtual void Add(Node child)
        {
            mChildren.Add(child);
        }

        protected Composite() { }

        /// <summary>
        /// Every composite is constructed with this same seed.
        /// </summary>
        protected const int mRandomSeed = 12345;
        protected int mCurrentIndex;
        protected List<Node> mChildren = new List<Node>();

        protected RandomGenerator mRandom = new RandomGenerator(mRandomSeed);
    }

    public class Selector : Composite
    {
        public Selector() { }

        public override eResult Update(BehaviorTreeController manager)
        {
            eResult result = eResult.kFailure;

            // Resumes at the child that was running last tick, so earlier children are not re-run
            // meanwhile. The first success ends the loop; if every child fails, the result is
            // failure, and an empty list also gives failure.
            for (int i = mCurrentIndex; i < mChildren.Count; ++i)
            {
                result = mChildren[i].Update(manager);

                if (result == eResult.kRunning)
                {
                    // Store the running child node index.
                    // We want to start iterating the next time Update is called from this node
                    mCurrentIndex = i;
                    return result;
                }
                if (result == eResult.kSuccess)
                {
                    break;
                }
            }

            // Reset runs after both success and failure, so the next call starts again at the
            // first child.
            Reset();

            return result;
        }
    }

    /// <summary>
    /// Chooses action based on priority: actions in order from first(high priority) to last (low priority)
    /// </summary>
    public class PrioritySelector : Composite
    {
        public PrioritySelector() { }

        public override eResult Update(BehaviorTreeController manager)
        {
            eResult result = eResult.kFailure;

            // Check actions in order from start of the childnren list and choose first one that returns status running or success
            // Actions in the children nodes list are considered in priority order from first (high priority) to last (low priority)
            for (int i = 0; i < mChildren.Count; ++i)
            {
                // The scan always starts at the first child, so a higher-priority child can take
                // over from a lower one that is running.
                result = mChildren[i].Update(manager);

                if (result == eResult.kRunning)
                {
                    // If current child node was running and its priority (read as index in list) is higher than then running, reset the previous running node
                    if (i < mCurrentIndex && mCurrentIndex >= 0 && mCurrentIndex < mChildren.Count)
                    {
                        // The lower-priority child being taken over is reset, so it cannot later
                        // resume from the middle.
                        mChildren[mCurrentIndex].Reset();
                    }

                    // Store the running child node index.
                    // We want to start iterating the next time Update is called from this node
                    mCurrentIndex = i;
                    return result;
                }
                if (result == eResult.kSuccess)
                {
                    break;
                }
            }

            Reset();

            return result;
        }
    }

    // A custom node for enemy-zombie's PreAttack sequence.
    public class RandomSelector : Composite
    {
        public RandomSelector() {}

        public override void Reset()
        {
            if (mRunning)
            {
                mChildren[mCurrentIndex].Reset();
            }
            mRunning = false;
        }

        public override eResult Update(BehaviorTreeController manager)
        {
            // A child is drawn only when none is running. Once one reports running, that same
            // child is updated each tick until it finishes.
            if (mRunning == false)
            {
                mCurrentIndex = mRandom.Range(0, mChildren.Count);
            }

            eResult result = mChildren[mCurrentIndex].Update(manager);
            if (result != eResult.kRunning)
            {
                Reset();
            }
            else
            {
                mRunning = true;
            }

            return result;
        }

        private bool mRunning = false;
    }

    /// <summary>
    /// Selects a child node to execute based on a given chance (weight)
    /// </summary>
    public class ProbabilitySelector : Composite
    {
        public ProbabilitySelector() { }

        public override void Reset()
        {
            // -1 means no child is chosen. Clearing it makes the next Update draw again.
            if (mRunningNodeIndex >= 0)
            {
                mChildren[mRunningNodeIndex].Reset();
                mRunningNodeIndex = -1;
            }

            mRunning = false;
        }

        public void Add(Node child, float weight)
        {
            // Calculate a accumulating weight range
            mWeightsSum += weight;
            // Weights are stored as running totals. For example, weights 1, 3 and 6 become 1, 4
            // and 10 with a sum of 10. Children added through the one-argument Add get no entry,
            // and the selection loop expects one entry per child.
            mWeights.Add(mWeightsSum);

            // Add the child node
            Add(child);
        }

        public override eResult Update(BehaviorTreeController manager)
        {
            // With no children, failure is returned before any index is used.
            if(mChildren.Count == 0)
            {
                return eResult.kFailure;
            }

            if (mRunning == false)
            {
                // The draw is scaled to the weight sum and matched to the first running total it
                // does not exceed. For example, 0.35 × 10 = 3.5, which selects the second child
                // (total 4).
                float randomValue = mRandom.Range(0.0f, 1.0f) * mWeightsSum;

                // Select child node based on weight
                for (int i = 0; i < mChildren.Count; ++i)
                {
                    if (randomValue <= mWeights[i])
                    {
                        mRunningNodeIndex = i;
                        break;
                    }
                }

                // No child node was selected, choose random node
                if(mRunningNodeIndex == -1)
                {
                    mRunningNodeIndex = mRandom.Range(0, mChildren.Count - 1);
                }
            }

            eResult result = mChildren[mRunningNodeIndex].Update(manager);
            if (result != eResult.kRunning)
            {
                Reset();
            }
            else
            {
                mRunning = true;
            }

            return result;
        }

        private bool mRunning = false;
        private int mRunningNodeIndex = -1;
        private List<float> mWeights = new List<float>();
        private float mWeightsSum = 0f;
    }

    public class Sequence : Composite
    {
        public Sequence() { }

        public override eResult Update(BehaviorTreeController manager)
        {
            eResult result = eResult.kFailure;

            for (int i = mCurrentIndex; i < mChildren.Count; ++i)
            {
                // The index is stored before the update, so a running child is resumed directly on
                // the next tick. The first failure stops the sequence; success needs every child
                // to succeed, and an empty list gives failure.
                mCurrentIndex = i;

                result = mChildren[i].Update(manager);
                if (result == eResult.kRunning)
                {
                    return result;
                }

                if (result == eResult.kFailure)
                {
                    break;
                }
            }

            Reset();

            return result;
        }
    }

    /// <summary>
    /// A node that updates the Master node and the Children nodes
    /// There's a failure policy and a completion policy.
    /// </summary>
    public class Parallel : Composite
    {
        public enum eFailurePolicy
        {
            kOneFail,
            kAllFail
        }
        public enum eCompletionPolicy
        {
            kOneComplete,
            kAllComplete
        }


        public Parallel(Node masterNode, eFailurePolicy failPolicy, eCompletionPolicy completionPolicy)
        {
            mMasterNode = masterNode;
            mFailurePolicy = failPolicy;
            mCompletionPolicy = completionPolicy;
        }

        public override void Reset()
        {
            foreach (Node child in mChildren)
            {
                child.Reset();
            }
            mCurrentIndex = 0;

            mMasterNode.Reset();
            // The master status goes back to failure, so a fresh start is not read as a master
            // that was running.
            mMasterNodeStatus = eResult.kFailure;
        }

        public override eResult Update(BehaviorTreeController manager)
        {
            eResult result = eResult.kFailure;

            // The previous status separates a master that fails after it was running, which ends
            // the node, from one that fails on this tick without having run. In the second case
            // the children still update.
            eResult prevMasterNodeStatus = mMasterNodeStatus;
            mMasterNodeStatus = mMasterNode.Update(manager);

            result = mMasterNodeStatus;
            // A master success completes the whole node, whatever state the children are in.
            if(result == eResult.kSuccess)
            {
                Reset();
                return result;
            }
            //     if it failed and it was previously running, no reason to keep going. FAIL!
            else if(result == eResult.kFailure && prevMasterNodeStatus == eResult.kRunning)
            {
                Reset();
                return eResult.kFailure;
            }

            // Initial result is running, update this with the child nodes
            result = eResult.kRunning;

            int failCount = 0;
            int successCount = 0;
            // Loop through children nodes
            for (int i = 0; i < mChildren.Count; ++i)
            {
                // Every child is updated each tick. The one-fail and one-complete policies can
                // end the node early; the all-fail and all-complete policies are checked below.
                eResult childResult = mChildren[i].Update(manager);
                if (childResult == eResult.kFailure)
                {
                    // If one child fails and we are set on that happening, its over, return fail
                    if (mFailurePolicy == eFailurePolicy.kOneFail)
                    {
                        Reset();
                        return eResult.kFailure;
                    }

                    failCount += 1;
                    continue;
                }

                if (childResult == eResult.kSuccess)
                {
                    // If one child finishes and we are set on that happening, its over, return success
                    if (mCompletionPolicy == eCompletionPolicy.kOneComplete)
                    {
                        Reset();
                        return eResult.kSuccess;
                    }

                    successCount += 1;
                    continue;
                }
            }

            if (mChildren.Count > 0 && mFailurePolicy == eFailurePolicy.kAllFail && failCount == mChildren.Count)
            {
                Reset();
                return eResult.kFailure;
            }
            if (mChildren.Count > 0 && mCompletionPolicy == eCompletionPolicy.kAllComplete && successCount == mChildren.Count)
            {
                Reset();
                return eResult.kSuccess;
            }

            return result;
        }

        private Node mMasterNode;
        private eFailurePolicy mFailurePolicy;
        private eCompletionPolicy mCompletionPolicy;
        private eResult mMasterNodeStatus = eResult.kFailure;
    }

    /*
        Decorator Hybrid, runs its node only while a condition holds (optionally negated), or until the node completes
    */
    public class Watch : Decorator
    {
        private ConditionFn mCondition;
        private bool mNegateConditioneResult;
        private bool mMustCompleteAction;
        private bool mRunning;

        public Watch(
            ConditionFn condition,
            Node node,
            bool negateConditioneResult = false,
            bool mustCompleteAction = false) : base(node)
        {
            mCondition = condition;
            mNegateConditioneResult = negateConditioneResult;
            mMustCompleteAction = mustCompleteAction;
        }

        public override void Reset()
        {
            base.Reset();
            mRunning = false;
        }

        public override eResult Update(BehaviorTreeController manager)
        {
            eResult result = eResult.kFailure;

            // The condition is checked every tick, even while the child runs. A running result
            // from the condition passes through the negation unchanged.
            result = mCondition();
            if( mNegateConditioneResult )
            {
                if( result == eResult.kSuccess )
                {
                    result = eResult.kFailure;
                }
                else if( result == eResult.kFailure )
                {
                    result = eResult.kSuccess;
                }
            }

            // With mustCompleteAction, a child that has started keeps being updated until it
            // finishes, even after the condition stops holding.
            if (result == eResult.kSuccess || (mRunning && mMustCompleteAction))
            {
                result = base.Update(manager);

                if (result == eResult.kRunning)
                {
                    // Remember that our action is running
                    mRunning = true;
                    return result;
                }
            }

            // When the condition stops holding, the running child is reset, and the condition's
            // own result is returned.
            Reset();
            return result;
        }
    }
}
