using UnityEngine;

/// <summary>
/// Class <c>HarpyEventHandler</c> implements BaseEventHandler.  This is used because the animation event script is
/// associated with the parent think node.  This class is the wrapper for the parent's script
/// to do what is needed for the harpy event.
/// </summary>
/// <seealso cref="BaseEventHandler"/>
public class HarpyEventHandler : BaseEventHandler
{
    /// <summary>
    /// The component that we need to pass the events to.
    /// </summary>
    private enemyController mEnemyController;

    /// <summary>
    /// Overriden start method to get a reference to enemyController
    /// </summary>
    protected override void Start()
    {
        // Base setup runs first. The controller is then taken from the parent, because the
        // animation events arrive on this child node.
        base.Start();

        //grab the controller (will be up an "extra" level)
        mEnemyController = transform.parent.GetComponent<enemyController>();
        //check to make sure we found it
        if (mEnemyController == null)
        {
            // A missing controller is only logged. The field stays null and Start carries on.
            Debug.LogError(string.Format("GameObject '{0}' does not contain an enemyController component",
                transform.parent.gameObject.name));
        }
    }
}
