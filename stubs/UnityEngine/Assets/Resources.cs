// Stand-in engine (not the real engine): assets by name, read from files under a Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static AssetFolder sRoot;

		// The host names the folder the assets live in; by default the first "Resources" folder found going up
		// from the engine assembly's folder, else from the current directory.
		internal static AssetFolder Root { get { return sRoot ?? (sRoot = new AssetFolder(FindDefaultRoot())); } }

		static string FindDefaultRoot()
		{
			foreach (string start in new[] { Path.GetDirectoryName(typeof(Resources).Assembly.Location), Directory.GetCurrentDirectory() })
				for (var dir = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (dir.Name == "Resources") return dir.FullName;
					string child = Path.Combine(dir.FullName, "Resources");
					if (Directory.Exists(child)) return child;
				}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		public static Object Load(string path) { return Root.Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { return Root.Load(path, systemTypeInstance); }

		// Placeholder assets hold nothing worth freeing; the cached object stays the one Load returns.
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { Root.DropDestroyed(); return new AsyncOperation(); }
	}

	// A folder of asset files (the Resources root or a bundle folder): "a/b" names the file a/b.<any extension>,
	// turned into the asked type. Each asset is made once per path and type.
	internal sealed class AssetFolder
	{
		static readonly string[] sTextExtensions = { ".txt", ".bytes", ".csv", ".xml", ".json", ".html", ".htm", ".yaml", ".fnt" };
		readonly Dictionary<string, List<Object>> mByFile = new Dictionary<string, List<Object>>();
		readonly Dictionary<string, Object> mByPath = new Dictionary<string, Object>();
		internal readonly string mRoot;

		internal AssetFolder(string root) { mRoot = root; }

		internal Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			type = type ?? typeof(Object);
			string key = path.Replace('\\', '/').Trim('/') + "|" + type.FullName;
			Object asset;
			if (mByPath.TryGetValue(key, out asset) && asset) return asset;
			asset = null;
			foreach (string file in FindFiles(path))
			{
				List<Object> made;
				if (!mByFile.TryGetValue(file, out made)) mByFile[file] = made = new List<Object>();
				asset = made.FirstOrDefault(a => a && type.IsInstanceOfType(a));
				if (asset == null)
				{
					try { asset = Read(file, type); }
					catch (Exception e) { Debug.LogError("Resources: cannot read " + file + ": " + e.Message); }
					if (asset != null) made.Add(asset);
				}
				if (asset != null) break;
			}
			if (asset != null) mByPath[key] = asset;
			return asset;
		}

		internal bool Contains(string path) { return FindFiles(path).Any(); }

		internal Object[] LoadAll()
		{
			if (!Directory.Exists(mRoot)) return new Object[0];
			return Directory.GetFiles(mRoot, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load(f.Substring(mRoot.Length + 1, f.Length - mRoot.Length - 1 - Path.GetExtension(f).Length), typeof(Object)))
				.Where(a => a != null).Distinct().ToArray();
		}

		internal void DropDestroyed()
		{
			foreach (List<Object> made in mByFile.Values) made.RemoveAll(a => !a);
			foreach (var pair in mByPath.Where(p => !p.Value).ToList()) mByPath.Remove(pair.Key);
		}

		internal void DestroyAll()
		{
			foreach (Object asset in mByFile.Values.SelectMany(m => m)) Object.DestroyImmediate(asset);
			mByFile.Clear();
			mByPath.Clear();
		}

		// The files whose name without extension is the path's last part, in its folder; case is ignored where the
		// exact spelling is missing.
		IEnumerable<string> FindFiles(string path)
		{
			string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || !Directory.Exists(mRoot)) yield break;
			string dir = mRoot;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string next = Path.Combine(dir, parts[i]);
				if (!Directory.Exists(next))
					next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (next == null) yield break;
				dir = next;
			}
			string last = parts[parts.Length - 1];
			var files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == last).OrderBy(f => f, StringComparer.Ordinal).ToList();
			if (files.Count == 0)
				files = Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).ToList();
			foreach (string f in files) yield return f;
		}

		// One file as the asked type; null when the type doesn't fit the file.
		Object Read(string file, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset = null;
			if (sTextExtensions.Contains(ext))
			{
				if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(name, File.ReadAllBytes(file));
			}
			else if (ext == ".png")
			{
				if (type.IsAssignableFrom(typeof(Texture2D))) asset = ReadPng(file);
			}
			else if (ext == ".wav")
			{
				if (type.IsAssignableFrom(typeof(AudioClip))) asset = new AudioClip(name, WavLength(file));
			}
			else if (ext == ".guiskin")
			{
				if (type.IsAssignableFrom(typeof(GUISkin)))
					asset = GUISkin.Parse(name, File.ReadAllText(file, Encoding.UTF8), t => Load(t, typeof(Texture2D)) as Texture2D);
			}
			else if (ext == ".asset")
				asset = SerializedAsset.Read(File.ReadAllText(file, Encoding.UTF8), type, this);
			else if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type)
				&& !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				asset = (Object)Activator.CreateInstance(type);
			if (asset != null) asset.name = name;
			return asset;
		}

		// The size from the PNG's header (signature, then the IHDR chunk); the pixels stay blank.
		static Texture2D ReadPng(string file)
		{
			byte[] head = new byte[24];
			using (var s = File.OpenRead(file))
				if (s.Read(head, 0, 24) < 24) return null;
			byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (!head.Take(8).SequenceEqual(signature) || Encoding.ASCII.GetString(head, 12, 4) != "IHDR") return null;
			return new Texture2D(BigEndian(head, 16), BigEndian(head, 20));
		}
		static int BigEndian(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

		// Seconds of sound: the "data" chunk's size over the "fmt " chunk's bytes per second.
		static float WavLength(string file)
		{
			using (var r = new BinaryReader(File.OpenRead(file)))
			{
				if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") throw new InvalidDataException("not a RIFF file");
				r.ReadInt32();
				if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") throw new InvalidDataException("not a WAVE file");
				int byteRate = 0;
				while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
				{
					string id = Encoding.ASCII.GetString(r.ReadBytes(4));
					int size = r.ReadInt32();
					long next = r.BaseStream.Position + size + (size & 1);
					if (id == "fmt ") { r.ReadInt16(); r.ReadInt16(); r.ReadInt32(); byteRate = r.ReadInt32(); }
					else if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0f;
					r.BaseStream.Position = next;
				}
				throw new InvalidDataException("no data chunk");
			}
		}
	}
}
