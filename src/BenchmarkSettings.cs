/*
 * Loads benchmark options from a key/value config file and exposes them as read-only properties.
 * ConfigFileName locates the file, and Initialize parses it through ConfigFileParser. Initialize
 * then fills each field from its key, or from a default when the key is absent, and logs the
 * result. Until Initialize runs, the properties return the field initializers, which can differ
 * from those defaults: AutoRun reads false before and true after when the file has no key for it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Random=UnityEngine.Random;
using UnityEngine;

public class BenchmarkSettings
{
	private bool bAutoRun;
	private bool bAutoExit;
	private bool bLoop;
	private bool bOnScreenFPS = true;
	private bool bOnConsoleFPS;
	private bool bOverrideResolution = true;
	private bool bSingleFrame;

	private int msaaSamples = 4;
	private int textureLimit;
	private int renderWidth = 1280;
	private int renderHeight = 720;
	private int singleFrameIndex = 1;

	private static string configPath;
	private static string configFilenameAbsolute = null;
	private static string configFilenameRelative = "config.txt";
	
	private string optionString = null;
	private Dictionary<string,string> benchmarkOptions;

	public int MSAA { get{return msaaSamples;} }
	public int TextureLimit { get{return textureLimit;} }
	public bool AutoRun { get{return bAutoRun;} }
	public bool AutoExit { get{return bAutoExit;} }
	public bool Loop { get{return bLoop;} }
	public bool OnScreenFPS { get{return bOnScreenFPS;} }
	public bool OnConsoleFPS { get{return bOnConsoleFPS;} }
	public bool OverrideResolution { get{return bOverrideResolution;} }
	public bool SingleFrame { get{return bSingleFrame;} }
	public int SingleFrameIndex { get{return singleFrameIndex;} }
	public int RenderWidth { get{return renderWidth;} }
	public int RenderHeight { get{return renderHeight;} }

	public static string ConfigFileName
	{
		get
		{
			// The path is cached in a static once found, so a successful search happens once per
			// process. If neither folder has the file, the result is null and the search repeats
			// on every access.
			if (configFilenameAbsolute == null)
			{
				string result = null;

				// Folders are tried in order, and the first one that contains config.txt wins.
				string[] paths = { Application.persistentDataPath, "/sdcard/roatlk" };

				foreach (string folder in paths)
				{
					UnityEngine.Debug.LogError("config file path = " + folder   );
					string fullPath = folder + "/" + configFilenameRelative;
					if (File.Exists(fullPath))
					{
						configPath = folder;
						configFilenameAbsolute = fullPath;	
						break;
					}
				UnityEngine.Debug.Log(" File Not Found. " + fullPath);
				}
			}

			return configFilenameAbsolute;
		}
	}

	public static string OutputFileName
	{
		// configPath is set only when a config file was found; otherwise the null concatenates as
		// empty and this yields "/roa_output.txt".
		get { return configPath + "/roa_output.txt"; }
	}

	private bool GetBool(string key, bool defaultValue)
	{
		// A missing key returns the caller's default; a present one is converted by
		// ConfigFileParser.
		bool result = defaultValue;
		if (benchmarkOptions.ContainsKey(key))
		{
			result = ConfigFileParser.ConfigStringToBool(benchmarkOptions[key]);
		}
		return result;
	}

	private int GetInt(string key, int defaultValue)
	{
		int result = defaultValue;
		if (benchmarkOptions.ContainsKey(key))
		{
			result = ConfigFileParser.ConfigStringToInt(benchmarkOptions[key]);
		}
		return result;
	}

	public void Initialize()
	{
		benchmarkOptions = ConfigFileParser.Parse(ConfigFileName);

		bAutoRun = GetBool("AUTORUN", true);
		bAutoExit = GetBool("AUTOEXIT", false);
		bLoop = GetBool("LOOP", false);
		bOnScreenFPS = GetBool("ONSCREENFPS", true);
		bOnConsoleFPS = GetBool("ONCONSOLEFPS", false);
		bSingleFrame = GetBool("SINGLE_FRAME", false);

		renderWidth = GetInt("RENDER_WIDTH", 1280);
		renderHeight = GetInt("RENDER_HEIGHT", 720);
		msaaSamples = GetInt("MSAA", 4);
		textureLimit = GetInt("TEXTURE_LIMIT", 0);

		LogOptions();
	}

	public void LogOptions()
	{
		UnityEngine.Debug.Log(GetOptionString());
	}

	public string GetOptionString()
	{
		// Built once and cached. Initialize does not clear it, so calling this before Initialize
		// keeps the default values in the text that is logged later.
		if (optionString == null)
		{
			string result = "\n";
			result += "\n" + "AUTORUN = " + bAutoRun;
			result += "\n" + "AUTOEXIT = " + bAutoExit;
			result += "\n" + "LOOP = " + bLoop;
			result += "\n" + "ONSCREENFPS = " + bOnScreenFPS;
			result += "\n" + "ONCONSOLEFPS = " + bOnConsoleFPS;
			result += "\n" + "SINGLE_FRAME = " + bSingleFrame;

			result += "\n" + "RENDER_WIDTH = " + renderWidth;
			result += "\n" + "RENDER_HEIGHT = " + renderHeight;
			result += "\n" + "MSAA = " + msaaSamples;
			result += "\n" + "TEXTURE_LIMIT = " + textureLimit;

			optionString = result;
		}
		return optionString;
	}
}
