/*
 * Collects named text logs in memory and writes one out on demand as name.txt in the user's
 * application-data folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DebugFile
{
	private class DebugFileLog {
		public string Name = String.Empty;
		public string Log = String.Empty;

		public DebugFileLog(string name)
		{
			Name = name;
		}

		public void AddLine(string line)
		{
			// Every line is terminated with a newline, so the saved text ends with one.
			Log += line + "\n";
		}
	}

	private static List<DebugFileLog> mLogs = new List<DebugFileLog>();

	public static void AddLine(string name, string line)
	{
		// The first line for an unknown name creates its log, so each name maps to one log.
		DebugFileLog _log = FindLog(name);

		if (_log == null) 
		{
			_log = CreateLog(name);
		}

		if (_log != null)
		{
			_log.AddLine(line);
		}	
	}

	
	public static void Save(string name)
	{
		DebugFileLog _log = FindLog(name);
		
		// A name with no lines logged yet writes no file.
		if (_log != null) 
		{

			string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			path = path + "/" + name + ".txt";

			// CreateText replaces any existing file with the same name.
			using (System.IO.StreamWriter sw = System.IO.File.CreateText(path))
			{
				sw.Write(_log.Log);
				sw.Close();

				Debug.Log("Debug Log Saved: " + path);
			}
		}
	}

	private static DebugFileLog FindLog(string name)
	{
		DebugFileLog _log = null;
		
		foreach (DebugFileLog l in mLogs)
		{
			if (l.Name == name)
			{
				_log = l;
				break;
			}
		}
		
		return _log;	
	}
	
	private static DebugFileLog CreateLog(string name)
	{
		DebugFileLog _log = new DebugFileLog(name);
		mLogs.Add(_log);
		return _log;
	}
}
