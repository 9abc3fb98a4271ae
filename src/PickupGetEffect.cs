/*
 * Deactivates the effect once its active time exceeds effectDuration.
 */
using UnityEngine;

public class PickupGetEffect : effectInstanceManager {
	public 	float 	effectDuration;
	
	protected override void OnUpdate()
	{
		if ( mActiveTimeLapsed > effectDuration )
			Deactivate(true);
	}
}
