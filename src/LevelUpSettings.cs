/*
 * Loads the "LevelUp" text resource once and turns its lines of the form KEY_N = value into a
 * float table. Blank lines, lines starting with "//" and lines without exactly one '=' are
 * skipped, and trailing "//" comments are cut from values. Only LEVEL entries are stored, in the
 * order they appear in the file. ValueForIndex then reads that table by zero-based position.
 * InitializeSettings must run first, because until it does numLevels is 0 and every lookup logs an
 * error and returns 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class LevelUpSettings
{ 
    #region Fields
    private string sFilePath;
    #endregion
    
    #region Private Types and Fields
    /// <summary>
    /// Level values in file order, so index 0 holds the first LEVEL entry. The array gets one slot
    /// per raw line, so it is never smaller than the number of LEVEL entries.
    /// </summary>
    private float[] fLevelUps;
    /// <summary>
    /// Number of LEVEL entries actually stored; ValueForIndex uses it as the upper bound.
    /// </summary>
    private int numLevels;
    /// <summary>
    /// Set only after a load that found the resource, so a missing resource lets a later call try
    /// again.
    /// </summary>
    private bool bInitialized;
    //Private members:
    private List<string> linesList = new List<string>();
    #endregion
    
    // Constructor 
    public LevelUpSettings ()
    {
    }
    #region Properties
    public int NumLevels{ get{ return numLevels;} }
    #endregion
    
    public static string LevelUpFileName
    {
        get
        {
            return "levelup";
        }
    }
    
    #region Private Methods
    /// <summary>
    /// Uses the invariant culture so "1.5" parses the same under any locale. On failure it logs the
    /// whole line and returns 0, so a bad value becomes a zero level instead of an exception.
    /// </summary>
    private float ConfigStringToFloat(string s, string line)
    {
        float toReturn = 0;
        try
        {
            toReturn = float.Parse (s, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            Debug.Log ("LevelUp: " + line + " Unable to convert to float:" + s);
        }
        return toReturn;
    }
    
    /// <summary>
    /// Parses with the current culture; a malformed index such as "x" logs an error and yields 0.
    /// </summary>
    private int ConfigStringToInt (string s)
    {
        int toReturn = 0;
        try
        {
            toReturn = int.Parse (s);
        }
        catch (Exception e)
        {
            Debug.Log ("LevelUp: Unable to convert to int:" + s);
        }
        return toReturn;
    }
    
    #endregion
    
    #region Public Methods
    public void InitializeSettings()
    {
        if (bInitialized)
        {
            return;
        }
        
        TextAsset text = Onslaught.Instance.ResourceManager.GetResource<TextAsset>("LevelUp");
        if (text == null)
        {
            Debug.LogError("LevelUp file was not found!");
            return;
        }
        // ReadLine splits on \n, \r or \r\n, so files with either line ending give the same lines.
        StringReader configReader = new StringReader(text.text);
        
        {
            if (configReader != null)
            {
                int numLines  = 0;
                //Add the lines to our List array
                string lineToAdd = configReader.ReadLine();
                while (lineToAdd != null)
                {
                    linesList.Add(lineToAdd);
                    numLines++;
                    lineToAdd = configReader.ReadLine();
                };
                
                Debug.Log("LevelUp: Found " + numLines + " lines");
                fLevelUps = new float[numLines];
                int levelIndex = 0;
                foreach ( string line in linesList )
                {
                    line.ToUpper();
                    if (line == null)
                    {
                        continue;
                    }
                    //Get out empty lines
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    //Get our comments out of here
                    if (line.StartsWith("//"))
                    {
                        continue;  
                    }
                    //Split the string up based on the "="
                    string[] splitLine = line.Split('=');
                    
                    // This is a usable line
                    if (splitLine.Length != 2)
                    {
                        continue;          
                    }                            
                    
                    //remove any whitespace
                    splitLine[0] = splitLine[0].Trim();
                    splitLine[1] = splitLine[1].Trim();
                    // Also remove any ""
                    splitLine[1] = splitLine[1].Replace ("\"", string.Empty);
                    
                    // With no underscore IndexOf gives -1, so lastIndex is 0 and the key has no
                    // index part; such lines are skipped.
                    int lastIndex = splitLine[0].IndexOf("_") + 1;
                    if (lastIndex == 0)
                    {
                        continue;
                    }
                    // For "LEVEL_3", IndexOf finds 5, lastIndex is 6 and length is 7, so indexStr
                    // is "3" and valueType is "LEVEL". The first underscore is used, so
                    // "MY_LEVEL_3" gives type "MY".
                    int length = splitLine[0].Length;
                    int subsLength = length - lastIndex;
                    string indexStr = splitLine[0].Substring(lastIndex, subsLength);
                    int index = ConfigStringToInt(indexStr);
                    
                    string valueType = splitLine[0].Substring(0, lastIndex-1);
                    
                    //Get any comments on the right and cut those out too:
                    int commentLocation = splitLine[1].IndexOf ("//");
                    // A value that starts with "//" counts as fully commented out, and the whole
                    // line is skipped.
                    if (commentLocation == 0)
                    {
                        continue;
                    }
                    else if ( commentLocation >= 1 )
                    {
                        splitLine[1] = splitLine[1].Substring (0, commentLocation);
                        splitLine[1] = splitLine[1].Trim ();
                    }
                    
                    // Only the exact key type LEVEL is stored; every other type is parsed and then
                    // ignored.
                    if (valueType == "LEVEL")
                    {
                        int expectedIndex = levelIndex + 1;
                        // The written number is checked but not enforced. A gap or a repeat logs
                        // an error, and the value is still stored in the next slot, so lookups
                        // follow file order, not the written number.
                        if (index != expectedIndex)
                        {
                            Debug.LogError("LevelUp entry " + line + "out of sequence! Expected " + expectedIndex);
                        }
                        fLevelUps[levelIndex] = ConfigStringToFloat(splitLine[1], line);
                        levelIndex++;
                    }                    
                }
                // Later lookups are bounded by this count, not by the array length, so the unused
                // tail of fLevelUps is never read.
                numLevels = levelIndex;                
            }
        }
        
        bInitialized = true;
        return;
    }
    
    /// <summary>
    /// The index is zero-based, so ValueForIndex(0) returns the first LEVEL entry. Any index at or
    /// above NumLevels logs an error and returns 0.
    /// </summary>
    public float ValueForIndex(int index)
    {
        if ( index < numLevels )
        {
            return fLevelUps[index];
        }
        else
        {
            Debug.LogError("Invalid index " + index + "For LevelUpSettings!");
            return 0;
        }
    }
    
    public void DestroySettings()
    {
        
    }
    private void SetDefaultSettings()
    {
        
    }
    #endregion
}
