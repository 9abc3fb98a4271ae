/*
 * Rescales and shifts the UVs of a mesh once at start: a ParticleSystemRenderer's mesh is copied
 * into a new Mesh and edited, or else the MeshFilter's mesh is used.
 */
using UnityEngine;

public class OffsetUV : MonoBehaviour {
	public Vector2 scale;
	public Vector2 offset;

	// Use this for initialization
	void Start () {
		Mesh meshParticles = null;
		var psr = gameObject.GetComponent<ParticleSystemRenderer> ();
		MeshFilter mf = null;
		if (psr == null) {
			mf = gameObject.GetComponent<MeshFilter>();
			if (mf != null) meshParticles = mf.mesh;
		} else {
			meshParticles = new Mesh();
			meshParticles.vertices = psr.mesh.vertices;
			meshParticles.triangles = psr.mesh.triangles;
			meshParticles.normals = psr.mesh.normals;
			meshParticles.uv = psr.mesh.uv;
		}
		if (meshParticles != null) {
			var newUVs = new Vector2[meshParticles.uv.Length];
			for (int i = 0; i < meshParticles.uv.Length; i++) {
				// Each UV becomes offset plus a per-axis scaled UV. For example, scale (2,1) and
				// offset (0.5,0) turn uv (0.25,0.5) into (1,0.5).
				newUVs [i] = offset + new Vector2 (scale.x * meshParticles.uv [i].x, scale.y * meshParticles.uv [i].y);
			}
			meshParticles.uv = newUVs;
			if (psr != null) psr.mesh = meshParticles;
			else if (mf != null) mf.mesh = meshParticles;
		}
	}

}
