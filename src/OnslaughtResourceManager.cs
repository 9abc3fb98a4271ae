/*
 * Keeps a registry of loaded asset bundles keyed by full path and of loaded objects keyed by name,
 * and fills both through coroutines. LoadBundles and LoadAllResources read bundles from disk with
 * CreateFromFile when uncompressed bundles are enabled and otherwise download them through WWW;
 * LoadResource always downloads. A download can be decrypted and rebuilt from memory. Lookups
 * check this manager, then its parent chain, and for objects finally a ResourceMapper that loads
 * from Resources by mapped path. A counter raised around each download and registration makes
 * LoadingInProgress true while any of these coroutines is mid-load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

public class OnslaughtRsrcDescriptor
{
	public string mName;
	public string mBundlePath;
	public Type mType;

	public OnslaughtRsrcDescriptor(string name, string bundlePath, Type type)
	{
		mName = name;
		mBundlePath = bundlePath;
		mType = type;
	}
}

public class OnslaughtRsrcBundle
{
	public string BundlePath
	{
		get;
		set;
	}

	public AssetBundle Bundle
	{
		get;
		set;
	}
}

public class OnslaughtRsrc
{
	public AssetBundleRequest mBundleRequest;
	public UnityEngine.Object mResource;

	/// <summary>
	/// An async entry yields its asset only once the request is done; before that it logs a warning
	/// and returns null. A sync entry returns the object stored at registration.
	/// </summary>
	public UnityEngine.Object Resource
	{
		get {
			if (mBundleRequest != null)
			{
				if (mBundleRequest.isDone)
				{
					return mBundleRequest.asset;
				}
	
				Debug.LogWarning(string.Format("Asset requested before it was ready for use '{0}'", mBundleRequest.ToString()));
				return null;
			} 
			return mResource;
		}
	}
	
	public OnslaughtRsrcBundle SrcBundle
	{
		get;
		set;
	}
}

public class OnslaughtResourceManager
{
	public enum eResourceLoadType
	{
		kSync,
		kAsync
	}
	
	/// <summary>
	/// Unsigned. Each increment in this class is matched by a decrement on both the success and the
	/// error path of the same coroutine.
	/// </summary>
	uint mLoadingInProgressCount = 0;
	bool mDebug = false;
	List<OnslaughtRsrcBundle> mBundles = new List<OnslaughtRsrcBundle>();

	Dictionary<string, OnslaughtRsrc> mResources = new Dictionary<string, OnslaughtRsrc>();

	/// <summary>
	/// Optional fallback manager. Resource and bundle lookups that miss here recurse into it, so a
	/// chain of parents is searched nearest first.
	/// </summary>
	OnslaughtResourceManager parent;
	public OnslaughtResourceManager Parent { 
		set { parent = value; }
		get { return parent; }
	}

	/// <summary>
	/// Created along with the manager, and its constructor reads the ResourceMapper text asset at
	/// once.
	/// </summary>
	ResourceMapper mResourceMapper = new ResourceMapper();

	/// <summary>
	/// The key is 32 bytes (256 bits), and the IV is 16 bytes to match Rijndael's default 128-bit
	/// block. DecryptAssetBundle hands both to the decryptor.
	/// </summary>
	public static byte[] RijndaelKey = new byte [] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
	public static byte[] RijndaelIV = new byte [] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

	/// <summary>
	/// Read by every bundle load. When true, the downloaded bytes are decrypted and the bundle is
	/// rebuilt from memory instead of being taken from WWW directly.
	/// </summary>
	static bool mEncryptionEnabled = false;

	public static bool EncryptionEnabled
	{
		get { return mEncryptionEnabled; }
	}

	public bool LoadingInProgress
	{
		get { return (mLoadingInProgressCount != 0); }
	}

	/// <summary>
	/// Writes the whole input through a write-mode CryptoStream into a memory stream. The inner
	/// using closes the CryptoStream before ToArray, which flushes the final padded block; reading
	/// earlier would lose the tail. The decryptor uses the default mode and padding of
	/// Rijndael.Create.
	/// </summary>
	byte[] DecryptAssetBundle(byte[] encryptedAssetBundle)
	{
		byte[] outputBytes = new byte[encryptedAssetBundle.LongLength]; 
		using ( Rijndael rijAlg = Rijndael.Create() )
		{
			rijAlg.Key = RijndaelKey;
			rijAlg.IV = RijndaelIV;
			ICryptoTransform decryptor = rijAlg.CreateDecryptor(RijndaelKey, RijndaelIV);
			using (MemoryStream msDecrypt = new MemoryStream())
			{
				using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write))
					csDecrypt.Write(encryptedAssetBundle, 0, encryptedAssetBundle.Length);
				outputBytes = msDecrypt.ToArray();
			}
		}
		return outputBytes;
	}

	/// <summary>
	/// Paths already known here or in a parent are skipped. On a download error it logs and ends
	/// the whole coroutine, so later paths in the list are not loaded.
	/// </summary>
	public IEnumerator LoadBundles(List<string> bundlePaths)
	{
		foreach(string bundlePath in bundlePaths)
		{			
			OnslaughtRsrcBundle rsrcBundle = GetBundleInternal(bundlePath);
			if (rsrcBundle == null) // If it hasn't already been loaded
			{
				if (Onslaught.Instance.UseUncompressedAssetBundles)
				{
					rsrcBundle = new OnslaughtRsrcBundle();
					rsrcBundle.BundlePath = bundlePath;
					if (bundlePath.StartsWith("file://"))
					{
						rsrcBundle.Bundle = AssetBundle.CreateFromFile(bundlePath.Substring(7,bundlePath.Length-7));
					}
					else
					{
						rsrcBundle.Bundle = AssetBundle.CreateFromFile(bundlePath);
					}
					mBundles.Add(rsrcBundle);
				}
				else
				{
					++mLoadingInProgressCount;
					WWW bundleWWW = new WWW(bundlePath);
					// Yielding the WWW suspends the coroutine until the download ends.
					yield return bundleWWW;
					if (bundleWWW.error != null)
					{
						Debug.LogError(bundleWWW.error);
						--mLoadingInProgressCount;
						yield break;
					}
					rsrcBundle = new OnslaughtRsrcBundle();
					rsrcBundle.BundlePath = bundlePath;

					if (mEncryptionEnabled)
					{
						byte[] decryptedData = DecryptAssetBundle(bundleWWW.bytes);

						AssetBundleCreateRequest createBundleRequest = AssetBundle.CreateFromMemory(decryptedData);
						yield return createBundleRequest;
						rsrcBundle.Bundle = createBundleRequest.assetBundle;
					}
					else
					{
						rsrcBundle.Bundle = bundleWWW.assetBundle;
					}
					
					mBundles.Add(rsrcBundle);
					// The WWW is disposed only after its asset bundle or bytes have been taken.
					bundleWWW.Dispose();
					--mLoadingInProgressCount;
				}
			}
		} 
	}
	
	/// <summary>
	/// Returns the LoadBundles enumerator without running it; nothing happens until the caller
	/// starts or iterates it.
	/// </summary>
	public IEnumerator LoadBundle(string bundlePath)
	{
		List<string> bundlePaths = new List<string>();
		bundlePaths.Add(bundlePath);
		return LoadBundles(bundlePaths);
	}
	
	/// <summary>
	/// Matches the exact path with String.Compare and unloads that bundle. It then purges registry
	/// entries whose object is gone: an async entry whose finished request has a null asset, or a
	/// sync entry whose object compares equal to null. Pending async requests are kept. The purge
	/// runs inside the bundle loop, once per bundle entry examined.
	/// </summary>
	public void UnloadBundle(string bundlePath, bool unloadAllLoadedObjects = false )
	{
		for (int i=0; i < mBundles.Count; ++i)
		{
			if (String.Compare(mBundles[i].BundlePath, bundlePath) == 0)
			{
				mBundles[i].Bundle.Unload(unloadAllLoadedObjects);
				mBundles.Remove(mBundles[i]);
			}
			
			List<string> keysToRemove = new List<string>();

			foreach( KeyValuePair<string, OnslaughtRsrc> pair in mResources )
			{
				if (pair.Value.mBundleRequest != null ? (pair.Value.mBundleRequest.isDone && pair.Value.mBundleRequest.asset == null) : pair.Value.mResource == null)
				{
					keysToRemove.Add(pair.Key);
				}
			}
			
			foreach (string keyToRemove in keysToRemove)
			{
				mResources.Remove(keyToRemove);
			}
		}
	}
	
	public IEnumerator LoadAllResources(string bundlePath)
	{
		return LoadAllResources(bundlePath, OnslaughtResourceManager.eResourceLoadType.kSync);
	}
			  
	/// <summary>
	/// Gets the bundle the same way LoadBundles does. Every object then goes in as a sync entry
	/// with mResource set, so its Resource is available at once.
	/// </summary>
	public IEnumerator LoadAllResources(string bundlePath, OnslaughtResourceManager.eResourceLoadType loadType)
	{
		OnslaughtRsrcBundle rsrcBundle = GetBundleInternal(bundlePath);
		if (rsrcBundle == null) // If it hasn't already been loaded
		{
			if (Onslaught.Instance.UseUncompressedAssetBundles)
			{
				rsrcBundle = new OnslaughtRsrcBundle();
				rsrcBundle.BundlePath = bundlePath;
				if (bundlePath.StartsWith("file://"))
				{
					rsrcBundle.Bundle = AssetBundle.CreateFromFile(bundlePath.Substring(7,bundlePath.Length-7));
				}
				else
				{
					rsrcBundle.Bundle = AssetBundle.CreateFromFile(bundlePath);
				}
				mBundles.Add(rsrcBundle);
			}
			else
			{
				++mLoadingInProgressCount;
				WWW bundleWWW = new WWW(bundlePath);
				yield return bundleWWW;
				if (bundleWWW.error != null)
				{
					Debug.LogError(bundleWWW.error);
					--mLoadingInProgressCount;
					yield break;
				}
				rsrcBundle = new OnslaughtRsrcBundle();
				rsrcBundle.BundlePath = bundlePath;

				if (mEncryptionEnabled)
				{
					byte[] decryptedData = DecryptAssetBundle(bundleWWW.bytes);

					AssetBundleCreateRequest createBundleRequest = AssetBundle.CreateFromMemory(decryptedData);
					yield return createBundleRequest;
					rsrcBundle.Bundle = createBundleRequest.assetBundle;
				}
				else
				{
					rsrcBundle.Bundle = bundleWWW.assetBundle;
				}
						
				mBundles.Add(rsrcBundle);
				bundleWWW.Dispose();
				--mLoadingInProgressCount;
			}
		}
		
		// A name already registered is skipped; the remaining objects are still registered.
		UnityEngine.Object[] loadedObjects = rsrcBundle.Bundle.LoadAll();
		
		foreach (UnityEngine.Object obj in loadedObjects)
		{
			++mLoadingInProgressCount;
			OnslaughtRsrc rsrc = GetResourceInternal(obj.name);
			if (rsrc != null) // If it hasn't already been loaded
			{
				Debug.Log(string.Format("Request to load previously loaded resource {0}", obj.name));
				--mLoadingInProgressCount;
				continue;
			}
			rsrc = new OnslaughtRsrc();
			rsrc.SrcBundle = rsrcBundle;
			rsrc.mResource = obj;
			mResources.Add(obj.name, rsrc);
			--mLoadingInProgressCount;
		}
	}
	
	/// <summary>
	/// Returns at once if the name is registered here or in a parent. A bundle not yet known is
	/// always fetched through WWW, whatever UseUncompressedAssetBundles says.
	/// </summary>
	public IEnumerator LoadResource(string rscName, string bundlePath, System.Type type, OnslaughtResourceManager.eResourceLoadType loadType)
	{
		if (GetResourceInternal(rscName) != null)
		{
			yield break;
		}
				  
		OnslaughtRsrcBundle rsrcBundle = GetBundleInternal(bundlePath);
		if (rsrcBundle == null) // If it hasn't already been loaded
		{
			++mLoadingInProgressCount;
			// What does WWW do if a PM_RSRC_LOAD request comes in for a specific asset where we could've asked for resources in a single bundle?
			// i.e. the resource might already be on the device as part of bundle that was previously loaded.
			// Also, we have to worry about the case where it hasn't been downloaded yet
			WWW bundleWWW = new WWW(bundlePath);
			yield return bundleWWW;
			if (bundleWWW.error != null)
			{
				Debug.LogError(bundleWWW.error);
				--mLoadingInProgressCount;
				yield break;
			}
			rsrcBundle = new OnslaughtRsrcBundle();
			rsrcBundle.BundlePath = bundlePath;

			if (mEncryptionEnabled)
			{
				byte[] decryptedData = DecryptAssetBundle(bundleWWW.bytes);

				AssetBundleCreateRequest createBundleRequest = AssetBundle.CreateFromMemory(decryptedData);
				yield return createBundleRequest;
				rsrcBundle.Bundle = createBundleRequest.assetBundle;
			}
			else
			{
				rsrcBundle.Bundle = bundleWWW.assetBundle;
			}

			rsrcBundle.Bundle = bundleWWW.assetBundle;
			mBundles.Add(rsrcBundle);
			bundleWWW.Dispose();
			--mLoadingInProgressCount;
		}
		
		// There's an issue where LoadAll() will often load obscene amounts of 
		// data - LoadAssetBundleMemory will then report that it's loaded everything listed
		// in the header block of the asset bundle!
		// Call Bundle.Contains() to see if resource exists in the bundle.

		if (rsrcBundle.Bundle.Contains(rscName))
		{
			// Checked again because another coroutine may have registered the name while this one
			// waited on the download.
			++mLoadingInProgressCount;
			OnslaughtRsrc rsrc = GetResourceInternal(rscName);
			if (rsrc != null) // If it hasn't already been loaded
			{
				Debug.Log(string.Format("Request to load previously loaded resource {0}", rscName));
				--mLoadingInProgressCount;
				yield break;
			}
			rsrc = new OnslaughtRsrc();
			rsrc.SrcBundle = rsrcBundle;
			
			// In async mode the entry is added only after the request finishes, so GetResource
			// finds nothing until then. In sync mode Load returns the object directly.
			if (loadType == OnslaughtResourceManager.eResourceLoadType.kAsync)
			{				
				rsrc.mBundleRequest = rsrcBundle.Bundle.LoadAsync(rscName, type);
				yield return rsrc.mBundleRequest;
			}
			else
			{
				rsrc.mResource = rsrcBundle.Bundle.Load(rscName, type);
			}
			
			if(mDebug)
			{
				Debug.Log("Loaded resource :" + rscName);
			}
			mResources.Add(rscName, rsrc);
			--mLoadingInProgressCount;
		}
		else
		{
			// A missing name logs and registers nothing, so a later call tries again.
			Debug.LogError(string.Format("Failed to load '{0}' - resource doesn't exist bundle '{1}'", rscName, bundlePath));
		}
	}

	/// <summary>
	/// Defaults to synchronous loading.
	/// </summary>
	public IEnumerator LoadResource(string rscName, string bundlePath, System.Type type)
	{
		return LoadResource(rscName, bundlePath, type, OnslaughtResourceManager.eResourceLoadType.kSync);
	}

	/// <summary>
	/// Wraps an object loaded elsewhere as a sync entry keyed by its name. The duplicate check only
	/// logs; Dictionary.Add then throws ArgumentException for the existing key.
	/// </summary>
	public void AddResource( UnityEngine.Object obj )
	{
		OnslaughtRsrc rsrc = new OnslaughtRsrc();
		rsrc.mResource = obj;
		rsrc.mBundleRequest = null;
		
		if (obj == null)
		{
			Debug.LogError("Error trying to add a null object!");
			return;
		}
		
		if (mResources.ContainsKey(obj.name))
		{
			// Hmnnn we are tryng to add the exact same dude twice. Presumably shouldn't be doing this.
			Debug.LogError("Resource dictionary already contains the key: "+ obj.name);
		}
		
		mResources.Add( obj.name, rsrc );
	}
	
	/// <summary>
	/// Removes by the object's current name from this manager only, never from the parent; an
	/// absent name is ignored.
	/// </summary>
	public void RemoveResource( UnityEngine.Object obj )
	{
		mResources.Remove( obj.name );
	}
	
	public void RemoveResource( string name )
	{
		mResources.Remove( name );
	}
	
	/// <summary>
	/// Recurses up the parent chain and returns the first hit, so an entry in this manager hides a
	/// parent's entry of the same name.
	/// </summary>
	OnslaughtRsrc GetResourceInternal(string name)
	{
		if (!mResources.ContainsKey(name))
		{
			if (Parent != null)
			{
				OnslaughtRsrc parentRsrc = Parent.GetResourceInternal(name);
				if (parentRsrc != null) return parentRsrc;
			}
			return null;
		}
		return mResources[name];
	}
	
	OnslaughtRsrcBundle GetBundleInternal(string bundlePath)
	{
		OnslaughtRsrcBundle rsrcBundle = null;
		
		for (int i=0; i < mBundles.Count; ++i)
		{
			if (String.Compare(mBundles[i].BundlePath, bundlePath) == 0)
			{
				rsrcBundle = mBundles[i];
				break;
			}
		}
		
		if (rsrcBundle == null && parent != null)
		{
			rsrcBundle = parent.GetBundleInternal(bundlePath);
		}
		
		return rsrcBundle;
	}
	
	/// <summary>
	/// True when the name is registered in the chain or listed by the mapper. Mapped resources are
	/// not loaded by this check.
	/// </summary>
	public bool ResourceExists( string name )
	{
		OnslaughtRsrc rsrc = GetResourceInternal(name);
		if (rsrc != null) return true;
		return mResourceMapper.ResourceExists( name );
	}

	/// <summary>
	/// A registered entry of the wrong type gives null through as T, with no fallback to the
	/// mapper. Only unregistered names reach the mapper, which calls Resources.Load.
	/// </summary>
	public T GetResource<T>(string name) where T : UnityEngine.Object
	{
		OnslaughtRsrc rsrc = GetResourceInternal(name);
		if (rsrc != null)
		{
			return rsrc.Resource as T;
		}
		
		// for synchronous loading.
		return mResourceMapper.GetResource<T>(name);
	}

	public T Instantiate<T>(string name) where T : UnityEngine.Object
	{
		UnityEngine.Object obj = null;
		
		OnslaughtRsrc rsrc = GetResourceInternal(name);
		if (rsrc != null)
		{
			obj = rsrc.Resource;
		}
		else
		{
			obj = mResourceMapper.GetResource<UnityEngine.Object>( name );
		}
		
		if (obj != null)
		{
			return UnityEngine.Object.Instantiate( obj ) as T;
		}
		
		return null;
	}
	
	/// <summary>
	/// The clone is created at pos and rot and placed under the given parent. It is renamed to the
	/// lookup name, dropping the (Clone) suffix Unity adds.
	/// </summary>
	public UnityEngine.Object InstantiateGameObject( string name, Vector3 pos, Quaternion rot, Transform parent )
	{
		UnityEngine.Object obj = null;
		
		OnslaughtRsrc rsrc = GetResourceInternal(name);
		if (rsrc != null)
		{
			obj = rsrc.Resource;
		}
		else
		{
			obj = mResourceMapper.GetResource<UnityEngine.Object>( name );
		}
		
		if (obj != null)
		{
			GameObject go = UnityEngine.Object.Instantiate( obj, pos, rot ) as GameObject;
			go.transform.parent = parent;
			go.name = name;
			return go;
		}
		
		return null;
	}
	
	/// <summary>
	/// Destroys every registered object and unloads every bundle, then clears both collections.
	/// </summary>
	public void UnloadBundles()
	{
		foreach( KeyValuePair<string, OnslaughtRsrc> pair in mResources )
		{
			OnslaughtRsrc rsrc = pair.Value;
			UnityEngine.Object.Destroy(rsrc.Resource);
		}
		
		foreach (OnslaughtRsrcBundle rsrcBundle in mBundles)
		{
			rsrcBundle.Bundle.Unload( false );
			// Unload(false) releases the bundle data, then the AssetBundle object itself is
			// destroyed.
			UnityEngine.Object.Destroy(rsrcBundle.Bundle);
		}
		
		mResources.Clear();
		mBundles.Clear();
	}
}
