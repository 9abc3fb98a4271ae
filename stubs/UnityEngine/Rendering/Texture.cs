// Stand-in engine (not the real engine): textures hold their size and pixels; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] mPixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; mPixels = new Color[width * height]; }
		// Pixels outside the texture are clamped to its edge.
		public void SetPixel(int x, int y, Color color)
		{
			if (mPixels.Length != width * height) System.Array.Resize(ref mPixels, width * height);
			if (mPixels.Length == 0) return;
			mPixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)] = color;
		}
		// Uploading to the graphics card: there is none.
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public sealed class RenderTexture : Texture
	{
		static readonly List<RenderTexture> sFree = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool isCreated { get; private set; }

		public bool Create() { isCreated = true; return true; }
		public void Release() { isCreated = false; }
		public void DiscardContents() { }

		// Temporary textures are pooled: a released one of the same size is handed out again.
		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			RenderTexture rt = sFree.Find(t => t.width == width && t.height == height && t.depth == depthBuffer);
			if (rt != null) sFree.Remove(rt); else rt = new RenderTexture(width, height, depthBuffer);
			rt.Create();
			return rt;
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !sFree.Contains(temp)) sFree.Add(temp); }
	}
}
