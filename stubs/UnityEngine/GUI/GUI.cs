// Stand-in engine (not the real engine): immediate-mode GUI (shell, to be filled).
namespace UnityEngine
{
	public static class GUI
	{
		internal static void BeginFrame() { }
		internal static void EndFrame() { }
	}
	public class GUIElement : Behaviour { }
	public sealed class GUITexture : GUIElement { }
	public sealed class GUIText : GUIElement { }
	public sealed class GUIStyleState { public Texture2D background; public Color textColor; }
	public sealed class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
	}
	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string styleName) { foreach (GUIStyle s in customStyles) if (s.name == styleName) return s; return null; }
	}
}
