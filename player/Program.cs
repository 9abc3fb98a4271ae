// The start program: builds the first scene, runs frames, takes typed commands and prints what the game logs and draws.
// Commands, one a line: a key (KeyCode name) or button name pressed for one frame, `click X Y` in the 1366x768 GUI
// space, `wait N` frames, `quit`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	const int StartFrames = 100;
	const int SettleFrames = 2;
	static readonly List<string> sLog = new List<string>();
	static string sLastControls = "";

	public static int Main(string[] args)
	{
		string dataFolder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ONSLAUGHT_DATA") ?? "data";
		Application.SetDataFolder(dataFolder);
		Application.RegisterLogCallback((text, stack, type) => sLog.Add((type == LogType.Log ? "" : type + ": ") + text));
		FirstScene.Build();
		Engine.Run(StartFrames);
		Print();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Command(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))) break;
			Print();
		}
		PlayerPrefs.Save();
		return 0;
	}

	// Runs one command; false when the program should end.
	public static bool Command(string[] words)
	{
		KeyCode key;
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				Engine.Run(words.Length > 1 ? int.Parse(words[1]) : 1);
				return true;
			case "click":
				float x = float.Parse(words[1]) * Screen.width / 1366f, y = float.Parse(words[2]) * Screen.height / 768f;
				Input.SetMouse(new Vector2(x, Screen.height - y), false);
				Input.PressKey(KeyCode.Mouse0);
				break;
			default:
				if (Enum.TryParse(words[0], out key) && !int.TryParse(words[0], out _)) Input.PressKey(key);
				else
				{
					try { Input.PressButton(words[0]); }
					catch (ArgumentException e) { Console.WriteLine(e.Message); return true; }
				}
				break;
		}
		Engine.Run(1 + SettleFrames);
		return true;
	}

	static void Print()
	{
		foreach (string l in sLog) Console.WriteLine(l);
		sLog.Clear();
		string controls = string.Join("\n", GUI.LastFrameControls.Select(c => "  " + c).ToArray());
		if (controls != sLastControls)
		{
			Console.WriteLine("GUI:");
			Console.WriteLine(controls);
			sLastControls = controls;
		}
	}
}
