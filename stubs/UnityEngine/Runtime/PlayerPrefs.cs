// Stand-in engine (not the real engine): saved preferences, kept in a file under the data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, int> sInts;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Ints
		{
			get
			{
				if (sInts == null) Reload();
				return sInts;
			}
		}
		internal static void Reload()
		{
			sInts = new Dictionary<string, int>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.LastIndexOf('\t');
				int value;
				if (tab > 0 && int.TryParse(line.Substring(tab + 1), out value)) sInts[line.Substring(0, tab)] = value;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Ints[key] = value; }
		public static bool HasKey(string key) { return Ints.ContainsKey(key); }
		/// <summary>
		/// Values set here reach the file only when Save is called, unlike Unity, which also writes
		/// them when the application quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, Ints.Select(p => p.Key + "\t" + p.Value).ToArray());
		}
	}
}
