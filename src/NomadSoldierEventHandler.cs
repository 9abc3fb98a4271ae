using UnityEngine;

// This event handler is here in an effort to decouple the
// baked animations of the Nomad Soldier from the need of knowing
// about any other fields within the enemyGroundController.
public class NomadSoldierEventHandler : BaseEventHandler 
{
	private tronTrail mTrail;
	private enemyController mEnemyController;
	
	protected override void Start()
	{
        base.Start();

		// The handler sits on a child of the enemy, so the controller and trail are looked up from
		// the parent.
		mEnemyController = transform.parent.GetComponent<enemyController>();

        if (mEnemyController == null)
        {
	        Debug.LogError(string.Format("GameObject '{0}' does not contain an enemyController component", transform.parent.gameObject.name));
        }

		mTrail = transform.parent.gameObject.GetComponentInChildren<tronTrail>();
	}
	
	public void OnTronTrailActivate()
	{
		// A model without a trail just ignores the trail events.
		if (mTrail != null)
		{
			mTrail.OnActivate();
		}
	}
	
	public void OnTronTrailDeactivate()
	{
		if (mTrail != null)
		{
			mTrail.OnDeactivate();
		}
	}
}
