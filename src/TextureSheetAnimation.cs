using UnityEngine;

// Simple sprite sheet animation that cycles a single texture tiling.
//
[RequireComponent(typeof(Renderer))]
public class TextureSheetAnimation : MonoBehaviour
{
	private Material mat;
	public Vector2 tiling;
	public float secondsPerTile;
	public float delay;

	private float TilesperSecond;
	private Vector2 scale;
	private float accumulatedTime;
	private float cycleTime;

	// Get the material and setup a few member variables for ease of update
	void Start ()
	{ 
		mat = gameObject.renderer.material;
		// Scale of one tile in UV space, e.g. tiling 4x2 gives 0.25 by 0.5.
		scale = new Vector2(1.0f/tiling.x, 1.0f/tiling.y);
		mat.SetTextureScale("_MainTex", scale);
		TilesperSecond = 1.0f/secondsPerTile;
		accumulatedTime = 0f;
		// One full pass plus a pause, e.g. 4x2 tiles at 0.1s each with delay 0.5 gives 1.3s.
		cycleTime = tiling.x * tiling.y * secondsPerTile + delay;
	}

	// Determine what the next tile should be and set the material offset
	void Update () 
	{
		accumulatedTime += Time.deltaTime;
		if (accumulatedTime > cycleTime)
		{
			accumulatedTime -= cycleTime; 
		}
		float totalProgress = accumulatedTime;

		int frame = 0;
		// During the delay the last tile stays shown.
		if(totalProgress > secondsPerTile * tiling.x * tiling.y)
		{
			frame = (int)(tiling.x * tiling.y) - 1;
		}
		else
		{
			frame = (int)((totalProgress * TilesperSecond) % (int)(tiling.x * tiling.y));
		}
		int xframe = frame % (int)tiling.x;
		// Row index grows upward in UV space, so row 0 is the bottom of the sheet.
		int yframe = frame / (int)tiling.x;
		Vector2 offset = new Vector2(xframe *scale.x, yframe * scale.y);
		mat.SetTextureOffset("_MainTex", offset);
	}
}
