// Stand-in (not the real add-on): the engine's image effects add-on (PostEffectsBase, BloomAndLensFlares,
// AntialiasingAsPostEffect). Nothing is rendered: the effects keep their settings and materials as state only.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PostEffectsBase : MonoBehaviour
{
	// Returns the material kept for the shader, making one when there is none or its shader changed;
	// with no shader the effect cannot run and turns itself off.
	public Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
	{
		if (s == null)
		{
			Debug.Log("Missing shader in " + ToString());
			enabled = false;
			return null;
		}
		if (m2Create != null && m2Create.shader == s) return m2Create;
		return new Material(s);
	}
}

public class BloomAndLensFlares : PostEffectsBase
{
	public float bloomIntensity = 1f;
}

public class AntialiasingAsPostEffect : PostEffectsBase { }
