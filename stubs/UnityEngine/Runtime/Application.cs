// Stand-in engine (not the real engine): the application, its data folders, level requests and log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback sLogCallback;
		static string sDataFolder;

		// The host sets the folder the game's data lives under (dataPath) and writes to (persistentDataPath).
		public static void SetDataFolder(string folder)
		{
			sDataFolder = Path.GetFullPath(folder);
			Directory.CreateDirectory(persistentDataPath);
			PlayerPrefs.Reload();
		}
		static string DataFolder { get { return sDataFolder ?? Path.Combine(Path.GetTempPath(), "standin-engine"); } }
		public static string dataPath { get { return Path.Combine(DataFolder, "Data"); } }
		public static string persistentDataPath { get { return Path.Combine(DataFolder, "files"); } }

		// The platform the game is built for: the stand-in engine runs it as the device it was written for.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage lang;
				string name = Environment.GetEnvironmentVariable("DEVICE_LANGUAGE");
				return !string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out lang) ? lang : SystemLanguage.English;
			}
		}
		public static int targetFrameRate { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		// Levels: scenes are not written, so a load is recorded and loads nothing.
		public static readonly List<string> LevelsRequested = new List<string>();
		public static void LoadLevelAdditive(string name) { LevelsRequested.Add(name); }
		public static AsyncOperation LoadLevelAsync(string name) { LevelsRequested.Add(name); return new AsyncOperation(); }
		internal static void ResetLevels() { LevelsRequested.Clear(); }

		public static void Quit() { PlayerPrefs.Save(); Engine.QuitRequested = true; }

		public static void RegisterLogCallback(LogCallback handler) { sLogCallback = handler; }
		internal static void Log(string condition, string stackTrace, LogType type)
		{
			if (sLogCallback != null) sLogCallback(condition, stackTrace, type);
			else Console.WriteLine((type == LogType.Log ? "" : type + ": ") + condition);
		}
	}
}
