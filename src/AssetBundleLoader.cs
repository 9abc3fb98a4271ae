/*
 * Holds a serialized list of asset bundle descriptions and drives the resource manager through
 * them. Each description has a relative path, a language tag, a load-bundle-only flag and a list
 * of named, typed resources. Load is a coroutine run by a controller. It downloads each bundle
 * that matches the system language and loads its listed resources one after another. It then falls
 * back to the English front-end GUI bundle when no front-end GUI bundle was loaded. Every path
 * given to the manager is the base URL plus the relative path with backslashes turned into
 * slashes; the unload methods rebuild the same string, because the manager matches bundles by that
 * exact path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleLoader : ScriptableObject
{
	/// <summary>
	/// Name is both the asset name looked up inside the bundle and the registry key in the manager.
	/// TypeFullName is resolved with Type.GetType at load time, which yields null when no type of
	/// that name is found.
	/// </summary>
	[Serializable]
	public class Resource
	{
		[SerializeField]
		string				mName;
		[SerializeField]
		string				mTypeFullName;
		
		public Resource( string name, string typeFullName )
		{
			this.mName = name;
			this.mTypeFullName = typeFullName;
		}
		
		public string	Name { get { return mName; } }
		public string	TypeFullName { get { return mTypeFullName; } }
	}
	
	[Serializable]
	public class Bundle
	{
		[SerializeField]
		string				mRelativePathName;
		[SerializeField]
		List<Resource>		mResources = new List<Resource>();
		/// <summary>
		/// True by default. Load then downloads the bundle but loads none of its listed resources,
		/// and UnloadBundlesFromMemory leaves the bundle loaded.
		/// </summary>
		[SerializeField]
		bool				mLoadBundleOnly = true;
		/// <summary>
		/// Unknown makes the bundle load for any system language. Any other value loads it only
		/// when it equals Application.systemLanguage.
		/// </summary>
		[SerializeField]
		SystemLanguage		mLocalizationType = SystemLanguage.Unknown;
		
		public Bundle( string relativePathName )
		{
			this.mRelativePathName = relativePathName;
		}

		public string	RelativePathName { get { return mRelativePathName; } }
		public List<Resource>	Resources { get { return mResources; } }
		public bool				LoadBundleOnly { get { return mLoadBundleOnly; } set { mLoadBundleOnly = value; } }
		public SystemLanguage	LocalizationType { get { return mLocalizationType; } set { mLocalizationType = value; } }
		
		/// <summary>
		/// Rejects a resource whose name is already listed, or the same instance, so names stay
		/// unique within one bundle.
		/// </summary>
		public bool AddResource( Resource resource )
		{
			foreach( Resource r in mResources )
			{
				if( r.Name == resource.Name || resource == r )
				{
					return false;
				}
			}
			
			mResources.Add( resource );
			return true;
		}
		
		public bool RemoveResource( Resource resource )
		{
			return mResources.Remove( resource );
		}
		
		/// <summary>
		/// Returns right after Remove, so the list is never changed while the foreach keeps
		/// enumerating; only the first match is removed.
		/// </summary>
		public bool RemoveResourceByName( string resourceName )
		{
			foreach( Resource r in mResources )
			{
				if( r.Name == resourceName )
				{
					return mResources.Remove( r );
				}
			}
			
			return false;
		}
	}
	
	[SerializeField]
	List<Bundle>		mBundles = new List<Bundle>();
	
	/// <summary>
	/// Not serialized. Load clears it at the start and sets it once every bundle and resource has
	/// been handled; the controller polls it.
	/// </summary>
	bool				mIsDone = false;
	
	public List<Bundle> Bundles { get { return mBundles; } }
	public bool IsDone { get { return mIsDone; } }
	
	public IEnumerator Load( AssetBundleLoaderController controller )
	{
		mIsDone = false;
		
		float loadStartTime = Time.realtimeSinceStartup;
		
		OnslaughtResourceManager resourceMngr = Onslaught.Instance.ResourceManager;
		
		bool isFrontendGuiLoaded = false;
		Bundle englishFrontendGui = null;
		// The English front-end bundle is noted before the language filter, so it is found even
		// when it is skipped. Example: system language French, with bundles gui_frontend_english
		// (English) and gui_frontend_german (German). Both are skipped, isFrontendGuiLoaded stays
		// false, and the English one is loaded after the loop. If several paths contain that text,
		// the last one wins.
		foreach( Bundle bundle in mBundles )
		{
			if( bundle.RelativePathName.ToLower().Contains ("gui_frontend_english") )
			{
				englishFrontendGui = bundle;
			}
			
			if( Application.systemLanguage != bundle.LocalizationType && 
				bundle.LocalizationType != SystemLanguage.Unknown )
			{
				continue;
			}
			
			// Each step is awaited in turn, so by the time LoadResource runs, the bundle is
			// already registered under the same path and is not fetched again.
			yield return controller.StartCoroutine( resourceMngr.LoadBundle( onslaughtMain.AssetBundleBaseURL + bundle.RelativePathName.Replace("\\","/") ) );
			
			// A front-end GUI bundle in any language counts, but only a bundle that passed the
			// language filter reaches this check.
			if( bundle.RelativePathName.ToLower().Contains ("gui_frontend") )
			{
				isFrontendGuiLoaded = true;
			}
			
			if( bundle.LoadBundleOnly == true )
			{
				continue;
			}
			
			foreach( Resource resource in bundle.Resources )
			{
				yield return controller.StartCoroutine( resourceMngr.LoadResource( resource.Name, onslaughtMain.AssetBundleBaseURL + bundle.RelativePathName.Replace("\\","/"), System.Type.GetType( resource.TypeFullName ) ) );
			}
		}
		
		if( !isFrontendGuiLoaded && englishFrontendGui != null )
		{
			// in case we were given wrong lang. add data to load at least the basic stuff...
			// probably won't have voice over though
			yield return controller.StartCoroutine( resourceMngr.LoadBundle( onslaughtMain.AssetBundleBaseURL + englishFrontendGui.RelativePathName.Replace("\\","/") ) );
			
			// Mirrors the main loop: the fallback bundle's resources are loaded only when its
			// LoadBundleOnly flag is off.
			if( englishFrontendGui.LoadBundleOnly == false )
			{
				foreach( Resource resource in englishFrontendGui.Resources )
				{
					yield return controller.StartCoroutine( resourceMngr.LoadResource( resource.Name, onslaughtMain.AssetBundleBaseURL + englishFrontendGui.RelativePathName.Replace("\\","/"), System.Type.GetType( resource.TypeFullName ) ) );
				}
			}
		}
		
		float loadEndTime = Time.realtimeSinceStartup;
		
		// The elapsed time comes from realtimeSinceStartup, so Time.timeScale does not affect it.
		Debug.Log("Loaded " + string.Format( controller.gameObject.name + " resources in {0} seconds", (loadEndTime-loadStartTime) ));
		
		mIsDone = true;
		
		// Gives one more frame after IsDone is set before the coroutine ends.
		yield return 1;
	}
	
	//caution - use this function when loading levels or else we get huge memory useage and some serious DontDestroyOnload nightmares.
	public void UnloadBundlesFromMemory()
	{
		if( Onslaught.Instance != null && Onslaught.Instance.ResourceManager != null )
		{
			OnslaughtResourceManager resourceMngr = Onslaught.Instance.ResourceManager;
			
			foreach( Bundle bundle in mBundles )
			{
				if( bundle.LoadBundleOnly == true )
				{
					continue;
				}
				
				resourceMngr.UnloadBundle( onslaughtMain.AssetBundleBaseURL + bundle.RelativePathName.Replace("\\","/"), false );
			}
		}
	}
	
	
	/// <summary>
	/// Unloads every bundle whatever its flag and drops each listed resource name from the manager.
	/// The list is cleared even when no manager exists, so a later Load on this object does
	/// nothing.
	/// </summary>
	public void Unload()
	{
		if( Onslaught.Instance != null && Onslaught.Instance.ResourceManager != null )
		{
			OnslaughtResourceManager resourceMngr = Onslaught.Instance.ResourceManager;
			
			foreach( Bundle bundle in mBundles )
			{
				resourceMngr.UnloadBundle( onslaughtMain.AssetBundleBaseURL + bundle.RelativePathName.Replace("\\","/"), false );
				
				foreach( Resource resource in bundle.Resources )
				{
					resourceMngr.RemoveResource( resource.Name );
				}
			}
		}
		
		mBundles.Clear();
	}
	
	/// <summary>
	/// A duplicate means the same instance or an exactly equal relative path, so a path differing
	/// only in case counts as new.
	/// </summary>
	public bool AddBundle( Bundle bundle )
	{
		foreach( Bundle b in mBundles )
		{
			if( b.RelativePathName == bundle.RelativePathName || b == bundle )
			{
				return false;
			}
		}
		
		mBundles.Add( bundle );
		return true;
	}
	
	public bool RemoveBundle( Bundle bundle )
	{
		return mBundles.Remove( bundle );
	}
	
	/// <summary>
	/// Returns immediately after Remove, so the foreach never continues over the changed list.
	/// </summary>
	public bool RemoveBundleByName( string bundleRelativePathName )
	{
		foreach( Bundle b in mBundles )
		{
			if( b.RelativePathName == bundleRelativePathName )
			{
				mBundles.Remove( b );
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Sets bundle to null first, so the out value is defined when no path matches; the first match
	/// wins.
	/// </summary>
	public bool FindBundle( string bundleRelativePathName, out Bundle bundle )
	{
		bundle = null;
		foreach( Bundle b in mBundles )
		{
			if( b.RelativePathName == bundleRelativePathName )
			{
				bundle = b;
				return true;
			}
		}
		
		return false;
	}
}
