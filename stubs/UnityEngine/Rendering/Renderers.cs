// Stand-in engine (not the real engine): renderers, meshes and text meshes keep their state; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// This Light is empty, unlike Unity's, which carries type, color, intensity and range.
	/// </summary>
	public sealed class Light : Behaviour { }

	public class Renderer : Component
	{
		bool mEnabled = true;
		Material[] mMaterials = new Material[0];
		// Which slots hold this renderer's own copy (made on the first read of material/materials).
		bool[] mOwned = new bool[0];

		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public int lightmapIndex = -1;
		public Vector4 lightmapTilingOffset = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
			set { SetSlot(0, value); }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])mMaterials.Clone(); }
			set { mMaterials = value == null ? new Material[0] : (Material[])value.Clone(); mOwned = new bool[mMaterials.Length]; }
		}
		// Reading gives this renderer its own copy of the shared material; the asset stays as it was.
		public Material material
		{
			get { return mMaterials.Length > 0 ? Own(0) : null; }
			set { SetSlot(0, value); }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < mMaterials.Length; i++) Own(i); return (Material[])mMaterials.Clone(); }
			set { sharedMaterials = value; }
		}

		void SetSlot(int index, Material value)
		{
			if (mMaterials.Length <= index) { Array.Resize(ref mMaterials, index + 1); Array.Resize(ref mOwned, index + 1); }
			mMaterials[index] = value;
			mOwned[index] = false;
		}
		Material Own(int index)
		{
			Material m = mMaterials[index];
			if (m != null && !mOwned[index])
			{
				m = new Material(m);
				m.name = mMaterials[index].name + " (Instance)";
				mMaterials[index] = m;
				mOwned[index] = true;
			}
			return m;
		}

		// World-space box around the mesh drawn (a point at the transform when there is none).
		public Bounds bounds
		{
			get
			{
				// Only a MeshRenderer with a MeshFilter yields a box here, so a
				// SkinnedMeshRenderer or any other renderer gets a zero-size box at its transform;
				// in Unity each renderer reports the bounds of what it draws.
				MeshFilter mf = this is MeshRenderer ? GetComponent<MeshFilter>() : null;
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				return Mesh.BoxAround(Enumerable.Range(0, 8).Select(i => m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents,
					new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)))).ToArray());
			}
		}

		// A clone shares the original's materials until it reads its own copy.
		internal override void OnCloned(Func<object, object> remap)
		{
			mMaterials = (Material[])mMaterials.Clone();
			mOwned = new bool[mMaterials.Length];
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public sealed class TrailRenderer : Renderer { }
	public sealed class ParticleRenderer : Renderer { }
	public sealed class ParticleSystemRenderer : Renderer { public Mesh mesh; }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] mPositions = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= mPositions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			mPositions[index] = position;
		}
		internal override void OnCloned(Func<object, object> remap)
		{
			base.OnCloned(remap);
			mPositions = (Vector3[])mPositions.Clone();
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0], mNormals = new Vector3[0];
		Vector2[] mUv = new Vector2[0], mUv2 = new Vector2[0];
		Color[] mColors = new Color[0];
		int[] mTriangles = new int[0];

		public Mesh() { }
		internal Mesh(Mesh source)
		{
			name = source.name;
			mVertices = source.mVertices; mNormals = source.mNormals; mUv = source.mUv; mUv2 = source.mUv2;
			mColors = source.mColors; mTriangles = source.mTriangles; bounds = source.bounds;
		}

		// The arrays are handed out and taken in as copies, as the engine does.
		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = Copy(value); } }
		public Vector2[] uv2 { get { return (Vector2[])mUv2.Clone(); } set { mUv2 = Copy(value); } }
		public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = Copy(value); } }
		public int[] triangles { get { return (int[])mTriangles.Clone(); } set { mTriangles = Copy(value); } }
		public Bounds bounds { get; set; }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void RecalculateBounds() { bounds = BoxAround(mVertices); }
		internal static Bounds BoxAround(Vector3[] points)
		{
			if (points.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Vector3 min = points[0], max = points[0];
			foreach (Vector3 p in points)
			{
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh mMesh;
		bool mOwned;
		public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; mOwned = false; } }
		// Reading gives this filter its own copy of the shared mesh; the asset stays as it was.
		public Mesh mesh
		{
			get
			{
				if (mMesh != null && !mOwned) { mMesh = new Mesh(mMesh) { name = mMesh.name + " Instance" }; mOwned = true; }
				return mMesh;
			}
			set { mMesh = value; mOwned = false; }
		}
		internal override void OnCloned(Func<object, object> remap) { mOwned = false; }
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
	}
}
