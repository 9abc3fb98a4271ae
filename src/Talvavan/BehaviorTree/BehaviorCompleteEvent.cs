/*
 * Completion notification with stack discipline: handlers are pushed by Add, and Execute calls
 * only the top one. Remove accepts only the current top, so a subscriber must unsubscribe in
 * reverse order of subscription. BoolVariable is a plain mutable bool holder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talvavan.BehaviorTree;

namespace Talvavan.BehaviorTree
{
    public class BehaviorCompleteEvent
    {
        public int Count
        {
            get { return mEventHandlerStack.Count; }
        }

        public void Add(OnBehaviorCompleteHandler eventHandler)
        {
            mEventHandlerStack.Push(eventHandler);
        }

        /// <summary>
        /// A mismatched or empty removal is logged and leaves the stack unchanged. For example,
        /// after Add(a) and Add(b), Remove(a) fails until b has been removed.
        /// </summary>
        public void Remove(OnBehaviorCompleteHandler eventHandler)
        {
            if (mEventHandlerStack.Count == 0)
            {
                Debug.LogError("Stack is empty!");
                return;
            }

            OnBehaviorCompleteHandler top = mEventHandlerStack.Peek();
            if (eventHandler != top)
            {
                Debug.LogError("Event handler addition and removal mismatch!");
                Debug.LogError("Event handler to remove: " + eventHandler.Method.DeclaringType.ToString());
                Debug.LogError("Current Event handler in stack: " + top.Method.DeclaringType.ToString());
                return;
            }

            mEventHandlerStack.Pop();
        }

        /// <summary>
        /// Returns false when no handler is registered. Otherwise it invokes only the most recently
        /// added handler and returns true; earlier handlers are not called.
        /// </summary>
        public bool Execute(Behavior behavior, eStatus status)
        {
            if (mEventHandlerStack.Count == 0)
            {
                return false;
            }

            OnBehaviorCompleteHandler top = mEventHandlerStack.Peek();
            top(behavior, status);

            return true;
        }

        private Stack<OnBehaviorCompleteHandler> mEventHandlerStack
            = new Stack<OnBehaviorCompleteHandler>();
    }
    
    public class BoolVariable
    {
        public BoolVariable() { }

        public bool Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        private bool mValue;
    };
}
