// Stand-in engine (not the real engine): GUI styles, style states, contents and rect offsets; text is measured with a plain fixed-width font.
namespace UnityEngine
{
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	public sealed class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public sealed class GUIContent
	{
		public string text = "";
		internal Texture image;
		public GUIContent(string text) { this.text = text ?? ""; }
	}

	public sealed class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		public Rect Add(Rect r) { return new Rect(r.x - left, r.y - top, r.width + horizontal, r.height + vertical); }
		public Rect Remove(Rect r) { return new Rect(r.x + left, r.y + top, r.width - horizontal, r.height - vertical); }
	}

	public sealed class GUIStyle
	{
		// The font every style and GUIText measures with: each character is half the font size wide, each line one font size high.
		internal const int DefaultFontSize = 16;
		static readonly GUIStyle sNone = new GUIStyle();

		public string name = "";
		/// <summary>
		/// This stub has only three states. Unity's GUIStyle also has hover and the on* states,
		/// which a .guiskin line cannot set here.
		/// </summary>
		public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public int fontSize;
		public float fixedWidth, fixedHeight;

		public static GUIStyle none { get { return sNone; } }

		public Vector2 CalcSize(GUIContent content)
		{
			Vector2 size = MeasureText(content.text, fontSize);
			if (content.image != null) { size.x += content.image.width; size.y = Mathf.Max(size.y, content.image.height); }
			size.x += padding.horizontal; size.y += padding.vertical;
			if (fixedWidth > 0f) size.x = fixedWidth;
			if (fixedHeight > 0f) size.y = fixedHeight;
			return size;
		}

		internal static Vector2 MeasureText(string text, int fontSize)
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			float size = fontSize > 0 ? fontSize : DefaultFontSize;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * size * 0.5f, lines.Length * size);
		}

		internal GUIStyleState State(string stateName)
		{
			switch (stateName.ToLowerInvariant())
			{
				case "normal": return normal; case "active": return active; case "focused": return focused;
				default: return null;
			}
		}
	}
}
