/*
 * Reads a key=value text file into a dictionary of strings. It also turns those strings into bool,
 * float or int values, logging and falling back to false or 0 when a value does not parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ConfigFileParser
{
    public static bool ConfigStringToBool(string s)
    {
        // Exact spellings are matched first. Anything else goes to bool.Parse, which ignores case
        // and surrounding spaces, so "TRUE" still gives true, while "yes" logs and gives false.
        if (s == "True" || s == "true")
        {
            return true;
        }
        if (s == "False" || s == "false")
        {
            return false;
        }
        bool result = false;

        try
        {
            result = bool.Parse(s);
        }
        catch (Exception)
        {
            Debug.Log(" Unable to convert to boolean:" + s);
        }

        return result;
    }
    public static float ConfigStringToFloat(string s)
    {
        // A parse failure is logged and returns 0. float.Parse uses the invariant culture, so
        // the decimal separator does not depend on the locale.
        float result = 0;

        try
        {
            result = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            Debug.Log(" Unable to convert to float:" + s);
        }

        return result;
    }
    public static int ConfigStringToInt(string s)
    {
        int result = 0;

        try
        {
            result = int.Parse(s);
        }
        catch (Exception)
        {
            Debug.Log(" Unable to convert to int:" + s);
        }

        return result;
    }

    public static Dictionary<string, string> Parse(string ConfigFileName)
    {
        Dictionary<string, string> ConfigValues = new Dictionary<string, string>();

        // A null name returns an empty dictionary. A missing file makes File.ReadAllLines throw,
        // and that exception is not caught here.
        if (ConfigFileName != null)
        {
            string[] readText = File.ReadAllLines(ConfigFileName);
            foreach (string s in readText)
            {
                s.ToUpper();

                if (s == null)
                {
                    continue;
                }

                if (s.Length == 0)
                {
                    continue;
                }

                if (s.StartsWith("//"))
                {
                    continue;//skip comments
                }

                // Lines with no '=' or with more than one are skipped, so a value cannot contain
                // '='.
                string[] split = s.Split(new Char[] { '=' });

                if (split.Length != 2)
                {
                    continue;
                }

                split[0] = split[0].Trim();
                split[1] = split[1].Trim();
                // Quotes are removed before the comment search. For example, Volume = "0.5" //
                // loud gives key Volume and value 0.5, after the trailing comment is cut off and
                // the rest is trimmed.
                split[1] = split[1].Replace("\"", string.Empty);

                int CommentLocation = split[1].IndexOf("//");

                // A value that is only a comment drops the whole line.
                if (CommentLocation == 0)
                {
                    continue;
                }
                else if (CommentLocation >= 1)
                {
                    split[1] = split[1].Substring(0, CommentLocation);
                    split[1] = split[1].Trim();
                }

                // If a key repeats, the value from its last line is kept.
                ConfigValues[split[0]] = split[1];

            }

        }

        return ConfigValues;
    }
}
