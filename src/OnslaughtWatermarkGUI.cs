/*
 * Adds a child GUITexture that shows mWatermarkTexture in a fixed 1366×768 pixel rectangle.
 */
using UnityEngine;

public class OnslaughtWatermarkGUI : MonoBehaviour
{
	public Texture2D mWatermarkTexture;

	private GUITexture mWaterMarkGUITexture;

	private void Start()
	{
		GameObject gameObject = new GameObject("WatermarkGUI");
		gameObject.transform.parent = base.transform;
		// With zero scale, a legacy GUITexture's size comes from pixelInset alone.
		gameObject.transform.localScale = Vector3.zero;
		gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		mWaterMarkGUITexture = gameObject.AddComponent<GUITexture>();
		mWaterMarkGUITexture.texture = mWatermarkTexture;
		mWaterMarkGUITexture.enabled = true;
		mWaterMarkGUITexture.pixelInset = new Rect(0f, 0f, 1366f, 768f);
	}
}
