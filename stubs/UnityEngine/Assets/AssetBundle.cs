// Stand-in engine (not the real engine): asset bundles. A bundle is a folder of asset files, read like Resources.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly AssetFolder mFolder;
		bool mUnloaded;

		internal AssetBundle(AssetFolder folder) { mFolder = folder; name = folder == null ? "" : Path.GetFileName(folder.mRoot); }

		// The path names the bundle's folder; anything else is no bundle (null, as the engine gives for a bad file).
		public static AssetBundle CreateFromFile(string path)
		{
			if (Directory.Exists(path)) return new AssetBundle(new AssetFolder(Path.GetFullPath(path)));
			Debug.LogError("AssetBundle: no bundle folder at " + path);
			return null;
		}
		// Bytes cannot hold a bundle folder: a bundle made from memory holds no assets.
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest(new AssetBundle(null)); }

		bool Live { get { return mFolder != null && !mUnloaded; } }
		public bool Contains(string name) { return Live && mFolder.Contains(name); }
		public Object Load(string name, Type type) { return Live ? mFolder.Load(name, type) : null; }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(Load(name, type)); }
		public Object[] LoadAll() { return Live ? mFolder.LoadAll() : new Object[0]; }

		// Frees the bundle; with true, the assets loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (mFolder != null && unloadAllLoadedObjects) mFolder.DestroyAll();
			mUnloaded = true;
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }
		public AssetBundle assetBundle { get; private set; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object loaded) { asset = loaded; }
		public Object asset { get; private set; }
	}
}
