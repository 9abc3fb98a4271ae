/*
 * Picks one child at random, with chances proportional to the given weights, and finishes with
 * that child's result. Weights are stored as running totals in child order, so a random value
 * scaled by the total selects the first child whose total reaches it. Enter subscribes to the
 * chosen child's completion and inserts it through the controller. OnChildComplete unsubscribes
 * and terminates this node with the child's status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talvavan.BehaviorTree
{
    //-----------------------------------------------------------------
    public class ProbabilitySelector : Composite
    {        
        /// <summary>
        /// Sum of all weights, used to scale the random value.
        /// </summary>
        private float                   mWeightsSum = 0.0f;
        /// <summary>
        /// Cumulative sums, one per child in child order. For example, weights 1, 3 and 2 give [1,
        /// 4, 6].
        /// </summary>
        private List<float>             mWeights = new List<float>();
        //-----------------------------------------------------------------
        // Constructor
        public ProbabilitySelector(string name, BehaviorTreeController controller, params ProbabilityBehavior[] behaviors) : base(name, controller, behaviors)
        {
            for (int i = 0; i < behaviors.Length; ++i)
            {
                mWeightsSum += behaviors[i].Weight;
                mWeights.Add(mWeightsSum);
            }
        }
        //-----------------------------------------------------------------
        //-----------------------------------------------------------------   
        // You can also add Behaviors dynamically to the tree using this function.
        public void Add(Behavior child, float weight)
        {
            // The weight must be added together with the child so that mWeights[i] stays matched
            // with mChildren[i].
            mWeightsSum += weight;
            mWeights.Add(mWeightsSum);  
            Add(child);    
        }
        //-----------------------------------------------------------------
        //-----------------------------------------------------------------
        public override void Enter()
        {
            base.Enter();
            // Randomly choose and execute a child.
            float randomValue = mRandom.Range(0.0f, 1.0f) * mWeightsSum;
            // With totals [1, 4, 6] and a scaled value of 4.5, indices 0 and 1 are skipped and
            // index 2 is chosen. If no total matches, mCurrentIndex keeps the value it already
            // had.
            for(int i = 0; i < mChildren.Count; ++i)
            {
                if (randomValue <= mWeights[i])
                {
                    mCurrentIndex = i;
                    break;
                }
            }   
            // At least one child is required, since the chosen index reads mChildren directly.
            // Subscribing before Insert means a child that completes during its own Enter still
            // notifies this node.
            mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
            mController.Insert(mChildren[mCurrentIndex]);
        }
        //-----------------------------------------------------------------
        // This function is called when the child behavior finishes (success or failure).
        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            // The handler is removed first, even when the report is then ignored because this node
            // isn't suspended waiting on the child.
            child.OnCompleteEvent.Remove(mCachedHandler);
            if (Status != eStatus.kSuspended)
            {
                return;
            }
            // The child's result becomes this node's result, since only one child runs per entry.
            if (status == eStatus.kSuccess)
            {
                mController.Terminate(this, eStatus.kSuccess);
            }
            else if (status == eStatus.kFailure)
            {
                mController.Terminate(this, eStatus.kFailure);                               
            }
            else if (status == eStatus.kForceTerminated)
            {
                mController.Terminate(this, eStatus.kForceTerminated);
            }
            else
            {
                // Any other status is only logged, and this node is left as it is.
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status);                      
            }          
        }
    //-----------------------------------------------------------------         
    }
}
