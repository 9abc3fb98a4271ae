/*
 * Behavior status codes and the completion callback that takes a behavior and its status.
 */
namespace Talvavan.BehaviorTree
{
    public enum eStatus
    {
        kInvalid = 0,
        kRunning = 1,
        kSuccess = 2,
        kFailure = 3,
        kSuspended = 4,
        kForceTerminated = 5,
    }

    public delegate void OnBehaviorCompleteHandler(Behavior behavior, eStatus status);
}
