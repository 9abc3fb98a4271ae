using UnityEngine;

namespace Talvavan.AI
{
   //! Defines the result of executing a selector or action.
   public enum eResult
   {
      kSuccess = 0,  //!< Execution succeeded.
      kFailure = 1,  //!< Execution failed.
      kRunning = 2,  //!< Execution is going to take longer (not immediate) so check again later.
   }

   /// <summary>
   /// Condition test that reports success, failure or still running.
   /// </summary>
   public delegate eResult ConditionFn();
   
   /// <summary>
   /// Action node: Reset prepares it, Execute runs each tick, LateExecute runs afterwards.
   /// </summary>
   public interface IAction
   {
      void Reset();
      eResult Execute();
      void LateExecute();
   }   
}
