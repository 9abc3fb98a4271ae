using UnityEngine;
 
/// Vignetting
/// Just like the lens defect.
/// So blur away the borders of the image.
/// When using HDR rendering with bloom, you should use the bloom&lens flare to do this.
[RequireComponent (typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu ("Onslaught/ImageEffects/Vignette")]
public class Vignette : PostEffectsBase  
{
	public Shader VignetteShader = null;
	public float Intensity = 0.375f;
 
	Material mVignetteMaterial = null;
		
	// Creates a private material used to the effect
	void CreateMaterials()
	{
		mVignetteMaterial = CheckShaderAndCreateMaterial (VignetteShader,mVignetteMaterial);
	}
	
	// Called to Start the effect
	protected void Start()
	{
		CreateMaterials();	
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// Materials are checked every frame so the effect recovers if the shader changes or the
		// material is lost while editing.
		CreateMaterials();
		
		// Intensity is pushed each frame so edits in the inspector show at once.
		mVignetteMaterial.SetFloat ("_Intensity", Intensity);
		
		Graphics.Blit (source, destination, mVignetteMaterial); 
	}
}
