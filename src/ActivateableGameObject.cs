/*
 * Pairs a target GameObject with the way it is switched when its group activates, and finds the
 * first component on it, in GetComponents order, that implements IActivateable, returning null
 * when none does or go is null.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ActivateableGameObject
{
	public bool mTurnOn = true;
	public GameObject mGameObject;
	[HideInInspector]
	public IActivateable iActivateable = null;
	
	public static IActivateable GetActivateable(GameObject go)
	{
		IActivateable activatable = null;

		if(go != null)
		{
			Component[] comps = go.GetComponents<Component>();

			foreach( Component c in comps)
			{
				if( c is IActivateable )
				{
					activatable = c as IActivateable;
					break;
				}
			}
		}

		return activatable;
	}

}
