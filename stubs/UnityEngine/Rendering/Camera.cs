// Stand-in engine (not the real engine): cameras with their projection, render settings, and drawing calls that draw nothing.
using System.Linq;

namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	// A perspective camera at its transform, looking down its forward axis, filling the screen.
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public RenderTexture targetTexture;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllGameObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera cam = go.GetComponents<Camera>().FirstOrDefault(c => c.enabled);
					if (cam != null) return cam;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		float TanHalfFov { get { return (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		float Aspect { get { return PixelHeight == 0 ? 1f : (float)PixelWidth / PixelHeight; } }

		// Viewport: (0,0) bottom left, (1,1) top right; z is the distance along the view axis.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float depth = Mathf.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
			float h = TanHalfFov;
			return new Vector3(0.5f + 0.5f * v.x / (depth * h * Aspect), 0.5f + 0.5f * v.y / (depth * h), v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
		}
		// Screen in pixels from the bottom left; the ray starts on the near plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float h = TanHalfFov;
			float x = (2f * position.x / PixelWidth - 1f) * h * Aspect, y = (2f * position.y / PixelHeight - 1f) * h;
			Vector3 dir = transform.rotation * new Vector3(x, y, 1f);
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static Color ambientLight { get; set; }
		public static Material skybox { get; set; }
		public static float haloStrength { get; set; }
		public static float flareStrength { get; set; }
		static RenderSettings() { Reset(); }
		internal static void Reset()
		{
			fog = false; fogStartDistance = 0f; skybox = null;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogDensity = 0.01f; fogMode = FogMode.ExponentialSquared;
			fogEndDistance = 300f; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); haloStrength = 0.5f; flareStrength = 1f;
		}
	}

	// Drawing calls: nothing is drawn.
	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
