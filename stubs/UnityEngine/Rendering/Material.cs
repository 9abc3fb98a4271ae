// Stand-in engine (not the real engine): materials and shaders keep their properties by name; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public Shader(string name) { this.name = name; }
		// Every shader the scripts ask for is taken as present and supported on the stand-in device.
		public static Shader Find(string name) { return new Shader(name); }
	}

	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		Dictionary<string, float> mFloats = new Dictionary<string, float>();
		Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mColors = new Dictionary<string, Color>(source.mColors);
			mFloats = new Dictionary<string, float>(source.mFloats);
			mVectors = new Dictionary<string, Vector4>(source.mVectors);
			mTextures = new Dictionary<string, Texture>(source.mTextures);
			mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
			mScales = new Dictionary<string, Vector2>(source.mScales);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		// A property exists once it has a value (set by a script or by whoever made the material).
		public bool HasProperty(string propertyName)
		{
			// Here a property counts as present only once a value has been stored under that name,
			// and the shader is never asked; Unity's HasProperty answers from the properties the
			// shader declares, so a property that was never set still exists there.
			return mColors.ContainsKey(propertyName) || mFloats.ContainsKey(propertyName) || mVectors.ContainsKey(propertyName)
				|| mTextures.ContainsKey(propertyName) || mOffsets.ContainsKey(propertyName) || mScales.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color value) { mColors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return mColors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return mFloats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetVector(string propertyName, Vector4 value) { mVectors[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { mTextures[propertyName] = value; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { mOffsets[propertyName] = offset; }
		Vector2 GetTextureOffset(string propertyName) { Vector2 v; return mOffsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { mScales[propertyName] = scale; }
	}
}
