/*
 * Forwards trail on and off events to the tronTrail found under this object's parent, ignoring
 * them if there is none, and logs an error if the parent has no enemyController.
 */
using UnityEngine;

public class EnemyWeakAEventHandler : BaseEventHandler {
	private tronTrail mTrail;
	private enemyController mEnemyController;
	
	protected override void Start () {

		base.Start();
		mEnemyController = transform.parent.GetComponent<enemyController>();
		if(mEnemyController == null) {
			Debug.LogError(string.Format("GameObject '{0}' does not contain an enemyController component", transform.parent.gameObject.name));
		}
		mTrail = transform.parent.gameObject.GetComponentInChildren<tronTrail>();
	}
	
	public void OnTronTrailActivate() {
		if (mTrail != null) {
			mTrail.OnActivate ();
		}
	}
	
	public void OnTronTrailDeactivate() {
		if (mTrail != null) {
			mTrail.OnDeactivate ();
		}
	}
}
