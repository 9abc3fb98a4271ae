// Stand-in engine (not the real engine): WWW reads local files only ("file://", "jar:file://archive!/entry" with the
// archive as a folder, or a plain path); there is no network, so any other URL ends with an error.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		readonly int mDoneFrame;
		readonly string mPath;
		readonly string mError;
		byte[] mBytes;
		AssetBundle mBundle;

		public WWW(string url)
		{
			mDoneFrame = Time.frameCount + 1;
			string path = LocalPath(url ?? "");
			if (path == null) mError = "Couldn't resolve host name (the stand-in device has no network): " + url;
			else if (Directory.Exists(path)) { mPath = path; mBytes = new byte[0]; }
			else if (File.Exists(path)) { mPath = path; mBytes = File.ReadAllBytes(path); }
			else mError = "Couldn't open file " + path;
		}

		static string LocalPath(string url)
		{
			string path;
			if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
			{
				path = url.Substring(11);
				int entry = path.IndexOf("!/", StringComparison.Ordinal);
				if (entry >= 0) path = Path.Combine(path.Substring(0, entry), path.Substring(entry + 2));
			}
			else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = url.Substring(7);
			else if (url.Contains("://")) return null;
			else path = url;
			return Uri.UnescapeDataString(path);
		}

		// A read finishes on the next frame; until then there is no error and no data.
		public bool isDone { get { return Time.frameCount >= mDoneFrame; } }
		public string error { get { return isDone ? mError : null; } }
		public byte[] bytes { get { return isDone && mBytes != null ? mBytes : new byte[0]; } }

		// The URL's folder as a bundle.
		public AssetBundle assetBundle
		{
			get
			{
				if (mBundle == null && isDone && mPath != null) mBundle = AssetBundle.CreateFromFile(mPath);
				return mBundle;
			}
		}

		public void Dispose() { mBytes = null; }
	}
}
