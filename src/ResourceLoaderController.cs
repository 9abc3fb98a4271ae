/*
 * Owns a ResourceLoader for a scene object. Awake creates one if none was assigned and registers
 * its objects; OnDestroy unregisters them and clears the loader's list.
 */
using System;
using UnityEngine;

[Serializable]
public class ResourceLoaderController : MonoBehaviour
{
	[SerializeField]
	ResourceLoader	mResourceLoader;
	
	public ResourceLoader ResourceLoader
	{
		get { return mResourceLoader; }
		set { mResourceLoader = value; }
	}
	
	void Awake()
	{
		Initialize();
		mResourceLoader.Load();
	}
	
	public void Initialize()
	{
		// For dynamically added components we alloc a resource loader
		if( mResourceLoader == null )
		{
			mResourceLoader = ScriptableObject.CreateInstance<ResourceLoader>();
		}
	}
	
	void OnDestroy()
	{
		mResourceLoader.Unload();
	}
}
