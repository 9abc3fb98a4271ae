// The start program: builds the first scene, runs frames, takes typed commands and prints what the game logs and draws.
// Commands, one a line: a key (KeyCode name) or button name pressed for one frame, `click X Y` in the 1366x768 GUI
// space, `wait N` frames, `quit`. The controls print with their rectangles in that space; DEVICE_GAMEPAD names a pad connected.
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
	static int sLevelsPrinted;

	public static int Main(string[] args)
	{
		string dataFolder = args.Length > 0 ? args[0] : "data";
		Application.SetDataFolder(dataFolder);
		string pad = Environment.GetEnvironmentVariable("DEVICE_GAMEPAD");
		if (!string.IsNullOrEmpty(pad)) Input.SetJoystickNames(pad);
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

	// The control as the engine prints it, with its screen rectangle taken back to the 1366x768 space `click` uses.
	static string InGUISpace(GUIControl c)
	{
		Rect r = c.ScreenRect;
		float sx = 1366f / Screen.width, sy = 768f / Screen.height;
		string line = c.ToString();
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1:0.#},{2:0.#} {3:0.#}x{4:0.#}", c.Kind, r.x * sx, r.y * sy, r.width * sx, r.height * sy) + line.Substring(line.IndexOf(')'));
	}

	static void Print()
	{
		foreach (string l in sLog) Console.WriteLine(l);
		sLog.Clear();
		for (; sLevelsPrinted < Application.LevelsRequested.Count; sLevelsPrinted++) Console.WriteLine("Level asked for: " + Application.LevelsRequested[sLevelsPrinted]);
		string controls = string.Join("\n", GUI.LastFrameControls.Select(c => "  " + InGUISpace(c)).ToArray());
		if (controls != sLastControls)
		{
			Console.WriteLine("GUI:");
			Console.WriteLine(controls);
			sLastControls = controls;
		}
	}
}
