/*
 * Switches a list of GameObjects together through their IActivateable components. Initialize
 * caches each entry's component and must run before Activate or Deactivate, which read only that
 * cached reference and skip entries where it is null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ActivateableGameObjects : IActivateable
{
	public List<ActivateableGameObject> mActivateables = new List<ActivateableGameObject>();
	
	public void Initialize()
	{
		for( int i = 0; i < mActivateables.Count; ++i )
		{
			ActivateableGameObject currentObject = mActivateables[i];
			if( currentObject != null )
			{
				currentObject.iActivateable = ActivateableGameObject.GetActivateable( currentObject.mGameObject );
			}
		}
	}

	public void Activate()
	{
		for( int i = 0; i < mActivateables.Count; ++i )
		{
			IActivateable iA =  mActivateables[i].iActivateable;

			if( iA != null )
			{
				// Entries with mTurnOn false are driven the opposite way, so one group can show
				// some objects while hiding others; Deactivate below inverts each choice.
				if( mActivateables[i].mTurnOn == true )
				{
					iA.Activate();
				}
				else
				{
					iA.Deactivate();
				}
			}
		}
	}

    public void Deactivate()
	{
		for( int i = 0; i < mActivateables.Count; ++i )
		{
			IActivateable iA =  mActivateables[i].iActivateable;
			
			if( iA != null )
			{
				if( mActivateables[i].mTurnOn == true )
				{
					iA.Deactivate();
				}
				else
				{
					iA.Activate();
				}
			}
		}
	}
}
