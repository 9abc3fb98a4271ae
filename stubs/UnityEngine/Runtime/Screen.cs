// Stand-in engine (not the real engine): the device's screen, the size of the layout the GUI is made for until a script sets another.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static float dpi { get; private set; }
		public static int sleepTimeout { get; set; }
		static Screen() { width = 1366; height = 768; dpi = 160f; }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}
}
