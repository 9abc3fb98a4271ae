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
}
