// Stand-in engine (not the real engine): GUI skins, the default skin, and skins read from .guiskin text files.
// A .guiskin file is a list of style blocks. A block starts with the style's name in brackets: [button], [Chapter Select].
// Standard names (box, button, label, window, horizontalSlider, horizontalSliderThumb; any case) set that style
// of the skin; other names become customStyles, in file order. The lines of a block are `key = value`:
//   <state>.background = TextureName    <state>.textColor = r g b [a]  (0..1)    where <state> is normal, active
//                                       or focused
//   fontSize = 20    fixedWidth = 120    fixedHeight = 40    padding = left right top bottom
// Blank lines and lines starting with # or // are skipped. A state given no background has none (null).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public sealed class GUISkin : ScriptableObject
	{
		static GUISkin sDefault;
		public GUIStyle box = Standard("box"), button = Standard("button"), label = Standard("label"), window = Standard("window");
		public GUIStyle horizontalSlider = Standard("horizontalslider"), horizontalSliderThumb = Standard("horizontalsliderthumb");
		public GUIStyle[] customStyles = new GUIStyle[0];

		internal static GUISkin Default { get { return sDefault ?? (sDefault = new GUISkin { name = "DefaultSkin" }); } }
		static GUIStyle Standard(string n) { return new GUIStyle { name = n }; }

		GUIStyle[] StandardStyles() { return new[] { box, button, label, window, horizontalSlider, horizontalSliderThumb }; }

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = Find(styleName);
			if (s != null) return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return GUIStyle.none;
		}

		GUIStyle Find(string styleName)
		{
			foreach (GUIStyle s in StandardStyles()) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}

		public static GUISkin Parse(string name, string text, Func<string, Texture2D> loadTexture)
		{
			var skin = new GUISkin { name = name };
			var custom = new List<GUIStyle>();
			GUIStyle style = null;
			string[] lines = text.Replace("\r", "").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) continue;
				Func<string, Exception> fail = msg => new FormatException(name + ".guiskin line " + (i + 1) + ": " + msg);
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					string styleName = line.Substring(1, line.Length - 2).Trim();
					style = skin.Find(styleName) ?? custom.Find(c => string.Equals(c.name, styleName, StringComparison.OrdinalIgnoreCase));
					if (style == null) { style = new GUIStyle { name = styleName }; custom.Add(style); }
					continue;
				}
				int eq = line.IndexOf('=');
				if (style == null || eq < 0) throw fail("expected [style name] or key = value");
				string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
				try { SetKey(style, key, value, loadTexture); }
				catch (Exception e) { throw fail(e.Message); }
			}
			skin.customStyles = custom.ToArray();
			return skin;
		}

		static void SetKey(GUIStyle style, string key, string value, Func<string, Texture2D> loadTexture)
		{
			int dot = key.IndexOf('.');
			if (dot > 0)
			{
				GUIStyleState state = style.State(key.Substring(0, dot));
				string field = key.Substring(dot + 1).ToLowerInvariant();
				if (state == null) throw new FormatException("unknown state in '" + key + "'");
				if (field == "background") state.background = loadTexture(value);
				else if (field == "textcolor") { float[] c = Numbers(value); state.textColor = new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f); }
				else throw new FormatException("unknown key '" + key + "'");
				return;
			}
			switch (key.ToLowerInvariant())
			{
				case "fontsize": style.fontSize = int.Parse(value, CultureInfo.InvariantCulture); break;
				case "fixedwidth": style.fixedWidth = float.Parse(value, CultureInfo.InvariantCulture); break;
				case "fixedheight": style.fixedHeight = float.Parse(value, CultureInfo.InvariantCulture); break;
				case "padding": style.padding = Offset(value); break;
				default: throw new FormatException("unknown key '" + key + "'");
			}
		}

		static float[] Numbers(string value)
		{
			string[] parts = value.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 3 || parts.Length > 4) throw new FormatException("expected 3 or 4 numbers in '" + value + "'");
			return Array.ConvertAll(parts, p => float.Parse(p, CultureInfo.InvariantCulture));
		}

		static RectOffset Offset(string value)
		{
			string[] parts = value.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 4) throw new FormatException("expected left right top bottom in '" + value + "'");
			int[] n = Array.ConvertAll(parts, p => int.Parse(p, CultureInfo.InvariantCulture));
			return new RectOffset(n[0], n[1], n[2], n[3]);
		}
	}
}
