/*
 * At Start finds the enemyController on the parent and a tronTrail under it, then forwards trail
 * activate and deactivate calls, ignoring them when no trail exists.
 */
using System;
using UnityEngine;

public class TundraBeastEventHandler : BaseEventHandler {

	private tronTrail mTrail = null;
	private enemyController mEnemyController = null;
	
	protected override void Start () {

        base.Start();

		mEnemyController = transform.parent.GetComponent<enemyController>();
		// Only logs when the parent lacks an enemyController; Start continues and the field stays
		// null.
		if(mEnemyController == null) {
    		Debug.LogError(String.Format("GameObject '{0}' does not contain an enemyController component", transform.parent.gameObject.name));
		}
		mTrail = transform.parent.gameObject.GetComponentInChildren<tronTrail>();
	}

	public void OnTronTrailActivate() {
		if(mTrail != null) {
			mTrail.OnActivate();
		}
	}

	public void OnTronTrailDeactivate() {
		if(mTrail != null) {
			mTrail.OnDeactivate();
		}
	}
}
