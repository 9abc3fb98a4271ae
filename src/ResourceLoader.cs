/*
 * Serializes a list of Unity objects and registers or unregisters them with the resource manager
 * by object name. Load adds each one. Unload removes each one if the manager still exists, then
 * empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceLoader : ScriptableObject
{
	[SerializeField]
	List<UnityEngine.Object>	mResources = new List<UnityEngine.Object>();
	
	public List<UnityEngine.Object> Resources { get { return mResources; } }
	
	/// <summary>
	/// Rejects an object already listed, compared by reference through Unity's ==.
	/// </summary>
	public bool Add( UnityEngine.Object obj )
	{
		if( Find( obj ) == true ) 
		{
			return false;
		}
		
		mResources.Add( obj );
		return true;
	}
	
	public bool Remove( UnityEngine.Object obj )
	{
		return mResources.Remove( obj );
	}
	
	public bool Find( UnityEngine.Object obj )
	{
		foreach( UnityEngine.Object o in mResources )
		{
			if( o == obj )
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void Load()
	{
		foreach( UnityEngine.Object obj in mResources )
		{
			Onslaught.Instance.ResourceManager.AddResource( obj );
		}
	}
	
	public void Unload()
	{
		if( Onslaught.Instance != null && Onslaught.Instance.ResourceManager != null )
		{
			foreach( UnityEngine.Object obj in mResources )
			{
				Onslaught.Instance.ResourceManager.RemoveResource( obj );
			}
		}
		
		mResources.Clear();
	}
}
