// Stand-in engine (not the real engine): the immediate-mode GUI. It draws nothing: each control is recorded with its
// rectangle on screen (after the groups and GUI.matrix), and Button, Toggle and HorizontalSlider answer the frame's pointer.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	// One control drawn in a frame, as the host sees it. ScreenRect is in screen pixels, origin top-left.
	public sealed class GUIControl
	{
		public string Kind { get; internal set; }
		public Rect ScreenRect { get; internal set; }
		public string Text { get; internal set; }
		public string StyleName { get; internal set; }
		public string TextureName { get; internal set; }
		public string Name { get; internal set; }
		public string Value { get; internal set; }
		public bool Focused { get; internal set; }

		public override string ToString()
		{
			Rect r = ScreenRect;
			string line = string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.#},{2:0.#} {3:0.#}x{4:0.#})", Kind, r.x, r.y, r.width, r.height);
			if (!string.IsNullOrEmpty(Text)) line += " \"" + Text.Replace("\n", "\\n") + "\"";
			if (!string.IsNullOrEmpty(StyleName)) line += " style=" + StyleName;
			if (!string.IsNullOrEmpty(TextureName)) line += " texture=" + TextureName;
			if (!string.IsNullOrEmpty(Name)) line += " name=" + Name;
			if (Value != null) line += " value=" + Value;
			return Focused ? line + " [focused]" : line;
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		struct Group { public Vector2 origin; public Rect clip; }
		struct Pointer { public int id; public Vector2 position; public bool began; }

		static readonly List<Group> sGroups = new List<Group>();
		static readonly HashSet<int> sUsedPointers = new HashSet<int>();
		static List<GUIControl> sCurrent = new List<GUIControl>();
		static IList<GUIControl> sLast = new List<GUIControl>().AsReadOnly();
		static Matrix4x4 sMatrix = Matrix4x4.identity;
		static GUISkin sSkin;
		static string sNextName, sFocused = "";
		static int sFrame = -1, sSliderIndex, sGrabbedSlider = -1, sGrabbedPointer;

		// The controls of the last complete frame, in drawing order (GUITexture/GUIText elements first). GUI calls made
		// outside OnGUI go to the list of the frame being built, which starts when the previous frame ends.
		public static IList<GUIControl> LastFrameControls { get { return sLast; } }

		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static GUISkin skin { get { return sSkin ?? GUISkin.Default; } set { sSkin = value; } }
		public static Matrix4x4 matrix
		{
			get { return sMatrix; }
			set
			{
				if (IsZero(value.inverse)) { Debug.LogError("Ignoring invalid matrix assigned to GUI.matrix - the matrix needs to be invertible. Did you scale by 0 on Z-axis?"); return; }
				sMatrix = value;
			}
		}

		static bool IsZero(Matrix4x4 m)
		{
			for (int i = 0; i < 16; i++) if (m[i % 4, i / 4] != 0f) return false;
			return true;
		}

		internal static void BeginFrame()
		{
			BeginOnGUI();
			depth = 0;
		}

		// The state every OnGUI call starts from: the engine calls this before each script's OnGUI.
		internal static void BeginOnGUI()
		{
			if (sGroups.Count > 0) { Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced."); sGroups.Clear(); }
			sMatrix = Matrix4x4.identity;
			color = Color.white;
			sSkin = null;
			sNextName = null;
		}

		internal static void EndFrame()
		{
			BeginOnGUI();
			var all = GUIElement.Drawn().Concat(sCurrent).ToList();
			foreach (GUIControl c in all) c.Focused = !string.IsNullOrEmpty(c.Name) && c.Name == sFocused && c.Kind != "GUITexture" && c.Kind != "GUIText";
			sLast = all.AsReadOnly();
			sCurrent = new List<GUIControl>();
		}

		// Controls.
		public static void Box(Rect position, string text, GUIStyle style) { Rect area; Record("Box", position, text, null, style, out area); }
		public static void Label(Rect position, string text) { Label(position, text, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Rect area; Record("Label", position, text, null, style, out area); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Rect area; Record("Label", position, content.text, content.image, style, out area); }

		public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, text, null, style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton(position, "", image, style); }
		static bool DoButton(Rect position, string text, Texture image, GUIStyle style)
		{
			Rect area;
			return Record("Button", position, text, image, style, out area) != null && TakeClick(area);
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			NewFrameCheck();
			int id = sSliderIndex++;
			Rect area;
			GUIControl c = Record("HorizontalSlider", position, "", null, slider, out area);
			if (c == null) return value;
			foreach (Pointer p in Pointers())
			{
				bool inside = Hit(area, p.position);
				if (p.began && inside && sUsedPointers.Add(p.id)) { sGrabbedSlider = id; sGrabbedPointer = p.id; }
				if ((sGrabbedSlider == id && sGrabbedPointer == p.id) || (sGrabbedSlider < 0 && inside))
				{
					float left = Origin().x + position.x, x = sMatrix.inverse.MultiplyPoint3x4(p.position).x;
					value = Mathf.Lerp(leftValue, rightValue, position.width > 0f ? Mathf.Clamp01((x - left) / position.width) : 0f);
					break;
				}
			}
			c.Value = value.ToString("0.##", CultureInfo.InvariantCulture);
			return value;
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true, 0f); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image, scaleMode, alphaBlend, 0f); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			if (image == null) { Debug.LogWarning("null texture passed to GUI.DrawTexture"); return; }
			if (imageAspect == 0f && image.height > 0) imageAspect = (float)image.width / image.height;
			// ScaleToFit keeps the image's aspect inside the rect; ScaleAndCrop fills the rect and crops the image.
			if (scaleMode == ScaleMode.ScaleToFit && imageAspect > 0f && position.height > 0f)
			{
				float w = position.width, h = position.height;
				if (w / h > imageAspect) w = h * imageAspect; else h = w / imageAspect;
				position = new Rect(position.x + (position.width - w) / 2f, position.y + (position.height - h) / 2f, w, h);
			}
			Rect area;
			Record("DrawTexture", position, "", image, null, out area);
		}
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
			Rect area;
			Record("DrawTexture", position, "", image, null, out area);
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, Texture image, GUIStyle style)
		{
			Rect area;
			Record("Window", clientRect, "", image, style, out area);
			BeginGroup(clientRect);
			try { func(id); }
			finally { EndGroup(); }
			return clientRect;
		}

		// Groups: the controls inside are placed relative to the group and clipped to it.
		public static void BeginGroup(Rect position)
		{
			Vector2 o = Origin();
			var abs = new Rect(o.x + position.x, o.y + position.y, position.width, position.height);
			sGroups.Add(new Group { origin = new Vector2(abs.x, abs.y), clip = sGroups.Count > 0 ? Intersect(abs, sGroups[sGroups.Count - 1].clip) : abs });
		}
		public static void EndGroup()
		{
			if (sGroups.Count == 0) { Debug.LogError("GUI Error: You are popping more GUIClips than you pushed. Make sure they are balanced."); return; }
			sGroups.RemoveAt(sGroups.Count - 1);
		}
		internal static Vector2 Origin() { return sGroups.Count > 0 ? sGroups[sGroups.Count - 1].origin : Vector2.zero; }

		// Keyboard focus by control name: the focused control is marked in the frame's list.
		public static void SetNextControlName(string name) { sNextName = name; }
		public static void FocusControl(string name) { sFocused = name ?? ""; }

		// Adds the control to the frame's list; null when its group clips it away. area: its visible rect before GUI.matrix.
		static GUIControl Record(string kind, Rect position, string text, Texture image, GUIStyle style, out Rect area)
		{
			string name = sNextName;
			sNextName = null;
			Vector2 o = Origin();
			area = new Rect(o.x + position.x, o.y + position.y, position.width, position.height);
			if (sGroups.Count > 0)
			{
				area = Intersect(area, sGroups[sGroups.Count - 1].clip);
				if (area.width <= 0f || area.height <= 0f) return null;
			}
			if (image == null && style != null) image = style.normal.background;
			var c = new GUIControl { Kind = kind, ScreenRect = ToScreen(area), Text = text ?? "", StyleName = style != null ? style.name : null, TextureName = image != null ? image.name : null, Name = name };
			sCurrent.Add(c);
			return c;
		}

		static Rect Intersect(Rect a, Rect b)
		{
			float x0 = Mathf.Max(a.xMin, b.xMin), y0 = Mathf.Max(a.yMin, b.yMin);
			return new Rect(x0, y0, Mathf.Max(0f, Mathf.Min(a.xMax, b.xMax) - x0), Mathf.Max(0f, Mathf.Min(a.yMax, b.yMax) - y0));
		}

		// The axis-aligned bounds of the rect's corners through GUI.matrix.
		static Rect ToScreen(Rect r)
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (Vector2 corner in new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax) })
			{
				Vector3 p = sMatrix.MultiplyPoint3x4(corner);
				x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y); x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
			}
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		// Pointer input: the mouse (button 0) and the touches, in GUI screen coordinates (origin top-left).
		static void NewFrameCheck()
		{
			if (sFrame == Time.frameCount) return;
			sFrame = Time.frameCount;
			sUsedPointers.Clear();
			sSliderIndex = 0;
			if (!Pointers().Any(p => p.id == sGrabbedPointer)) sGrabbedSlider = -1;
		}

		static List<Pointer> Pointers()
		{
			var list = new List<Pointer>();
			if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
				list.Add(new Pointer { id = -1, position = FromScreen(Input.mousePosition), began = Input.GetMouseButtonDown(0) });
			foreach (Touch t in Input.touches)
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
					list.Add(new Pointer { id = t.fingerId, position = FromScreen(t.position), began = t.phase == TouchPhase.Began });
			return list;
		}

		static Vector2 FromScreen(Vector2 p) { return new Vector2(p.x, Screen.height - p.y); }

		static bool Hit(Rect area, Vector2 screenPoint) { return area.Contains(sMatrix.inverse.MultiplyPoint3x4(screenPoint)); }

		// A press that began this frame inside the control, not yet taken by a control drawn before it.
		static bool TakeClick(Rect area)
		{
			NewFrameCheck();
			foreach (Pointer p in Pointers())
				if (p.began && !sUsedPointers.Contains(p.id) && Hit(area, p.position)) { sUsedPointers.Add(p.id); return true; }
			return false;
		}
	}

	public static class GUIUtility
	{
		// Both change GUI.matrix, turning or scaling about the place on screen where the GUI point pivotPoint is shown.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { AroundPivot(pivotPoint, Quaternion.Euler(0f, 0f, angle), Vector3.one); }
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { AroundPivot(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)); }
		static void AroundPivot(Vector2 pivotPoint, Quaternion rotation, Vector3 scale)
		{
			Vector3 pivot = GUIToScreenPoint(pivotPoint);
			GUI.matrix = Matrix4x4.TRS(pivot, rotation, scale) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return GUI.matrix.MultiplyPoint3x4(GUI.Origin() + guiPoint); }
		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return (Vector2)GUI.matrix.inverse.MultiplyPoint3x4(screenPoint) - GUI.Origin(); }
	}

	// The event an OnGUI call handles: the engine calls each OnGUI once a frame, as the pass that draws.
	public enum EventType { Repaint }
	public sealed class Event
	{
		static readonly Event sCurrent = new Event();
		public static Event current { get { return sCurrent; } }
		public EventType type { get { return EventType.Repaint; } }
	}
}
