/*
 * Runs an AssetBundleLoader from a scene object. Awake makes sure a loader exists and Start runs
 * its Load coroutine. Update waits for it to finish, frees bundle memory once and turns itself
 * off. OnDestroy unloads everything the loader registered.
 */
using System.Collections;
using UnityEngine;

public class AssetBundleLoaderController : MonoBehaviour
{
	public AssetBundleLoader	mResourceLoader;
	
	bool						mIsDone = false;
	
	public bool IsDone { get { return mIsDone; } }
	public AssetBundleLoader ResourceLoader { get { return mResourceLoader; } }
	
	public void Initialize()
	{
		// For dynamically added components we alloc a resource loader
		if( mResourceLoader == null )
		{
			mResourceLoader = ScriptableObject.CreateInstance<AssetBundleLoader>();
		}
	}
	
	protected void Awake()
	{
		Initialize();
	}
	
	protected virtual IEnumerator Start()
	{
		yield return StartCoroutine( mResourceLoader.Load( this ) );
	}
	
	protected virtual void Update()
	{
		if( mResourceLoader.IsDone == true )
		{
			UnloadBundlesFromMemory();
			mIsDone = true;
			// Disabling the component stops Update, so the release step runs only once.
			enabled = false;
		}
	}
	
	void UnloadBundlesFromMemory()
	{
		mResourceLoader.UnloadBundlesFromMemory();
	}
	
	void OnDestroy()
	{
		mResourceLoader.Unload();
	}
}
