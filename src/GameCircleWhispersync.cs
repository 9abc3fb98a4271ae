/*
 * Reports success from both cloud synchronize calls, returning true without reading or changing
 * the save data; Update does nothing.
 */
using UnityEngine;

public class GameCircleWhispersync
{
	public GameCircleWhispersync()
	{

	}
	
	public void Update()
	{
	}
	
	public bool SynchronizeFromCloud( CharacterPersistentData saveData )
	{
		return true;
	}
	
	public bool SynchronizeToCloud(CharacterPersistentData saveData, bool bCheckCloud = true )
	{
		return true;
	}
}
