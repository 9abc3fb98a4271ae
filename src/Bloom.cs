/*
 * Camera image effect that downsamples the rendered frame to a quarter-resolution texture with a
 * threshold material, then composites that texture back over the original into the destination.
 * Both materials are created lazily from the assigned shaders with DontSave flags and are
 * destroyed in OnDisable; Unity's null check is true for destroyed objects, so the next access
 * recreates them.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("PostFX/Bloom")]
[RequireComponent (typeof(Camera))]
public class Bloom : MonoBehaviour
{
	
	public Shader mDownsampleShader;
	protected Material mDownsampleMaterial;
	public Shader mCompositeShader;
	protected Material mCompositeMaterial;
	public float mBloomThreshold = 0.5F;
	
	protected Material downsampleMaterial {
		get {
			if(mDownsampleMaterial == null) {
				mDownsampleMaterial = new Material(mDownsampleShader);
				mDownsampleMaterial.hideFlags = HideFlags.DontSave;
			}
			return mDownsampleMaterial;
		}
	}
	
	protected Material compositeMaterial {
		get {
			if(mCompositeMaterial == null) {
				mCompositeMaterial = new Material(mCompositeShader);
				mCompositeMaterial.hideFlags = HideFlags.DontSave;
			}
			return mCompositeMaterial;
		}
	}
	protected void OnDisable()
	{
		if(mDownsampleMaterial)
		{
			DestroyImmediate(mDownsampleMaterial);
			
		}
		if(mCompositeMaterial)
		{
			DestroyImmediate(mCompositeMaterial);
			
		}
         }
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	void OnRenderImage(RenderTexture srcTex, RenderTexture dstTex)
	{

		
		// Integer division: a 1920x1080 source gives a 480x270 bloom texture.
		RenderTexture bloomTex = RenderTexture.GetTemporary(srcTex.width/4,srcTex.height/4,0);
		
		
		// x holds the threshold and y holds 1/(1 - threshold); the default 0.5 gives (0.5, 2).
		Vector4 threshold = 
			new Vector4(mBloomThreshold,1.0F/(1-mBloomThreshold),0,0);

		downsampleMaterial.SetVector("threshhold",threshold);
		Graphics.Blit(srcTex,bloomTex,downsampleMaterial);
		
		compositeMaterial.SetTexture ("_ColorBuffer", srcTex);
		compositeMaterial.SetFloat("_Intensity",1.0F);
		Graphics.Blit(bloomTex,dstTex,compositeMaterial);

		
		// The temporary texture is fetched and released on every frame.
		RenderTexture.ReleaseTemporary(bloomTex);
		

		
	}

}
