/*
 * Passes animation events from a child object of an enemy to the trail component under that enemy.
 * Start looks up the parent's enemyController and tronTrail, and the two event methods switch the
 * trail on and off.
 */
using UnityEngine;

public class NomadRiderEventHandler : BaseEventHandler
{
    private tronTrail mTrail;
    private enemyController mEnemyController;

    protected override void Start()
    {
        // call parent's Start
        base.Start();
        
        // get my enemy controller
        this.mEnemyController = this.transform.parent.GetComponent<enemyController>();
        // A missing controller is only logged, and Start still goes on to find the trail.
        if (this.mEnemyController == null)
        {
            Debug.LogError(string.Format("GameObject '{0}' does not contain an enemyController component", this.transform.parent.gameObject.name));
        }

        // get tron trail
        this.mTrail = this.transform.parent.gameObject.GetComponentInChildren<tronTrail>();
    }

    #region animation events

    public void OnTronTrailActivate()
    {
        // The null check ignores these events when no trail was found.
        if (this.mTrail != null)
        {
            this.mTrail.OnActivate();
        }
    }

    public void OnTronTrailDeactivate()
    {
        if (this.mTrail != null)
        {
            this.mTrail.OnDeactivate();
        }
    }
    #endregion animation events

}
