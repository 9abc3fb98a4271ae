// Stand-in engine (not the real engine): GUI elements placed in viewport space by their transform (GUITexture, GUIText).
// Nothing is drawn: each enabled element that shows something is listed ahead of the OnGUI controls of the frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class GUIElement : Behaviour
	{
		// True when the screen point (pixels, origin bottom-left) is inside the element.
		public bool HitTest(Vector3 screenPosition) { return PixelRect().Contains(screenPosition); }

		// The element on screen, in pixels with the origin bottom-left.
		internal abstract Rect PixelRect();
		internal abstract GUIControl Shown();

		// Elements drawn this frame, back to front: a lower z is in front.
		internal static IEnumerable<GUIControl> Drawn()
		{
			return Engine.AllGameObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.GetComponents<GUIElement>()).Where(e => e.enabled)
				.OrderByDescending(e => e.transform.position.z)
				.Select(e => e.Shown()).Where(c => c != null).ToList();
		}

		internal GUIControl Control(string kind, string text, Texture texture)
		{
			Rect r = PixelRect();
			return new GUIControl { Kind = kind, ScreenRect = new Rect(r.x, Screen.height - r.yMax, r.width, r.height), Text = text, TextureName = texture != null ? texture.name : null, Name = name };
		}
	}

	public sealed class GUITexture : GUIElement
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }

		// Position (viewport) and scale (fractions of the screen) give a rect that pixelInset then moves and grows.
		internal override Rect PixelRect()
		{
			Vector3 p = transform.position, s = transform.lossyScale;
			float w = Screen.width, h = Screen.height;
			Rect inset = pixelInset;
			return new Rect(p.x * w - s.x * w * 0.5f + inset.x, p.y * h - s.y * h * 0.5f + inset.y, s.x * w + inset.width, s.y * h + inset.height);
		}
		internal override GUIControl Shown() { return texture == null || color.a <= 0f ? null : Control("GUITexture", "", texture); }
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }
		public Vector2 pixelOffset { get; set; }
		Material mMaterial;
		public Material material { get { return mMaterial ?? (mMaterial = new Material(Shader.Find("GUI/Text Shader"))); } set { mMaterial = value; } }

		// The text's upper-left corner sits at the viewport position plus pixelOffset.
		internal override Rect PixelRect()
		{
			Vector3 p = transform.position;
			Vector2 size = GUIStyle.MeasureText(text, fontSize);
			float x = p.x * Screen.width + pixelOffset.x, top = p.y * Screen.height + pixelOffset.y;
			return new Rect(x, top - size.y, size.x, size.y);
		}
		internal override GUIControl Shown() { return string.IsNullOrEmpty(text) ? null : Control("GUIText", text, null); }
	}
}
