public class CommanderEventHandler : BaseEventHandler
{
    private enemyController mEnemyController;//Controller that the handler should listen to events from.

    protected override void Start()
    {
        base.Start();

        //Insure that our parent has a enemyController!
        mEnemyController = transform.parent.GetComponent<enemyController>();

        if (mEnemyController == null)
        {
            UnityEngine.Debug.LogError(string.Format("GameObject '{0}' does not contain an enemyController component", transform.parent.gameObject.name));
        }
    }
}
